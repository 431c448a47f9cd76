/*
 * Variant face that keeps only blinking and click-driven eye following. It ignores m_bCanEmote,
 * has no mood emotes or look-at animation, and its triggers set no Randomizer. Emotes still freeze
 * the blink countdown until OnAnimationDone.
 */
using UnityEngine;

public class SideFaceController : FaceController {
	/// <summary>
	/// EmoteTimer is left untouched, since this face never reads it.
	/// </summary>
	protected override void ResetTimers() {
		m_faceAnimator.SetFloat("WillBlink", Random.Range(m_minTimeBetweenBlink, m_maxTimeBetweenBlink));
	}

	public override void Update() {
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

		if(m_bIsEmoting)
			return;

		float fWillBlinkVal = m_faceAnimator.GetFloat("WillBlink") - Time.deltaTime;

		// The countdown runs one second past zero before a new delay is drawn.
		if(fWillBlinkVal < -1f) {
			m_faceAnimator.SetFloat("WillBlink", Random.Range(m_minTimeBetweenBlink, m_maxTimeBetweenBlink));
		}
		else {
			m_faceAnimator.SetFloat("WillBlink", fWillBlinkVal);
		}
	}

	public override void PlayLookAtAnim () {
		
	}

	public override void PlayFailAnim() {
		Debug.Log(this.GetType() + ": PlaySideFailAnim");
		ResetTimers();
		ResetEyesToCenter();
		m_bIsEmoting = true;
		m_faceAnimator.SetTrigger("OnFailed");
	}

	public override void PlayHappyAnim() {
		Debug.Log(this.GetType() + ": PlaySideHappyAnim");
		ResetTimers();
		ResetEyesToCenter();
		m_bIsEmoting = true;
		m_faceAnimator.SetTrigger("OnHappy");
	}

	public override void PlayCompletionAnim() {
		Debug.Log(this.GetType() + ": PlaySideCompletionAnim");
		ResetTimers();
		ResetEyesToCenter();
		m_bIsEmoting = true;
		m_faceAnimator.SetTrigger("OnComplete");
	}

	/// <summary>
	/// Only logs; it neither sets m_bIsEmoting nor touches the timers, so blinking continues.
	/// </summary>
	public override void PlayIdleAnim() {
		Debug.Log(this.GetType() + ": PlaySideIdleAnim");
	}

	public override void OnAnimationDone() {
		Debug.Log(this.GetType() + ": OnSideAnimationDone");
		m_bIsEmoting = false;
		m_bIsMoody = false;
	}
}
