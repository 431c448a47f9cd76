/*
 * Runs a crater pimple through touch input in three phases. Single-finger drags first pull edges
 * through the edge controller, and each good pull tweens m_pusRoot's scale from m_initHoleScale
 * toward m_minHoleScale by edge progress. Once all edges are used, a two-finger pinch squeezes out
 * a kernel. The pinch must stay inside the primary radius, close inward, centre near the center
 * collider, and be long and fast enough. Upward single-finger drags then pull that kernel, and
 * each full pull adds one to m_popProgress until m_pinchesReqToPop completes the pimple.
 * m_isKernelOut picks between edge pulling and kernel pulling, and m_isActive gates all input.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class MPPMegaUltimateCrater : Blackhead {

	/// <summary>
	/// Hole scales for m_pusRoot: it starts at 0.045 and lerps toward 0.12 as edge progress goes 0
	/// to 1, so half progress gives 0.0825.
	/// </summary>
	protected static float m_initHoleScale = 0.045f;
	protected static float m_minHoleScale = 0.12f;
	protected static float m_maxHoleScale = 0.15f;

	/// <summary>
	/// The rotation limit is plus or minus 10 degrees for RotateAtRandomValue; the min and max are
	/// random multipliers of the first small crater's x scale, used in Start.
	/// </summary>
	protected static float m_smallCraterRotLimit = 10f;
	protected static float m_smallCraterScaleMin = 0.15f;
	protected static float m_smallCraterScaleMax = 0.65f;

	[SerializeField] protected GameObject m_nonInterCratersParent;
	[SerializeField] protected GameObject[] m_nonInterCraters;

	[SerializeField] protected GameObject m_kernelsParent;
	[SerializeField] protected MPPUltCraterEdgeController m_edgeController;
	[SerializeField] protected MPPUltCraterKernelController m_kernelController;

	/// <summary>
	/// Finger 1 position from the previous frame; it is the start point of each kernel pull
	/// segment.
	/// </summary>
	protected Vector2 m_lastTouchLocFinger1;

	///<summary> The kernel is the inner part of the blackhead, not the outer part. </summary>
	protected bool m_isKernelOut;
	/// <summary>
	/// Set on the first successful kernel pull so CraterOut plays once per touch; cleared when the
	/// touch with m_kernelTouchID is released.
	/// </summary>
	protected bool m_beganMovingKernel;
	protected int m_kernelTouchID;

	/// <summary>
	/// Finger y from the previous frame; a kernel pull only counts while the finger rises above it.
	/// </summary>
	protected float m_lastYFingerPos;

	/// <summary>
	/// Duration of the kernel squeeze tween and of the time the large sprite mask is shown.
	/// </summary>
	protected static float m_timeToMoveKernel = 0.25f;

	[SerializeField]
	protected SpriteMask m_largeSpriteMask;

	/// <summary>
	/// Turns input off and hides the center collider before handing off to Complete.
	/// </summary>
	public override void OnPimplePopSuccess()
	{
		m_isActive = false;
		m_centerCollider.gameObject.SetActive(false);

		base.Complete();
	}

	public override void OnPimplePopFail()
	{
		m_centerCollider.gameObject.SetActive(false);
		StartCoroutine(GameManager.OnPimpleFail());
	}

	/// <summary>
	/// Edge and kernel colliders turn off on every disengage; if m_pimplePinched is set, the pus
	/// root and kernels fade over 0.5 s and the object is destroyed when the pus fade ends.
	/// </summary>
	public override void OnPimpleDisengaged()
	{
		base.OnPimpleDisengaged();

		m_edgeController.DisableColliders();
		m_kernelController.DisableKernelColliders();

		if(m_pimplePinched)
		{
			m_pusRoot.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(DestroySelf);
			m_kernelController.FadeOutKernels(0.5f);
		}
	}

	public override void OnPimpleEngaged()
	{
		base.OnPimpleEngaged();

		// Engaging with edges still unused notifies GameManager; edge colliders come back only
		// while edge progress is below 100%.
		if(!m_edgeController.EdgesAreAllUsed)
		{
			Debug.Log("Overlay!");
			GameManager.OnHasNotPriedOpen();
		}
		if(m_edgeController.GetProgressPercent() < 1f)
		{
			m_edgeController.EnableColliders();
		}

		m_kernelController.EnableKernelColliders();
	}

	public override void Start()
	{
		m_camera = Camera.main;
		// Zoom size is 1.8 times the camera manager's value for the third zoom level.
		m_cameraZoomSize = m_camera.GetComponent<MPPCameraManager>().GetZoomValueForLevel(ZoomLevel.Third)*1.8f;
		m_hurtcount = 0;
		m_popProgress = 0;
		m_isActive = false;

		m_animDuration = 0.4f;
		m_pinchesReqToPop = 3;

		if(m_pusRoot != null)
		{
			// A zero-duration DOScale applies the starting hole size at once.
			m_pusRoot.transform.DOScale(m_initHoleScale, 0);
		}

		m_kernelController = GetComponentInChildren<MPPUltCraterKernelController>();
		if(m_kernelController != null)
		{
			m_kernelController.Init();
		}

		// All small craters share the x scale of element 0, read before the loop, times a random
		// 0.15–0.65; a base of 1 and a roll of 0.4 give a uniform scale of 0.4. The array needs at
		// least one entry.
		float baseScale = m_nonInterCraters[0].transform.localScale.x;
		float random;
		foreach(GameObject non_inter_crater in m_nonInterCraters)
		{
			random = UnityEngine.Random.Range(m_smallCraterScaleMin, m_smallCraterScaleMax);
			non_inter_crater.transform.DOScale(baseScale*random, 0);
		}
	}

	/// <summary>
	/// Edge progress and hole size reset only while some edge is unused, so a fully opened hole
	/// stays open across resets.
	/// </summary>
	public override void Reset()
	{
		m_centerCollider.gameObject.SetActive(true);
		m_isActive = true;
		m_hurtcount = 0;

		if(!m_edgeController.EdgesAreAllUsed)
		{
			m_edgeController.ResetUsedEdges();
			m_pusRoot.transform.DOScale(m_initHoleScale, 0);
		}
	}

	/// <summary>
	/// Returns true when inactive. After at least one kernel is pulled and none is out, a touch
	/// inside the center collider that is not on an edge starts Hurt and returns false, and a
	/// kernel that is out also returns false.
	/// </summary>
	public override bool OnTouchesBegan(List<TouchEvent> p_touches)
	{
		if(!m_isActive)
		{
			return true;
		}

		if(m_popProgress > 0)
		{
			if(m_isKernelOut)
			{
				return false;
			}
			
			foreach(TouchEvent touchInfo in p_touches)
			{
				Vector3 touchLoc = m_camera.ScreenToWorldPoint(touchInfo.TouchPos);

				if(m_centerCollider.OverlapPoint(touchLoc))
				{
					if(m_edgeController.GetEdgeBeingTouched(touchLoc) == null)
					{
						StartCoroutine(Hurt());
						return false;
					}
				}
			}
		}

		return true;
	}

	public override void OnTouchesHeld(List<TouchEvent> p_touches)
	{
		if(!m_isActive)
		{
			return;
		}

		// Three or more touches are ignored for the frame.
		if(p_touches.Count > 2)
		{
			Debug.Log("More than 2 fingers onscreen, return");
			return;
		}
		// First frame of a gesture: records start positions, the two-finger start distance, the
		// start time, and clears m_pimplePinched.
		if(!m_isPinching)
		{
			m_prevTouchLocFinger1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
			m_currentTouchLocFinger1 = m_prevTouchLocFinger1;
			if(p_touches.Count == 2)
			{
				m_prevTouchLocFinger2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);
				m_initialDistance = Vector2.Distance(m_prevTouchLocFinger1, m_prevTouchLocFinger2);
			}
			m_timeOfFirstTouch = Time.time;
			m_pimplePinched = false;
			m_isPinching = true;
			
			if(m_isKernelOut)
			{
				m_lastYFingerPos = m_prevTouchLocFinger1.y;

				Debug.Log("InitYPos:"+m_lastYFingerPos);
			}
		}

		if(!m_isPinching)
		{
			return;
		}

		// Every frame the last y is taken from the previous frame's finger position, so kernel
		// pulls compare consecutive frames.
		m_lastTouchLocFinger1 = m_currentTouchLocFinger1;
		m_lastYFingerPos = m_lastTouchLocFinger1.y;
		m_currentTouchLocFinger1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);

		Debug.DrawLine(transform.position, m_currentTouchLocFinger1, Color.cyan, 10);



		if(p_touches.Count == 1)
		{
			if(m_isKernelOut)
			{
				float currY = m_currentTouchLocFinger1.y;
				// A finger that holds still or moves down skips the pull check entirely.
				if(currY <= m_lastYFingerPos)
				{
					Debug.Log("Finger not moving upwards, maintaining y position");
					return;
				}

				KernelPullResult kernelPullResult = m_kernelController.GetPullResult(m_lastTouchLocFinger1, m_currentTouchLocFinger1);

				switch (kernelPullResult)
				{
					// Each kernel pulled all the way counts as one unit of pop progress.
					case KernelPullResult.SuccessfulPullToFullMovement:

						UpdateProgress();
						break;

					case KernelPullResult.SuccessfulPull:

						if(!m_beganMovingKernel)
						{
							m_beganMovingKernel = true;
							m_kernelTouchID = p_touches[0].TouchID;
							MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.CraterOut);
						}
						break;

					case KernelPullResult.NotTouchingAnActiveKernel:
					case KernelPullResult.KernelAlreadyFullyMoved:
					default:
						Debug.LogError(kernelPullResult);
						break;
				}
			}
			else
			{
				//check first touch pos.
				foreach(TouchEvent touchInfo in p_touches)
				{
					// A touch inside the center collider that is not on an edge hurts instead of
					// pulling.
					Vector3 touchLoc = m_camera.ScreenToWorldPoint(touchInfo.TouchPos);

					if(m_centerCollider.OverlapPoint(touchLoc))
					{
						if(m_edgeController.GetEdgeBeingTouched(touchLoc) == null)
						{
							StartCoroutine(Hurt());
							return;
						}
					}
				}

				// The pull is measured from m_prevTouchLocFinger1, set at gesture start, not from
				// the previous frame.
				EdgePullResult edgePullResult = m_edgeController.GetPullResult(m_prevTouchLocFinger1, m_currentTouchLocFinger1);
				switch (edgePullResult)
				{
					case EdgePullResult.SuccessfulPull:

						MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.CraterStretch);
						// Input stays off until the 0.4 s OutBack tween ends, so one drag cannot
						// pull two edges while the hole animates.
						float newScale = Mathf.Lerp(m_initHoleScale, m_minHoleScale, m_edgeController.GetProgressPercent());
						m_isActive = false;
						m_pusRoot.transform.DOScale(newScale, m_animDuration).SetEase(Ease.OutBack).OnComplete(delegate(){ m_isActive = true; });
						
						// Using the last edge notifies GameManager; the pinch phase then opens.
						if(m_edgeController.EdgesAreAllUsed)
						{
							GameManager.OnPulledBeforeSqueezing();
						}
	
						Debug.LogWarning("UltCrater: New crater scale is : "+newScale);
						break;
	
					// Pulling an edge that was already used counts as a hurt.
					case EdgePullResult.EdgeIsUsedAlready:
						StartCoroutine(Hurt());
						break;
	
					default:
	
						Debug.Log(edgePullResult);
						break;
				}
			}
		}
		else if(p_touches.Count == 2)
		{
			// A pinch counts only when the start points differ, no kernel is out, and every edge
			// is used.
			if(m_prevTouchLocFinger1 == m_prevTouchLocFinger2 || m_isKernelOut || !m_edgeController.EdgesAreAllUsed)
			{
				return;
			}

			m_currentTouchLocFinger2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);

			m_currentdistance = Vector2.Distance(m_currentTouchLocFinger1, m_currentTouchLocFinger2);

			// The pinch is rejected when the fingers are wider than the primary collider radius or
			// farther apart than at the start.
			if(m_currentdistance > m_primaryCollider.radius)
			{
				Debug.Log(this.GetType().Name + ": Pinch out of pimple area");
				return;
			}
			else if(m_currentdistance > Vector2.Distance(m_prevTouchLocFinger1, m_prevTouchLocFinger2))
			{
				Debug.Log(m_prevTouchLocFinger1 + " "+ m_prevTouchLocFinger2);
				Debug.Log(this.GetType().Name + ": Fingers moving away (opposite of pinch) : "+m_currentdistance+" : " +Vector2.Distance(m_prevTouchLocFinger1, m_prevTouchLocFinger2));
				return;
			}
			else
			{
				Vector2 lerpVec = Vector2.Lerp(m_currentTouchLocFinger1, m_currentTouchLocFinger2, 0.5f);

				// The center radius is enlarged by m_circleRadiusMultiplier only for the midpoint
				// test, and restored on both paths.
				float realCenterRadius = m_centerCollider.radius;
				m_centerCollider.radius *= m_circleRadiusMultiplier;

				if(m_centerCollider.OverlapPoint(lerpVec))
				{
					m_centerCollider.radius = realCenterRadius;
				}
				else
				{
					Debug.Log(this.GetType().Name + ": Fingers center different from pimple center: "+lerpVec);	
					m_centerCollider.radius = realCenterRadius;
					return;
				}

				m_centerCollider.radius = realCenterRadius;
				
				// Distance closed since the start must reach m_pinchDistance. Velocity is distance
				// over elapsed time: 0.6 units in 0.3 s gives 2, which is compared with
				// m_pinchSpeed.
				float pinchDistance = Mathf.Abs(m_initialDistance - m_currentdistance);

				if(pinchDistance < m_pinchDistance)
				{
					Debug.Log(this.GetType().Name + ": Pinch too short: "+pinchDistance+" : " + m_initialDistance + " : "+ m_currentdistance);	
					return;
				}

				float timePassed = Time.time - m_timeOfFirstTouch;
				float velocity = pinchDistance / timePassed;

				if( velocity < m_pinchSpeed )
				{
					Debug.Log(this.GetType().Name + ": Speed too slow: " + velocity);
					return;
				}
				else
				{
					Debug.Log("Successful squeeze");
					// This sets m_isKernelOut, so later frames return at the branch guard and
					// single-finger drags switch to kernel pulling.
					OnSuccessfulSqueeze();
				}
			}
		}
	}

	public override void OnTouchesReleased(List<TouchEvent> p_touches)
	{
		base.OnTouchesReleased(p_touches);
		
		// The flag clears only when exactly one touch is released and its ID matches the pulling
		// touch.
		if(m_beganMovingKernel)
		{
			if(p_touches.Count == 1)
			{
				if(p_touches[0].TouchID == m_kernelTouchID)
				{
					m_beganMovingKernel = false;
				}
			}
		}
	}

	/// <summary>
	/// Called per full kernel pull. It puts the kernel back in, pops at m_pinchesReqToPop (3 from
	/// Start), and otherwise notifies GameManager so the next squeeze can follow.
	/// </summary>
	public override void UpdateProgress()
	{
		PlayGoodSFX();
		m_popProgress++;
		m_kernelController.UpdateKernelProgress();
		m_isActive = true;
		m_isKernelOut = false;

		Debug.LogError(this.GetType().Name + ": progress is "+m_popProgress + "/"+ m_pinchesReqToPop);
		if(m_popProgress == m_pinchesReqToPop)
		{
			OnPimplePopSuccess();
		}
		else
		{
			GameManager.OnPulledBeforeSqueezing();
		}
	}

	/// <summary>
	/// Shows the large mask while the kernel squeezes out for m_timeToMoveKernel. The mask is
	/// hidden by Invoke using the method name, so renaming DisableSpriteMask stops that call.
	/// </summary>
	public override void OnSuccessfulSqueeze()
	{
		Debug.LogWarning(this.GetType().Name + ": Success! Now the pus is out.");

		MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.CraterSqueeze);

		m_isKernelOut = true;
		m_kernelController.SqueezeOutKernel(m_timeToMoveKernel);
		EnableSpriteMask();
		Invoke("DisableSpriteMask", m_timeToMoveKernel);
	}

	public void EnableSpriteMask()
	{
		m_largeSpriteMask.gameObject.SetActive(true);
	}

	public void DisableSpriteMask()
	{
		m_largeSpriteMask.gameObject.SetActive(false);
	}

	/// <summary>
	/// Both parents get the same random z angle, so the kernels stay aligned with the small
	/// craters; zero duration applies it at once.
	/// </summary>
	public override void RotateAtRandomValue()
	{
		float randomValZ = UnityEngine.Random.Range(-m_smallCraterRotLimit, m_smallCraterRotLimit);

		m_nonInterCratersParent.transform.DOLocalRotate(new Vector3(0f, 0f, randomValZ), 0, RotateMode.Fast);
		m_kernelsParent.transform.DOLocalRotate(new Vector3(0f, 0f, randomValZ), 0, RotateMode.Fast);
	}
}
