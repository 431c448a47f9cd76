/*
 * Pops a whitehead in 4 to 6 random stages by holding a meter in its sweet spot. Two-finger
 * pinches that close inward, stay inside the outer radius and centre on the inner collider feed
 * the meter through AddMeterValue, scaled by pinch speed. Update builds up time while the meter
 * stays in the sweet spot and, after a random 3–5 s, calls SwitchStages. Touching the inner
 * collider or overfilling the meter calls Hurt, which clears the meter and timer. Each stage
 * shrinks the Stage1 sprite and fades in the next stage sprite until the final stage pops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MPPMegaWhiteHead : MPPWhitehead {

	/// <summary>
	/// Random.Range(4,7) on ints excludes 7, giving 4 to 6. The value is also cast to
	/// WhiteHeadStage as the final stage, so m_whiteHeadSprites is indexed up to it.
	/// </summary>
	protected byte m_pinchesReqToPop;


	[SerializeField] protected MPPMegaWHMeterController m_meterController;
	[SerializeField] protected SpriteRenderer m_baseSprite;

	protected const float ROTATE_BACK_DURATION = 0.75f;

	private float m_timeToStayInSweetSpot;
	private float m_timeInSweetSpot;

	/// <summary>
	/// Fraction of the required sweet-spot time reached; 2 s of a required 4 s gives 0.5.
	/// </summary>
	public float GetCompletionPercentage {
		get {
			return m_timeInSweetSpot / m_timeToStayInSweetSpot;
		}
	}

	private float m_baseScaleY;

	public override void OnPimpleEngaged()
	{
		base.OnPimpleEngaged();

		m_meterController.gameObject.SetActive(true);
		m_meterController.SetMegaWH(this);
	}

	public override void OnPimpleDisengaged()
	{
		Debug.Log(this.GetType().Name + ": OnPimpleDisengaged");

		// Rotates back to m_origRot over 0.75 s and resets and releases the shared meter. At the
		// final stage it fades the base and last stage sprite and destroys the object when the
		// fade ends.
		transform.DOLocalRotate(new Vector3(m_origRot.x, m_origRot.y, m_origRot.z), ROTATE_BACK_DURATION).SetEase(Ease.InSine);
		GameManager.OnPimpleDisengaged();
		m_innerCollider.gameObject.SetActive(false);
		m_isActive = false;
		m_timeInSweetSpot = 0f;
		m_meterController.SetMeterValue(0, false);
		m_meterController.gameObject.SetActive(false);
		m_meterController.ClearMegaWH();

		if(m_currentStage == (WhiteHeadStage)m_pinchesReqToPop)
		{
			m_baseSprite.DOFade(0f, 0.5f);
			m_whiteHeadSprites[(int)m_currentStage].GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(DestroySelf);
		}

		MonoSingleton<MPPInputManager>.instance.RemoveReceiver(this);
	}

	protected override void Awake()
	{
		m_currentStage = WhiteHeadStage.Stage1;
		m_baseScale = m_whiteHeadSprites[0].transform.localScale.x;
		m_baseScaleY = m_whiteHeadSprites[0].transform.localScale.y;

		m_pinchesReqToPop = (byte)(Random.Range(4,7));
		m_timeToStayInSweetSpot = Random.Range(3f, 5f);

		// FindObjectsOfTypeAll also returns inactive objects, so the meter is found while hidden;
		// the first match is used.
		MPPMegaWHMeterController[] tempMeterControllerArr = Resources.FindObjectsOfTypeAll<MPPMegaWHMeterController>();

		if(tempMeterControllerArr.Length > 0)
		{
			m_meterController = tempMeterControllerArr[0];
		}
		else
		{
			Debug.LogError("Mega WH Meter Controller not found!");
		}
	}

	public override void Reset()
	{
		// Past Stage1, this restores base alpha, hides the current stage sprite, and returns the
		// Stage1 sprite to its starting scale.
		if(m_currentStage != WhiteHeadStage.Stage1)
		{
			GetComponent<SpriteRenderer>().DOFade(1f, 0);
			m_whiteHeadSprites[(int)m_currentStage].GetComponent<SpriteRenderer>().DOFade(0f, 0);

			m_whiteHeadSprites[(int)m_currentStage].SetActive(false);
			m_currentStage = WhiteHeadStage.Stage1;
			m_whiteHeadSprites[(int)m_currentStage].transform.DOScaleX(m_baseScale, 0);
			m_whiteHeadSprites[(int)m_currentStage].transform.DOScaleY(m_baseScaleY, 0);
		}

		m_isActive = true;	
		m_hurtcount = 0;	
	}

	/// <summary>
	/// At m_maxHurtCount the hurt coroutine runs alongside OnPimplePopFail and input stays off;
	/// below it, input waits for GameManager.OnHurt to finish.
	/// </summary>
	public override IEnumerator Hurt()
	{
		m_isActive = false;
		m_meterController.SetMeterValue(0, false);
		m_timeInSweetSpot = 0f;

		if(++m_hurtcount >= m_maxHurtCount)
		{
			StartCoroutine(GameManager.OnHurt());
			OnPimplePopFail();
			yield return null;
		}
		else
		{	
			yield return GameManager.OnHurt();
			m_isActive = true;
		}
	}

	protected override void Update()
	{
		if(!m_isActive)
		{
			return;
		}

		// Sweet-spot time must be continuous: leaving the spot sets it back to 0.
		if(m_meterController.IsInSweetSpot)
		{
			m_timeInSweetSpot += Time.deltaTime;
			Debug.Log(m_timeInSweetSpot);
			// Past the random threshold the stage advances by one, and the meter and timer
			// restart.
			if(m_timeInSweetSpot > m_timeToStayInSweetSpot)
			{
				//move on to next stage
				SwitchStages(m_currentStage + 1);
				m_meterController.SetMeterValue(0, true);
				m_timeInSweetSpot = 0f;
			}
		}
		else
		{
			if(m_timeInSweetSpot != 0f)
			{
				m_timeInSweetSpot = 0f;
			}
			// Overfilling the meter past its bar width counts as a hurt.
			if(m_meterController.IsOverBarWidth)
			{
				StartCoroutine (Hurt());
				m_meterController.SetMeterValue(0, false);
				return;
			}
		}
	}

	public override void OnTouchesHeld(List<TouchEvent> p_touches)
	{
		if(!m_isActive)
		{
			return;
		}

		if(p_touches.Count == 2)	// pinch
		{
			// On the first two-finger frame, records start points, start distance and start time,
			// and clears m_pimplePinched.
			if(!m_isPinching)
			{
				m_firstTouchLocation1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
				m_firstTouchLocation2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);
				m_initialDistance = Vector2.Distance(m_firstTouchLocation1, m_firstTouchLocation2);
				m_timeOfFirstTouch = Time.time;

				m_pimplePinched = false;
				m_isPinching = true;
			}
		}

		foreach(TouchEvent touchInfo in p_touches)
		{
			if(m_innerCollider.OverlapPoint(m_camera.ScreenToWorldPoint(touchInfo.TouchPos)))
			{
				StartCoroutine (Hurt());
				return;
			}
		}

		// SwitchStages sets m_pimplePinched, so the meter gets no more input until the
		// gesture-start branch clears it again.
		if(p_touches.Count == 2 && !m_pimplePinched)
		{
			Vector2 firstTouchLoc = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
			Vector2 secondTouchLoc = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);

			float distance = Vector2.Distance( firstTouchLoc, secondTouchLoc);

			Debug.DrawLine(firstTouchLoc, secondTouchLoc, Color.black);

			// The pinch is rejected when the fingers are wider than the outer collider or farther
			// apart than at the start.
			if(distance > m_outerCollider.radius)
			{
				Debug.Log("MPPWhitehead: Pinch out of pimple area");
				return;
			}
			else if(distance > m_initialDistance)
			{
				Debug.Log("MPPWhitehead: Fingers moved away from init distance : " + distance + " > " + m_initialDistance);
				return;
			}
			else
			{
				Vector2 lerpVec = Vector2.Lerp(firstTouchLoc, secondTouchLoc, 0.5f);
				
				Debug.DrawLine(m_camera.transform.position, lerpVec, Color.magenta);
				// The inner radius grows by 1.2 only for the midpoint test, and is restored on
				// both paths.
				float realInnerRadius = m_innerCollider.radius;
				m_innerCollider.radius *= 1.2f;
				
				if(m_innerCollider.OverlapPoint(lerpVec))
				{
					m_innerCollider.radius = realInnerRadius;
				}
				else
				{
					Debug.Log("MPPWhitehead: Fingers center different from pimple center: "+ lerpVec);	
					m_innerCollider.radius = realInnerRadius;
					return;
				}
				
				m_innerCollider.radius = realInnerRadius;


				float timePassed = Time.time - m_timeOfFirstTouch;
				float pinchDistance = Mathf.Abs(m_initialDistance - distance);
				float velocity = pinchDistance / timePassed;


				// Per-frame gain is deltaTime times BarWidth·clamp01(velocity), clamped between
				// BarAddRate and BarWidth/2. With BarWidth 1, velocity 0.8 and BarAddRate 0.2, 0.8
				// clamps to 0.5. At zero elapsed time the flat BarAddRate is used.
				if( timePassed > 0f ) // compressing.
				{
					m_meterController.AddMeterValue(Time.deltaTime * Mathf.Clamp(m_meterController.BarWidth *  Mathf.Clamp01(velocity), m_meterController.BarAddRate, m_meterController.BarWidth * 0.5f));
				}
				else
				{
	 				m_meterController.AddMeterValue(Time.deltaTime * m_meterController.BarAddRate);
				}
			}
		}
	}

	/// <summary>
	/// Base alpha becomes 1.33 minus next/m_pinchesReqToPop, and scale drops by 0.15 and 0.12 of
	/// that ratio. With 5 stages and next value 2, alpha is 0.93 and x scale is m_baseScale minus
	/// 0.06.
	/// </summary>
	protected override void SwitchStages (WhiteHeadStage p_nextStage)
	{
		m_pimplePinched = true;

		GameObject currentObj = m_whiteHeadSprites[(int)m_currentStage];
		GameObject nextObj = m_whiteHeadSprites[(int)p_nextStage];

		GetComponent<SpriteRenderer>().DOFade(1.33f-(float)p_nextStage/(float)m_pinchesReqToPop, 0.5f);
		
		nextObj.GetComponent<SpriteRenderer>().DOFade(1f, 0.5f).OnStart(delegate(){ nextObj.SetActive(true);});
		
		float nextScaleX = m_baseScale - ((float)p_nextStage/(float)m_pinchesReqToPop*0.15f);
		float nextScaleY = m_baseScaleY - ((float)p_nextStage/(float)m_pinchesReqToPop*0.12f);
		// Leaving Stage1 shrinks its sprite, and m_currentStage, the sound and input update only
		// when that tween completes.
		if(m_currentStage == WhiteHeadStage.Stage1)
		{	
			currentObj.transform.DOScale(new Vector3(nextScaleX, nextScaleY, 1f), 0.5f).OnComplete(delegate(){ m_currentStage = p_nextStage; base.PlayGoodSFX(); m_isActive = true;});
			MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.WhiteheadMid);
		}
		else
		{
			//need to ensure that the whitehead stays the same size from now on.
			m_whiteHeadSprites[(int)WhiteHeadStage.Stage1].transform.DOScale(new Vector3(nextScaleX, nextScaleY, 1f), 0.5f);

			// Reaching the final stage turns input off and disables zoom before the pop.
			if(p_nextStage == (WhiteHeadStage)m_pinchesReqToPop)
			{
				m_isActive = false;
				GameManager.DisableZoom();
			}

			// The previous stage sprite fades out and is deactivated when the fade ends.
			currentObj.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(delegate(){ currentObj.SetActive(false); base.PlayGoodSFX();});

			m_currentStage = p_nextStage;

			if(m_currentStage == (WhiteHeadStage)m_pinchesReqToPop)
			{
				MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.MegaWHOut);
				OnPimplePopSuccess();
			}
			else
			{
				m_isActive  = true;
				MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.WhiteheadMid);
			}
		}
	}


}
