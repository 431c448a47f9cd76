using UnityEngine;

public class EyeFrontView : Eye {

	[SerializeField]
	private float DIST_MAX = 10f;
	[SerializeField]
	private float OFFSET_EYE = 1.25f;

	//Rate the distance effect on target for offset
	//so the eyes could lock on the camera
	public override void SetFollowTo(Vector3 p_target, bool p_bInstant){
		//get the distance between the eye and the target
		float _distance = Vector3.Distance(transform.position, p_target);

		// The offset grows with distance up to DIST_MAX, then stays at OFFSET_EYE, and its sign
		// flips for the front-right eye. For example, a distance of 5 gives 0.5 * 1.25 = 0.625.
		float _distOffset =  Mathf.Clamp01(_distance / DIST_MAX) * (m_bIsFrontRight ? -1 : 1) * OFFSET_EYE;

		SetFollowTo(p_target, _distOffset, p_bInstant);
	}
}
