using UnityEngine;

public class EyeSideView : Eye {

	protected override void SetValues () {
		FORWARD = transform.TransformDirection(new Vector3(-1, 0, 1).normalized);  // normalized by default
		ANGLE_LIMIT_ADDED = 0;
		m_origin = transform.position - FORWARD * 1.5f; // raise the origin point by the forward normal
	}

	public override void SetFollowTo(Vector3 p_target, bool p_bInstant){
		// Moving the target onto the eye's own z keeps tracking in the side plane, and no offset
		// is applied.
		p_target.z = transform.position.z;
		SetFollowTo(p_target, 0, p_bInstant);
	}
}
