/*
 * Drives a face's idle behaviour on a Unity Animator. The animator's float parameters WillBlink
 * and EmoteTimer serve as countdowns, and Update decrements them each frame to time blinks and
 * idle mood emotes with voice sounds. While following, mouse clicks make the eyes look at the
 * click point. When not following, a repeating Invoke of InvokeRandomLook moves the eyes around.
 * The Play*Anim methods reset the timers, recenter the eyes, fire animator triggers and set
 * m_bIsEmoting, which freezes both countdowns until OnAnimationDone clears it.
 */
using UnityEngine;

public class FaceController : MonoBehaviour {
	[SerializeField]
	protected Eye[] m_eyes;

	[SerializeField]
	protected Animator m_faceAnimator;

	protected MPPCameraViewController m_viewController;
	protected bool m_bFollow = false;
	protected bool m_bIsEmoting = false;
	protected bool m_bIsMoody = false;
	protected bool m_bIsBlinking = false;

	[SerializeField]
	protected float m_minTimeBetweenBlink = 2f;
	[SerializeField]
	protected float m_maxTimeBetweenBlink = 5f;
	protected float m_minTimeBetweenIdleEmote = 5f;
	protected float m_maxTimeBetweenIdleEmote = 7.5f;
	protected float m_minTimeBetweenRandomLook = 2f;
	protected float m_maxTimeBetweenRandomLook = 5f;
	protected float m_lookAtCenterDuration = 4.5f;
	protected bool m_bCanEmote = true;

	/// <summary>
	/// Replaces any serialized animator with the one on this GameObject, so an Animator component
	/// must sit here.
	/// </summary>
	protected virtual void Awake() {
		m_faceAnimator = GetComponent<Animator>();
	}

	protected void OnEnable() {
		ResetTimers();
	}

	/// <summary>
	/// Float Random.Range is inclusive, so with the defaults the next blink is 2 to 5 seconds away
	/// and the next idle emote 5 to 7.5 seconds.
	/// </summary>
	protected virtual void ResetTimers() {
		m_faceAnimator.SetFloat("WillBlink", Random.Range(m_minTimeBetweenBlink, m_maxTimeBetweenBlink));
		m_faceAnimator.SetFloat("EmoteTimer", Random.Range(m_minTimeBetweenIdleEmote, m_maxTimeBetweenIdleEmote));
	}

	void Start () {
	}
	
	public virtual void Update() {
		if(m_bCanEmote) {
			// The click point is one unit along the camera ray from its origin.
			if(m_eyes.Length > 0 && m_bFollow && Input.GetMouseButtonDown(0)) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				Vector3 point = ray.origin + ray.direction;

				if(!m_bIsEmoting) {
					PlayLookAtAnim();
				
					for(int i = 0; i < m_eyes.Length; i++) {
						if(m_eyes[i].isActiveAndEnabled)
							m_eyes[i].SetFollowTo(point, false);
					}
				}
			}

			// While an emote plays, both countdowns stay frozen until OnAnimationDone.
			if(m_bIsEmoting)
				return;

			float fWillBlinkVal = m_faceAnimator.GetFloat("WillBlink") - Time.deltaTime;

			// Blink window: when WillBlink reaches 0, m_bIsBlinking is set, and half a second
			// later (below -0.5) a new delay is drawn and blinking ends. The blink countdown
			// pauses while a mood emote is showing.
			if(!m_bIsMoody) {
				if(fWillBlinkVal < -0.5f) {
					m_faceAnimator.SetFloat("WillBlink", Random.Range(m_minTimeBetweenBlink, m_maxTimeBetweenBlink));
					m_bIsBlinking = false;
				}
				else {
					m_faceAnimator.SetFloat("WillBlink", fWillBlinkVal);

					if(!m_bIsBlinking && fWillBlinkVal <= 0f)
						m_bIsBlinking = true;
				}
			}

			// The emote countdown pauses during a blink. Example: EmoteTimer 0.01 with delta 0.02
			// gives -0.01, so the mood sound plays once and m_bIsMoody holds until the timer drops
			// below -3, when a new Mood and delay are drawn.
			if(!m_bIsBlinking) {
				float fEmoteTimerVal = m_faceAnimator.GetFloat("EmoteTimer") - Time.deltaTime;

				if(fEmoteTimerVal < -3f) {
					// The integer Range excludes FaceMood.Count, so the new mood lies between the
					// view controller's mood and the last mood. Without a view controller, Mood
					// stays unchanged.
					if(m_viewController != null)
						m_faceAnimator.SetInteger("Mood", Random.Range((int)m_viewController.GetMood(), (int)FaceMood.Count));

					m_faceAnimator.SetFloat("EmoteTimer", Random.Range(m_minTimeBetweenIdleEmote, m_maxTimeBetweenIdleEmote));
					m_bIsMoody = false;
				}
				else {
					m_faceAnimator.SetFloat("EmoteTimer", fEmoteTimerVal);

					if(!m_bIsMoody && fEmoteTimerVal <= 0f) {
						switch(m_faceAnimator.GetInteger("Mood")) {
							case (int)FaceMood.Down:
							MPPAudioManager.instance.PlayVoiceSFX(VoiceSFX.HumanSigh);
							break;

							case (int)FaceMood.Neutral:
							MPPAudioManager.instance.PlayVoiceSFX(VoiceSFX.HumanAnnoyed);
							break;

							case (int)FaceMood.Happy:
							MPPAudioManager.instance.PlayVoiceSFX(VoiceSFX.HumanSurprised);
							break;

							default:
							break;
						}
						m_bIsMoody = true;
					}
				}
			}
		}
	}

	protected void InvokeRandomLook() {
		// Range(1, 4) yields 1, 2 or 3, so one call in three recenters the eyes (which reschedules
		// this repeating call) and the rest pick a random target.
		if(Random.Range(1, 4) == 1) {
			ResetEyesToCenter();
		}
		else {
			Vector3 v3RandomPos = Random.insideUnitSphere;
			// Example: a sphere point with x 0.8 and y 0.2 clamps x to 0.5, giving the target
			// (25.6, 22.528, -10).
			Vector3 v3Target = new Vector3(Mathf.Clamp(v3RandomPos.x, -0.5f, 0.5f), v3RandomPos.y) * 10.24f + new Vector3(20.48f, 20.48f, -10f);

			for(int i = 0; i < m_eyes.Length; i++) {
				if(m_eyes[i].isActiveAndEnabled)
					m_eyes[i].SetFollowTo(v3Target, false);
			}
		}
	}

	protected virtual void ResetEyesToCenter() {
		// CancelInvoke stops every pending Invoke on this behaviour, including a running random
		// look. The random look then restarts after m_lookAtCenterDuration, repeating at an
		// interval drawn once here.
		CancelInvoke();
		for(int i = 0; i < m_eyes.Length; i++) {
			if(m_eyes[i].isActiveAndEnabled)
				m_eyes[i].ResetToCenter();
		}
		float fInvokeRepeatingInterval = Random.Range(m_minTimeBetweenRandomLook, m_maxTimeBetweenRandomLook);
		InvokeRepeating("InvokeRandomLook", m_lookAtCenterDuration, fInvokeRepeatingInterval);
	}

	public void SetViewController(MPPCameraViewController p_viewController) {
		m_viewController = p_viewController;
	}

	public void ShowPimples() {
		// Inactive pimples are included so they can be switched on; hiding only needs the active
		// ones.
		PimpleImpl[] pimples = transform.GetComponentsInChildren<PimpleImpl>(true);
		foreach(PimpleImpl pimple in pimples) {
			pimple.gameObject.SetActive(true);
		}
	}

	public void HidePimples() {
		PimpleImpl[] pimples = transform.GetComponentsInChildren<PimpleImpl>();
		foreach(PimpleImpl pimple in pimples) {
			pimple.gameObject.SetActive(false);
		}
	}

	public virtual void BeginRandomLook() {
		m_bFollow = false;
		CancelInvoke();
		// Eye following from clicks is switched off, and the first random look runs immediately.
		InvokeRepeating("InvokeRandomLook", 0f, Random.Range(m_minTimeBetweenRandomLook, m_maxTimeBetweenRandomLook));
	}

	public virtual void StopTracking() {
		for(int i = 0; i < m_eyes.Length; i++) {
			// Unlike the other loops, this one also reaches eyes that are not active.
			m_eyes[i].GetComponent<Eye>().enabled = false;
		}
	}

	public virtual void EnableTracking() {
		for(int i = 0; i < m_eyes.Length; i++) {
			m_eyes[i].GetComponent<Eye>().enabled = true;
		}
	}

	public void EnableEmote() {
		m_bCanEmote = true;
	}

	public void DisableEmote() {
		m_bCanEmote = false;
	}

	public virtual void DisableEyes() {
		m_bFollow = false;
		CancelInvoke();
		for(int i = 0; i < m_eyes.Length; i++) {
			if(m_eyes[i].isActiveAndEnabled)
				m_eyes[i].DisableFollow(false);
		}
	}

	public virtual void FollowCursor() {
		m_bFollow = true;
		CancelInvoke();
	}

	public virtual void PlayFailAnim() {
		Debug.Log(this.GetType() + ": PlayFailAnim");
		ResetTimers();
		m_bIsEmoting = true;
		ResetEyesToCenter();
		// Range(0, 2) gives 0 or 1, letting the animator pick a variant.
		m_faceAnimator.SetInteger("Randomizer", Random.Range(0, 2));
		m_faceAnimator.SetTrigger("OnFailed");
	}

	public virtual void PlayHappyAnim() {
		Debug.Log(this.GetType() + ": PlayHappyAnim");
		ResetTimers();
		m_bIsEmoting = true;
		ResetEyesToCenter();
		m_faceAnimator.SetInteger("Randomizer", Random.Range(0, 2));
		m_faceAnimator.SetTrigger("OnHappy");
	}

	public virtual void PlayCompletionAnim() {
		ResetTimers();
		m_bIsEmoting = true;
		ResetEyesToCenter();
		// Three completion variants: 0, 1 or 2.
		m_faceAnimator.SetInteger("Randomizer", Random.Range(0, 3));
		m_faceAnimator.SetTrigger("OnComplete");
	}

	public virtual void PlayIdleAnim() {
		ResetTimers();
		m_bIsEmoting = true;
		ResetEyesToCenter();
		// After the timers reset, the emote countdown is set below zero. Once OnAnimationDone ends
		// the emote, the next non-blinking Update plays the mood sound straight away.
		m_faceAnimator.SetFloat("EmoteTimer", -1f);
	}

	public virtual void PlayLookAtAnim() {
		// Only one call in three goes on (Range gives 0, 1 or 2), and half of those play the
		// surprised voice. The trigger is skipped if OnLookAt is already set.
		if(Random.Range(0, 3) < 2) return;
		ResetTimers();
		if(!m_faceAnimator.GetBool("OnLookAt")) {
			int randomizer = Random.Range(1,3);
			if(randomizer == 1) {
				MPPAudioManager.instance.PlayVoiceSFX(VoiceSFX.HumanSurprised);
			}
			m_faceAnimator.SetTrigger("OnLookAt");
		}
	}

	public virtual void PlayEyePokedAnim(bool p_isPokedEnough = false) {
		ResetTimers();
		ResetEyesToCenter();
		m_bIsEmoting = true;
		if(p_isPokedEnough) {
			m_faceAnimator.SetTrigger("OnEyePokedMad");
		}
		else {
			m_faceAnimator.SetTrigger("OnEyePoked");
		}
	}

	public virtual void OnAnimationDone() {
		Debug.Log(this.GetType() + ": OnAnimationDone");
		// Also clears m_bIsMoody so the next emote cycle can play its sound.
		m_bIsEmoting = false;
		m_bIsMoody = false;
	}
}
