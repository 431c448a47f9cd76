using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the iris toward the target within a cone: limit = 14 + 11 * (1 - |dot|). A target straight
/// left or right gets 25 degrees; a target straight up or down gets 14.
/// </summary>
public class Eye : MonoBehaviour {

	//The offset of where the direction should go, from center normal
	protected Vector3 FORWARD;
	protected Vector3 RIGHT;
	//the angle limit for the eye to look ahead
	protected float ANGLE_LIMIT_INITIAL = 14;
	protected float ANGLE_LIMIT_ADDED = 11;

	private float EYEBALL_RADIUS = 3.2f; //this is offset from eye transform to actual eye's position from unit

	[SerializeField]
	private Transform m_tIris;
	[SerializeField]
	protected bool m_bIsFrontRight;
	[SerializeField]
	private AnimationCurve m_animationCurve;

	protected Vector3 m_origin = Vector3.zero;
	private Vector3 m_targetPrevious = Vector3.zero;
	private Vector3 m_targetCurrent = Vector3.zero;


	// Use this for initialization
	protected virtual void SetValues () {
		FORWARD = transform.TransformDirection(Vector3.back); // normalized by default
		m_origin = transform.position - FORWARD; // raise the origin point by the forward normal
	}

	private void Awake () {
		// SetValues must run first, since RIGHT and both targets read FORWARD.
		SetValues();//base variables for this class
		RIGHT = Quaternion.Euler (0, 90, 0) * FORWARD;//make it 90 degrees clockwise

		m_targetCurrent = transform.position + FORWARD;
		m_targetPrevious = m_targetCurrent;

		// Stops any running lerp and holds the target at position + FORWARD.
		DisableFollow (true);
	}

	// Update is called once per frame
	void Update () {
		//direction from eye's perspective
		Vector3 _targetDir = (m_targetCurrent - m_origin);
		_targetDir.Normalize ();

		//get normal of target & eyes forward
		Vector3 _cross = Vector3.Cross (FORWARD, _targetDir);
		// A target exactly along FORWARD gives a zero cross. The angle is then 0, so no clamp uses
		// it.
		_cross.Normalize ();

		//check if target is on the left or right of the forward position
		//and how close the target is from the left or right axis
		float _dotVal = GetDot (_cross);

		//revert the closer angle is to the direct forward axis (horizontal axis)
		_dotVal = 1 - Mathf.Abs (_dotVal); 

		//set limited view
		float _angleLimit = ANGLE_LIMIT_INITIAL + ANGLE_LIMIT_ADDED * _dotVal;
		float _angle = Vector3.Angle (FORWARD, _targetDir);

		//return limited LookAt
		if (_angle > _angleLimit) {
			// Rotating FORWARD about the cross keeps the clamped direction in the plane toward the
			// target.
			_targetDir = Quaternion.AngleAxis (_angleLimit, _cross) * FORWARD;
		}

		//this was for debugging (These lines works only in editor)
		Debug.DrawLine (m_origin, m_targetCurrent, Color.cyan);
		Debug.DrawRay (m_origin, _targetDir, Color.red);
		Debug.DrawRay (m_origin, FORWARD, Color.white);

		//set the actual eyeball rotation and its position from unit
		m_tIris.SetPositionAndRotation(m_origin + (_targetDir * EYEBALL_RADIUS), Quaternion.LookRotation(_targetDir));
	}

	//Update the following object
	protected void SetFollowTo(Vector3 p_target, float p_offset, bool p_bInstant) {
		// Taken before the lerp stops, so a new move starts from wherever the last one had
		// reached.
		m_targetPrevious = m_targetCurrent;

		StopAllCoroutines ();
		// The offset is along world x only.
		Vector3 _offsetTarget = p_target + (Vector3.right * p_offset);

		if (p_bInstant) {
			m_targetCurrent = _offsetTarget; 
		} else {
			StartCoroutine (LerpPos (m_targetPrevious, _offsetTarget, 0.15f));
		}
	}
	public virtual void SetFollowTo(Vector3 p_target, bool p_bInstant) {
		SetFollowTo (p_target, 0, p_bInstant);
	}
	public virtual void ResetToCenter() {
		SetFollowTo (transform.position, true);
	}

	//Check which plane the target is facing the eyes
	//Assume Vector3.back as center target
	public virtual float GetDot(Vector3 p_cross) {
		return Vector3.Dot(p_cross, RIGHT);
	}

	public void DisableFollow(bool p_bInstant) {
		// As in SetFollowTo, the mid-lerp point becomes the new start.
		m_targetPrevious = m_targetCurrent;

		StopAllCoroutines ();

		if (p_bInstant) {
			m_targetCurrent = transform.position + FORWARD;
		} else {
			StartCoroutine (LerpPos (m_targetPrevious, transform.position + FORWARD, 0.15f));
		}
	}

	//Gradually move the target toward the intended end position
	private IEnumerator LerpPos(Vector3 p_start, Vector3 p_end, float p_duration) {
		float _time = 0;
		// Time is added before the clamp, so the last pass always evaluates the curve at 1.
		while (_time <= p_duration) {
			_time += Time.deltaTime;

			float _per = Mathf.Clamp01 (_time / p_duration);
			m_targetCurrent = Vector3.Lerp (p_start, p_end, m_animationCurve.Evaluate (_per));
			yield return null;
		}
	}
}
