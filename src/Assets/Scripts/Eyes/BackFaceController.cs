/*
 * Replaces the FaceController hooks listed here with empty bodies, so this head ignores timers,
 * eye tracking, cursor following and every animation call made on it.
 */
using DG.Tweening;
using UnityEngine;

public class BackFaceController : FaceController 
{
    /// <summary>
    /// Empty and without a base call, so no base Awake setup runs for this head.
    /// </summary>
    protected override void Awake() { }

    protected override void ResetTimers() { }
    public override void Update() { }

    protected override void ResetEyesToCenter() { }

    public override void BeginRandomLook() { }

    public override void StopTracking() { }

    public override void EnableTracking() { }

    public override void DisableEyes() { }

    public override void FollowCursor() { }

    public override void PlayFailAnim() { }

    public override void PlayHappyAnim() { }

    public override void PlayCompletionAnim() { }

    public override void PlayIdleAnim() { }

    public override void PlayLookAtAnim() { }

    public override void PlayEyePokedAnim(bool p_isPokedEnough = false) { }

    public override void OnAnimationDone() { }
}
