/*
 * Runs a blackhead that is popped by repeated two-finger pinches. When engaged it registers with
 * MPPInputManager, and a first tap on the center collider starts the squeeze. After that, each
 * pinch whose fingers close far and fast enough around the center calls OnSuccessfulSqueeze, which
 * swaps in the next pus sprite, animates the pus root and then calls UpdateProgress. Reaching
 * m_pinchesReqToPop reports success, disables the colliders and enables the kernel's Draggable.
 * Touching the center after the start calls Hurt, and m_isActive gates all touch handling, being
 * cleared while animations or hurt feedback run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Blackhead : PimpleImpl, ITouchReceiver {

	/// <summary>
	/// Baseline finger positions, captured on the first frame two touches are held; they are not
	/// updated while the pinch lasts and are zeroed on release.
	/// </summary>
	protected Vector2 m_prevTouchLocFinger1;
	protected Vector2 m_prevTouchLocFinger2;
	protected Vector2 m_currentTouchLocFinger1;
	protected Vector2 m_currentTouchLocFinger2;

	[SerializeField] protected CircleCollider2D m_primaryCollider;
	[SerializeField] protected CircleCollider2D m_centerCollider;

	[SerializeField] protected GameObject m_pusRoot;
	protected SpriteRenderer m_pus;
	
	[SerializeField] protected GameObject m_kernel;

	[SerializeField] protected SpriteRenderer[] m_pusSprites;

	/// <summary>
	/// Set by Complete; when true, OnPimpleDisengaged fades and destroys this object. Cleared each
	/// time a new pinch baseline is taken.
	/// </summary>
	protected bool m_pimplePinched;
	/// <summary>
	/// Finger gap in world units at the pinch start, the gap this frame, and Time.time at the pinch
	/// start, feeding the distance and speed checks.
	/// </summary>
	protected float m_initialDistance, m_currentdistance, m_timeOfFirstTouch;
	protected bool m_isPinching;

	protected Vector3 m_initialPusScale;
	protected Vector3 m_initialPusPos;
	protected float m_initialPusRot;

	/// <summary>
	/// World units the pus root rises in MoveKernelUp, or five times that (3.0 by default) when
	/// p_isComplete is true.
	/// </summary>
	protected float m_popupDistance = 0.6f;
	protected float m_pusScaleBase = 1f;
	protected float m_pusScaleAddedPerIncrement = 0.2f;

	/// <summary>
	/// Progress value at which the blackhead pops; m_pusSprites is indexed up to this value, so it
	/// needs at least this many entries plus one.
	/// </summary>
	protected int m_pinchesReqToPop = 4;
	
	protected float m_animDuration = 0.2f;

	[SerializeField] protected float m_circleRadiusMultiplier = 1.2f;

	[SerializeField] protected float m_pinchDistance = 0.05f; //how much fingers must move towards each other to register as pinch
	[SerializeField] protected float m_pinchSpeed = 0.8f; //how quickly fingers must move towards each other to register as pinch

	public override void OnPimplePopFail() {
		base.OnPimplePopFail();
		m_centerCollider.gameObject.SetActive(false);
		StartCoroutine(GameManager.OnPimpleFail());
	}

	public override void OnPimplePopSuccess() {
		base.OnPimplePopSuccess();
		m_isActive = false;
		m_centerCollider.gameObject.SetActive(false);
		
		m_kernel.GetComponent<Draggable>().enabled = true;
		
		Complete();
	}

    /// <summary>
    /// Turns input on: the center collider becomes active, this object joins the input receivers,
    /// and the game manager is told which pimple is engaged.
    /// </summary>
    public override void OnPimpleEngaged() {
		base.OnPimpleEngaged();
		m_centerCollider.gameObject.SetActive(true);
		m_isActive = true;

		MonoSingleton<MPPInputManager>.instance.AddReceiver(this);
		GameManager.OnPimpleEngaged(this);
    }

    /// <summary>
    /// If the pimple was already completed, the sprite fades over 0.25 s and then DestroySelf runs.
    /// </summary>
    public override void OnPimpleDisengaged() {
		base.OnPimpleDisengaged();
		m_centerCollider.gameObject.SetActive(false);
		m_isActive = false;

		MonoSingleton<MPPInputManager>.instance.RemoveReceiver(this);

		if (m_pimplePinched) {
			GetComponent<SpriteRenderer>().DOFade(0, 0.25f).OnComplete(DestroySelf);
		}
    }

    public override Vector3 GetSqueezablePoint() {
		// Once progress equals the required pinch count, the squeeze point follows the kernel's
		// screen position, or is Vector3.zero when the kernel reference is gone.
		if (m_popProgress == m_pinchesReqToPop) {
			if (m_kernel != null) {
				return Camera.main.WorldToScreenPoint(m_kernel.transform.position);
			} else {
				return Vector3.zero;
			}
		} else {
			return base.GetSqueezablePoint();
		}
	}

	public override void Start() {
		base.Start();
		m_hurtcount = 0; 
		m_popProgress = 0;
		m_isActive = false;

		EnablePusForLevel(m_popProgress);
		
		// Index 0 is the sprite shown at progress 0; scale and rotation are recorded so Reset can
		// restore them.
		m_pus = m_pusSprites[0].GetComponent<SpriteRenderer>();
		m_initialPusScale = m_pusRoot.transform.localScale;
		m_initialPusRot = m_pusRoot.transform.localEulerAngles.z;
	}

	public override void Reset() {
		base.Reset();

		m_centerCollider.gameObject.SetActive(true);
		
		m_isActive = true;
		m_hurtcount = 0; 
		m_popProgress = 0;

		EnablePusForLevel(m_popProgress);
		
		m_pus = m_pusSprites[0].GetComponent<SpriteRenderer>();
		// A zero-duration fade makes the first pus sprite opaque at once; the pus root then goes
		// back to this object's origin with no rotation.
		m_pus.DOFade(1, 0);
		m_pusRoot.transform.localScale = m_initialPusScale;
		m_pusRoot.transform.position = transform.TransformPoint(Vector3.zero);
		m_pusRoot.transform.localEulerAngles = Vector3.zero;
	}

	public override IEnumerator Hurt() {
		m_isActive = false;

		// Each hit increments the count; the hit that reaches m_maxHurtCount starts the hurt
		// feedback without waiting and fails the pimple, leaving input off. Earlier hits wait for
		// the feedback and then turn input back on.
		if (++m_hurtcount >= m_maxHurtCount) {
			StartCoroutine(GameManager.OnHurt());
			OnPimplePopFail();
			yield return null;
		} else {
			yield return GameManager.OnHurt();
			
			m_isActive = true;
		}
	}

	public virtual void Complete() {
		m_pimplePinched = true;

		// Both colliders are disabled so no later touch overlaps the center.
		m_primaryCollider.enabled = false;
		m_centerCollider.enabled = false;

		GameManager.StartCoroutine(GameManager.OnPimpleSuccess(m_pimpleType, m_isRequired));
		GetComponent<SpriteRenderer>().DOFade(0, 0.25f);
	}

	public override void UpdateProgress() {
		base.UpdateProgress();
		Debug.Log($"{GetType().Name}: progress is {m_popProgress}/{m_pinchesReqToPop}");
                
		// Integer progress is compared with half the required count as a float; with the default
		// of 4 the halfway call happens at progress 2.
		if (m_popProgress == m_pinchesReqToPop * 0.5f) {
			GameManager.OnHalfwaySqueezed();

		}
		else if (m_popProgress == m_pinchesReqToPop) {
			OnPimplePopSuccess();
		}
    }
	
	public virtual IEnumerator IncreasePopProgress() {
		// Shows the sprite for the next step at index m_popProgress + 1; at progress 3 of 4 that
		// is index 4.
		m_pus.gameObject.SetActive(false);
		m_pus = m_pusSprites[m_popProgress + 1];
		m_pus.gameObject.SetActive(true);

		// Vector4.one converts to opaque white, undoing the zero alpha EnablePusForLevel gave
		// hidden sprites.
		m_pus.color = Vector4.one;

		if (m_popProgress + 1 == m_pinchesReqToPop) {
			GameManager.OnPimpleSuccessStart();
		}

		// From progress 2 on, each step also raises the pus group, while earlier steps only shake
		// it. UpdateProgress runs only after the animation finishes.
		if (m_popProgress > 1) {
			yield return MoveKernelUp();
		} else {
			yield return m_pusRoot.transform.DOShakeRotation(m_animDuration, 20, 1, 90, true).WaitForCompletion();
		}

		UpdateProgress();
    }
	
	public IEnumerator MoveKernelUp(bool p_isComplete = false) { //move up the whole pus group upon blackhead complete
		// The shake's wait handle is not yielded, so shake and rise run together and only the rise
		// is awaited; the blendable move lets both tweens combine.
		m_pusRoot.transform.DOShakeRotation(m_animDuration, 20, 1, 90, true).WaitForCompletion();
        yield return m_pusRoot.transform.DOBlendableLocalMoveBy(Vector3.up * m_popupDistance * (p_isComplete ? 5 : 1), m_animDuration).WaitForCompletion();
	}
	
	/// <summary>
	/// The return value tells MPPInputManager whether to pass these touches on to older receivers:
	/// true passes them on, false consumes them.
	/// </summary>
	public virtual bool OnTouchesBegan(List<TouchEvent> p_touches) {
		if(!m_isActive) {
			return true;
		}

		if(m_popProgress == 0) {
			foreach(TouchEvent t in p_touches) {
				if(m_centerCollider.OverlapPoint(m_camera.ScreenToWorldPoint(t.TouchPos))) {
					m_isActive = false; //disengage until squeeze complete/missed to prevent messing up target tween
					MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.BlackheadInit);
					StartCoroutine(IncreasePopProgress());
					return false;
				}
			}
		} else if(m_popProgress > 0) {
            //TOUCH INSIDE CENTER RADIUS
			foreach(TouchEvent t in p_touches) {
				if(m_centerCollider.OverlapPoint(m_camera.ScreenToWorldPoint(t.TouchPos))) {
					StartCoroutine(Hurt());
					return false;
				}
			}
		}

		return true;
	}

	public virtual void OnTouchesHeld(List<TouchEvent> p_touches) {
		if(!m_isActive) {
			return;
		}

		// The first frame with exactly two held touches sets the pinch baseline; m_isPinching
		// keeps it until OnTouchesReleased.
		if (p_touches.Count == 2 && !m_isPinching) { //first 2 touches detected
			m_prevTouchLocFinger1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
			m_prevTouchLocFinger2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);
			m_initialDistance = Vector2.Distance(m_prevTouchLocFinger1, m_prevTouchLocFinger2); //get initial distance of fingers
			m_timeOfFirstTouch = Time.time;
			m_pimplePinched = false;
			m_isPinching = true;
		}

		if(!m_isPinching) {
			return;
		}
        //TOUCH INSIDE CENTER RADIUS
		foreach (TouchEvent t in p_touches) {
			if (m_centerCollider.OverlapPoint(m_camera.ScreenToWorldPoint(t.TouchPos))) {
				StartCoroutine(Hurt());
				return;
			}
		}

		if (p_touches.Count == 2 && !m_pimplePinched && m_popProgress > 0) { //all required touches detected and pimple not yet popped
            // Skips frames where the two baseline points coincide.
            if (m_prevTouchLocFinger1 == m_prevTouchLocFinger2) {
                return;
            }

			m_currentTouchLocFinger1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
			m_currentTouchLocFinger2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);
            Debug.DrawLine(m_currentTouchLocFinger1, m_currentTouchLocFinger2, Color.red);

			m_currentdistance = Vector2.Distance(m_currentTouchLocFinger1,m_currentTouchLocFinger2); //continously check distance

            // The current gap must not exceed the center collider's radius value, nor be wider
            // than the baseline gap, which rejects spreading fingers.
            if (m_currentdistance > m_centerCollider.radius) {
                Debug.Log($"{GetType().Name}: Pinch out of pimple area");
                return;
            } else if (m_currentdistance > Vector2.Distance(m_prevTouchLocFinger1,m_prevTouchLocFinger2)) {
                //Opposite of Pinch
                Debug.Log(m_prevTouchLocFinger1 + " " + m_prevTouchLocFinger2);
                Debug.Log($"{GetType().Name}: Fingers moving away (opposite of pinch) : {m_currentdistance} : {Vector2.Distance(m_prevTouchLocFinger1, m_prevTouchLocFinger2)}");
                return;
            }

            //continously check if fingers still evenly closest to blackhead center
            Vector2 fingersCenter = Vector2.Lerp(m_currentTouchLocFinger1, m_currentTouchLocFinger2, 0.5f);
            float originalSize = m_centerCollider.radius;
            m_centerCollider.radius *= m_circleRadiusMultiplier;
            
            if (!m_centerCollider.OverlapPoint(fingersCenter)) {
                Debug.Log($"{GetType().Name}: Fingers center different from pimple center: {fingersCenter}");
                m_centerCollider.radius = originalSize;
                return;
            }

            m_centerCollider.radius = originalSize;

			//check if fingers have pinched far and fast enough since the first touch
			float pinchDistance = Mathf.Abs(m_initialDistance - m_currentdistance);
			
			if (pinchDistance < m_pinchDistance) {
				Debug.Log($"{GetType().Name}: Pinch too short: {pinchDistance} : {m_initialDistance} : {m_currentdistance}");
				return;
			}

			float pinchTime = Time.time - m_timeOfFirstTouch;
			float pinchSpeed = pinchDistance / pinchTime;
			
			if (pinchSpeed < m_pinchSpeed) {
				Debug.Log($"{GetType().Name}: Speed too slow: {pinchSpeed}");
				return;
			}    

			OnSuccessfulSqueeze();
        }
	}

	public virtual void OnTouchesReleased(List<TouchEvent> p_touches) {
		// Any release, even of one finger, ends the pinch, so the next two-finger hold takes a new
		// baseline.
		m_isPinching = false;
		m_prevTouchLocFinger1 = Vector2.zero;
		m_prevTouchLocFinger2 = Vector2.zero;
    }

	public virtual void OnSuccessfulSqueeze() {
		if (m_popProgress < m_pinchesReqToPop) {
			Debug.LogWarning($"{GetType().Name}: Success! Squeeze some more");
			// Clearing m_isPinching forces a fresh baseline for the next pinch, and input stays
			// off while the step animates.
			m_isPinching = false;
			m_isActive = false;

			// The last step plays BlackheadOut, earlier ones BlackheadMid.
			if (m_popProgress + 1 == m_pinchesReqToPop) {
				MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.BlackheadOut);
			} else {
				MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.BlackheadMid);
			}

			StartCoroutine(IncreasePopProgress());
		} else {
			Debug.LogWarning($"{GetType().Name}: Complete!");
		}
	}

	public virtual void EnablePusForLevel(int p_level) {
		// Hides every other sprite and zeroes its alpha, then shows the sprite at p_level with its
		// color untouched; p_level must be a valid index.
		for (short i = 0; i < m_pusSprites.Length; i++) {
			if (i != p_level) {
				m_pusSprites[i].gameObject.SetActive(false);
				var color = m_pusSprites[i].color;
				color.a = 0;
				m_pusSprites[i].color = color;
			}
		} 
		m_pusSprites[p_level].gameObject.SetActive(true);
	}
}
