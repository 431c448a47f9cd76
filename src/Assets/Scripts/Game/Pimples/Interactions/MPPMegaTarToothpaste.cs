/*
 * Runs a two-phase tar pimple. First, a fast two-finger pinch around the centre pushes the kernel
 * out. Then a one-finger downward drag pulls it, and the companion kernel component grows its
 * sprite through short, medium and long stages. Releasing a long enough pull drops the kernel and
 * adds one step to m_popProgress per stage reached. Near the end a last-pull mode takes over, and
 * its release completes the pimple. A touch on the centre that is not on a pullable kernel calls
 * Hurt, which moves the kernel partly back and can fail the pimple; m_isActive blocks input while
 * tweens run.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MPPMegaTarToothpaste : Blackhead
{
    public override void OnPimplePopSuccess()
    {
        // Clearing m_isActive makes OnTouchesBegan and OnTouchesHeld return early from now on.
        this.m_isActive = false;
        this.m_centerCollider.gameObject.SetActive(false);
        base.Complete();
    }

    public override void OnPimplePopFail()
    {
        // Only called from Hurt, which has already cleared m_isActive; the fail flow runs as a
        // GameManager coroutine on this component.
        this.m_centerCollider.gameObject.SetActive(false);
        base.StartCoroutine(GameManager.OnPimpleFail());
    }

    public override void OnPimpleDisengaged()
    {
        base.OnPimpleDisengaged();
        // The kernel collider is only needed while a finger is engaged; OnPimpleEngaged enables it
        // again.
        this.m_kernelCollider.enabled = false;
        // When m_pimplePinched is set, the pus overlay and the first pus sprite fade out over half
        // a second, and the object is destroyed once the pus root fade ends.
        if (this.m_pimplePinched)
        {
            this.m_pusRoot.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(this.DestroySelf);
            this.m_pusSprites[0].DOFade(0f, 0.5f);
        }
    }

    public override void OnPimpleEngaged()
    {
        base.OnPimpleEngaged();

        // Engaging before the kernel has been squeezed out calls
        // GameManager.OnPulledBeforeSqueezing; the kernel collider is enabled either way.
        if (!this.m_pusIsOut)
        {
            Debug.Log("Overlay!");
            GameManager.OnPulledBeforeSqueezing();
        }
            
        this.m_kernelCollider.enabled = true;
    }

    public override void Start()
    {
        this.m_camera = Camera.main;
        // The zoom target is 1.8 times the camera manager's third zoom level.
        this.m_cameraZoomSize = this.m_camera.GetComponent<MPPCameraManager>().GetZoomValueForLevel(ZoomLevel.Third) * 1.8f;
        this.m_hurtcount = 0;
        this.m_popProgress = 0;
        this.m_isActive = false;
        // Integer Random.Range excludes its upper bound, so between 9 and 13 progress steps are
        // needed to pop.
        this.m_pinchesReqToPop = Random.Range(9, 14);
        // -1 marks that no one-finger hold has recorded a start height yet.
        this.m_lastYFingerPos = -1f;
        this.m_ultKernel = this.m_kernel.GetComponent<MPPMegaTarToothpasteKernel>();
        this.m_kernelCollider = this.m_ultKernel.transform.GetComponent<Collider2D>();
        this.m_kernelCollider.enabled = false;
        // This is the kernel's local resting height; Reset and each finished pull snap back to it.
        this.m_kernelBaseYPos = this.m_ultKernel.transform.localPosition.y;
        this.m_hurtOffset = 0f;
        this.m_initialPusScale = this.m_pusRoot.transform.localScale;
        this.m_initialPusRot = this.m_pusRoot.transform.localEulerAngles.z;
        this.m_animDuration = 0.4f;
        // Halves the inherited minimum pinch speed that OnTouchesHeld checks squeezes against.
        this.m_pinchSpeed *= 0.5f;
    }

    public override void Reset()
    {
        this.m_centerCollider.gameObject.SetActive(true);
        this.m_isActive = true;
        this.m_lastPull = false;
        this.m_hurtcount = 0;
        this.m_popProgress = 0;
        this.m_hurtOffset = 0f;
        this.m_pusSprites[0].enabled = true;
        // Zero-duration tweens snap the pivot rotation and kernel height back at once.
        this.m_kernelPivotPoint.transform.DOLocalRotate(MonoSingleton<GlobalVars>.instance.VEC3_ZERO, 0f, RotateMode.Fast);
        this.m_kernel.transform.DOLocalMoveY(this.m_kernelBaseYPos, 0f, false);
        this.m_pusIsOut = false;
        this.m_kernelLengthPulled = TarLength.None;
        // Passing true also shows the fifth kernel sprite, which later resets hide.
        this.m_ultKernel.ResetFromStart(true);
    }

    /// <summary>
    /// Returns false while inactive or after starting a hurt, and true otherwise.
    /// </summary>
    public override bool OnTouchesBegan(List<TouchEvent> p_touches)
    {
        if (!this.m_isActive)
        {
            return false;
        }
        // Before any progress, centre touches are allowed so the first squeeze can start. After
        // that, a centre touch is a hurt unless it lands on the kernel while the kernel can be
        // pulled.
        if (this.m_popProgress > 0)
        {
            foreach (TouchEvent touchEvent in p_touches)
            {
                if (this.m_centerCollider.OverlapPoint(this.m_camera.ScreenToWorldPoint(touchEvent.TouchPos)))
                {
                    if (this.m_kernelCollider.OverlapPoint(this.m_camera.ScreenToWorldPoint(touchEvent.TouchPos)) && 
                        this.m_ultKernel.CanBePulled)
                    {
                        continue;
                    }
                    
                    base.StartCoroutine(this.Hurt());
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Called each frame touches are held. The first call after m_isPinching is cleared records the
    /// reference positions. Later calls drive a one-finger pull while the pus is out, or check a
    /// two-finger squeeze while it is not.
    /// </summary>
    public override void OnTouchesHeld(List<TouchEvent> p_touches)
    {
        if (!this.m_isActive)
        {
            return;
        }
        if (!this.m_isPinching)
        {
            this.m_prevTouchLocFinger1 = this.m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            this.m_timeOfFirstTouch = Time.time;
            this.m_pimplePinched = false;
            this.m_isPinching = true;
            // Two fingers store the starting separation that the pinch distance and speed checks
            // use; one finger stores the starting height that the pull distance is measured from.
            if (p_touches.Count == 2)
            {
                this.m_prevTouchLocFinger2 = this.m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);
                this.m_initialDistance = Vector2.Distance(this.m_prevTouchLocFinger1, this.m_prevTouchLocFinger2);
            } else if (p_touches.Count == 1)
            {
                this.m_initYFingerPos = this.m_prevTouchLocFinger1.y;
                this.m_lastYFingerPos = this.m_initYFingerPos;
                Debug.Log("InitYPos:" + this.m_initYFingerPos);
            }
        }
        if (!this.m_isPinching)
        {
            return;
        }
        if (p_touches.Count == 1 && this.m_pusIsOut)
        {
            // The pull needs exactly three thresholds, for the short, medium and long stages by
            // index.
            if (this.m_yPullDistances.Length != 3)
            {
                return;
            }
            // Pull input is ignored while a hurt is in progress, until Hurt finishes or the
            // hurting finger is released.
            if (this.m_wasHurtWhilePusOut)
            {
                Debug.Log("Hurt while Pus Out, return");
                return;
            }
            foreach (TouchEvent touchEvent in p_touches)
            {
                if (this.m_centerCollider.OverlapPoint(this.m_camera.ScreenToWorldPoint(touchEvent.TouchPos)))
                {
                    if (this.m_kernelCollider.OverlapPoint(this.m_camera.ScreenToWorldPoint(touchEvent.TouchPos)) && 
                        this.m_ultKernel.CanBePulled)
                    {
                        continue;
                    }
                    base.StartCoroutine(this.Hurt());
                    // The finger is remembered so that releasing it clears the hurt state instead
                    // of ending the pull.
                    this.m_hurtFingerID = touchEvent.TouchID;
                    return;
                }
            }
            if (!this.m_ultKernel.CanBePulled)
            {
                Debug.Log("Kernel can't be pulled yet");
                return;
            }
            this.m_currentTouchLocFinger1 = this.m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            float fingerY = this.m_currentTouchLocFinger1.y;
            // The finger height only ratchets downward: moving up holds the kernel at the lowest
            // point reached, so a pull cannot be undone.
            if (fingerY > this.m_lastYFingerPos)
            {
                Debug.Log("Finger not moving downwards, maintaining y position");
                fingerY = this.m_lastYFingerPos;
            }
            else
            {
                this.m_lastYFingerPos = fingerY;
            }
            // The kernel tilts toward the drag direction, measured from the first touch, and is
            // clamped to 15 degrees either side of straight down.
            Vector2 pullDirection = this.m_currentTouchLocFinger1 - this.m_prevTouchLocFinger1;
            float kernelAngle = Mathf.Clamp(Vector2.SignedAngle(MonoSingleton<GlobalVars>.instance.VEC_DOWN, pullDirection), -MPPMegaTarToothpaste.m_maxKernelAngle, MPPMegaTarToothpaste.m_maxKernelAngle);
            Vector3 kernelRotation = new Vector3(0f, 0f, kernelAngle);
            this.m_kernelPivotPoint.transform.DOLocalRotate(kernelRotation, MPPMegaTarToothpaste.m_rotWhilePull, RotateMode.Fast);
            // Example: a finger that started at y 3 and is now at y 1.5 gives a pull of 1.5. The
            // kernel's target world height is then the pullable height minus 1.5, converted to
            // this object's local space.
            float pullDistance = this.m_initYFingerPos - fingerY;
            Vector3 kernelTargetPos = new Vector3(0f, this.m_kernelPullableYPos - pullDistance, 0f);
            this.m_ultKernel.transform.DOLocalMoveY(base.transform.InverseTransformPoint(kernelTargetPos).y, 0f, false);
            // Mathf.Lerp clamps its factor, so the hole scale grows from 0.07 to 0.08325 as the
            // pull nears the long threshold and stays there beyond it; halfway gives 0.076625.
            float holeScale = Mathf.Lerp(MPPMegaTarToothpaste.m_minHoleScale, MPPMegaTarToothpaste.m_maxHoleScale, pullDistance / this.m_yPullDistances[2]);
            this.m_pusRoot.transform.DOScale(new Vector3(holeScale, holeScale, 1f), 0f);
            // In last-pull mode any pull counts as short at once, and the sound plays only once
            // per pull attempt.
            if (this.m_lastPull)
            {
                if (!this.m_lastPullSFXPlayed)
                {
                    this.m_lastPullSFXPlayed = true;
                    MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.TarOut);
                }
                if (this.m_kernelLengthPulled != TarLength.Short)
                {
                    this.m_kernelLengthPulled = TarLength.Short;
                }
            } else
            {
                // The hurt offset adds the distance already lost to a hurt, so the thresholds stay
                // measured from the squeezed position. Each branch requires the previous stage, so
                // at most one stage advances per frame: None to Short past index 0, Short to
                // Medium past 1, Medium to Long past 2.
                float totalPull = pullDistance + this.m_hurtOffset;
                if (totalPull > this.m_yPullDistances[2] && this.m_kernelLengthPulled == TarLength.Medium)
                {
                    this.m_ultKernel.SwapKernels();
                    this.m_kernelLengthPulled = TarLength.Long;
                    Debug.Log("Change sprite to long-length");
                } else if (totalPull > this.m_yPullDistances[1] && this.m_kernelLengthPulled == TarLength.Short)
                {
                    this.m_ultKernel.SwapKernels();
                    this.m_kernelLengthPulled = TarLength.Medium;
                    Debug.Log("Change sprite to medium-length");
                } else if (totalPull > this.m_yPullDistances[0] && this.m_kernelLengthPulled == TarLength.None)
                {
                    MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.TarOut);
                    this.m_kernelLengthPulled = TarLength.Short;
                    Debug.Log("Minimum pull registered, m_kernelLengthPulled");
                }
            }
        } else if (p_touches.Count == 2 && this.m_prevTouchLocFinger1 != this.m_prevTouchLocFinger2 && !this.m_pusIsOut)
        {
            // The squeeze counts as a hurt if either finger touches the centre; the fingers must
            // grip around it.
            foreach (TouchEvent touchEvent2 in p_touches)
            {
                if (this.m_centerCollider.OverlapPoint(this.m_camera.ScreenToWorldPoint(touchEvent2.TouchPos)))
                {
                    base.StartCoroutine(this.Hurt());
                    return;
                }
            }
            this.m_currentTouchLocFinger1 = this.m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            this.m_currentTouchLocFinger2 = this.m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);
            this.m_currentdistance = Vector2.Distance(this.m_currentTouchLocFinger1, this.m_currentTouchLocFinger2);
            // Checks run in order: the fingers must be within the primary collider radius of each
            // other, not separating since the first touch, centred on the pimple, pinched far
            // enough and pinched fast enough.
            if (this.m_currentdistance > this.m_primaryCollider.radius)
            {
                Debug.Log(base.GetType().Name + ": Pinch out of pimple area");
                return;
            }
            if (this.m_currentdistance > Vector2.Distance(this.m_prevTouchLocFinger1, this.m_prevTouchLocFinger2))
            {
                Debug.Log(this.m_prevTouchLocFinger1 + " " + this.m_prevTouchLocFinger2);
                Debug.Log(base.GetType().Name + ": Fingers moving away (opposite of pinch) : " + this.m_currentdistance + " : " + Vector2.Distance(this.m_prevTouchLocFinger1, this.m_prevTouchLocFinger2));
                return;
            }
            Vector2 fingersCenter = Vector2.Lerp(this.m_currentTouchLocFinger1, this.m_currentTouchLocFinger2, 0.5f);
            float originalRadius = this.m_centerCollider.radius;
            // The centre collider is enlarged only for the midpoint test and restored on both
            // paths, so later overlap checks use its real size.
            this.m_centerCollider.radius *= this.m_circleRadiusMultiplier;
            if (!this.m_centerCollider.OverlapPoint(fingersCenter))
            {
                Debug.Log(base.GetType().Name + ": Fingers center different from pimple center: " + fingersCenter);
                this.m_centerCollider.radius = originalRadius;
                return;
            }
            this.m_centerCollider.radius = originalRadius;
            float pinchDistance = Mathf.Abs(this.m_initialDistance - this.m_currentdistance);
            if (pinchDistance < this.m_pinchDistance)
            {
                Debug.Log(base.GetType().Name + ": Pinch too short: " + pinchDistance + " : " + this.m_initialDistance + " : " + this.m_currentdistance);
                return;
            }
            // Example: a pinch of 0.6 units over 0.3 seconds gives a speed of 2, which must reach
            // the halved m_pinchSpeed.
            float pinchTime = Time.time - this.m_timeOfFirstTouch;
            float pinchSpeed = pinchDistance / pinchTime;
            if (pinchSpeed < this.m_pinchSpeed)
            {
                Debug.Log(base.GetType().Name + ": Speed too slow: " + pinchSpeed);
                return;
            }
            Debug.Log("Successful squeeze");
            this.OnSuccessfulSqueeze();
        }
    }

    public override void OnTouchesReleased(List<TouchEvent> p_touches)
    {
        // Releasing the finger that caused a hurt only clears the hurt flag. Otherwise, while
        // active with the pus out, the release ends a pull: a pull that is too short returns the
        // kernel, and a long enough one drops it and awards progress.
        base.OnTouchesReleased(p_touches);
        foreach (TouchEvent touchEvent in p_touches)
        {
            if (this.m_hurtFingerID == touchEvent.TouchID)
            {
                this.m_wasHurtWhilePusOut = false;
                this.m_hurtFingerID = -1;
                return;
            }
        }
        if (!this.m_isActive)
        {
            return;
        }
        if (!this.m_pusIsOut)
        {
            return;
        }
        // Input stays off until the kernel tween or UpdateProgress turns it back on.
        this.m_isActive = false;
        Debug.LogError("Checking if pull was far enough");
        if (!this.m_lastPull)
        {
            this.m_pusRoot.transform.DOScale(new Vector3(MPPMegaTarToothpaste.m_minHoleScale, MPPMegaTarToothpaste.m_minHoleScale, 1f), this.m_animDuration);
        }
        // Hurt has already moved the kernel and turns input back on when it finishes.
        if (this.m_wasHurtWhilePusOut)
        {
            return;
        }
        if (this.m_kernelLengthPulled == TarLength.None)
        {
            Debug.Log("return kernel to pullable");
            if (this.m_lastPull)
            {
                this.m_pusRoot.transform.DOScale(new Vector3(MPPMegaTarToothpaste.m_minHoleScale, MPPMegaTarToothpaste.m_minHoleScale, 1f), this.m_animDuration).SetEase(Ease.InSine);
                this.m_lastPullSFXPlayed = false;
            }
            this.ReturnKernelToPullablePos();
            return;
        }
        // From here the pull counts, and the kernel cannot be grabbed again until the next
        // squeeze.
        this.m_ultKernel.CanBePulled = false;

        if (this.m_lastPull)
        {
            this.m_pusRoot.transform.DOScale(MPPMegaTarToothpaste.m_minHoleScale * 0.67f, this.m_animDuration).SetEase(Ease.OutQuad);
            GameManager.OnPimpleSuccessStart();
        }

        // The kernel falls to local y -6 over twice the animation time, and progress is only
        // granted once that fall ends.
        this.m_kernel.transform.DOLocalMoveY(-6f, this.m_animDuration * 2f, false).SetEase(Ease.InQuad).OnComplete(delegate
        {
            this.m_largeSpriteMask.gameObject.SetActive(false);
            if (this.m_lastPull)
            {
                this.UpdateProgress();
                return;
            }
            // One progress step is given per length stage reached, using the TarLength value as
            // the count. Reaching m_pinchesReqToPop - 2 switches to last-pull mode and stops: with
            // 12 required, progress 10 triggers it, UpdateProgress raises it to 11, and the final
            // release makes 12.
            for (int i = 0; i < (int)this.m_kernelLengthPulled; i++)
            {
                if (this.m_popProgress == this.m_pinchesReqToPop - 2)
                {
                    this.m_lastPull = true;
                    this.m_pusIsOut = false;
                    this.m_ultKernel.ResetFromStart(false);
                    this.m_kernelLengthPulled = TarLength.None;
                    this.m_kernelPivotPoint.transform.DOLocalRotate(MonoSingleton<GlobalVars>.instance.VEC3_ZERO, 0f, RotateMode.Fast);
                    this.m_kernel.transform.DOLocalMoveY(this.m_kernelBaseYPos, 0f, false).OnComplete(delegate
                    {
                        this.m_pusSprites[0].enabled = false;
                    });
                    this.m_playGoodSFX = true;
                    this.UpdateProgress();
                    return;
                }
                Debug.LogError("Increase progress");
                // The good sound is flagged only on the final step, so a multi-stage pull plays it
                // once.
                if (i == (int)this.m_kernelLengthPulled - 1)
                {
                    this.m_playGoodSFX = true;
                }
                this.UpdateProgress();
            }
            // Puts the kernel back in its squeezed-in state, so a new two-finger squeeze is
            // needed.
            this.m_pusIsOut = false;
            this.m_ultKernel.ResetFromStart(false);
            this.m_kernelLengthPulled = TarLength.None;
            this.m_kernelPivotPoint.transform.DOLocalRotate(MonoSingleton<GlobalVars>.instance.VEC3_ZERO, 0f, RotateMode.Fast);
            this.m_kernel.transform.DOLocalMoveY(this.m_kernelBaseYPos, 0f, false);
        });
    }

    /// <summary>
    /// Each call adds one step and turns input back on. With 12 required, RoundToInt(3.96) = 4 and
    /// RoundToInt(8.04) = 8, so GameManager.OnPulledBeforeSqueezing runs at progress 4 and 8, and
    /// success comes at 12.
    /// </summary>
    public override void UpdateProgress()
    {
        if (this.m_playGoodSFX)
        {
            this.m_playGoodSFX = false;
            this.PlayGoodSFX();
        }
        this.m_popProgress++;
        this.m_isActive = true;
        Debug.LogError(base.GetType().Name + ": progress is " + this.m_popProgress + "/" + this.m_pinchesReqToPop);
        if (this.m_popProgress == this.m_pinchesReqToPop)
        {
            this.OnPimplePopSuccess();
            return;
        }
        if (this.m_popProgress == Mathf.RoundToInt(this.m_pinchesReqToPop * 0.33f) || this.m_popProgress == Mathf.RoundToInt(this.m_pinchesReqToPop * 0.67f))
        {
            GameManager.OnPulledBeforeSqueezing();
        }
    }

    /// <summary>
    /// Pops the kernel up to local y 0.9 with a shake and keeps input off until that tween ends.
    /// The kernel then becomes pullable, and its world height becomes both the squeezed reference
    /// and the pullable start.
    /// </summary>
    public override void OnSuccessfulSqueeze()
    {
        Debug.LogWarning(base.GetType().Name + ": Success! Now the pus is out.");
        MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.TarIntro);
        this.m_largeSpriteMask.gameObject.SetActive(true);
        this.m_isActive = false;
        this.m_hurtOffset = 0f;
        // The hairy end appears only on squeezes after the first progress step.
        if (this.m_popProgress != 0)
        {
            this.m_ultKernel.FadeInHairyEnd();
        }
        this.m_ultKernel.transform.DOLocalRotate(MonoSingleton<GlobalVars>.instance.VEC_ZERO, 0f, RotateMode.Fast);
        this.m_ultKernel.transform.DOShakeRotation(this.m_animDuration, this.m_shakeStrength, 1, 90f, true);
        this.m_ultKernel.transform.DOLocalMoveY(0.9f, this.m_animDuration, false).OnComplete(delegate
        {
            this.m_ultKernel.CanBePulled = true;
            this.m_squeezedKernelYPos = this.m_ultKernel.transform.position.y;
            this.m_kernelPullableYPos = this.m_squeezedKernelYPos;
            this.m_pusIsOut = true;
            this.m_kernelCollider.enabled = true;
            this.m_isActive = true;
        });
    }

    /// <summary>
    /// Clearing m_isPinching makes the next held touch re-record its start positions. Each call
    /// counts a hurt: reaching m_maxHurtCount starts the hurt and fail flows, and otherwise input
    /// returns once GameManager.OnHurt completes.
    /// </summary>
    public override IEnumerator Hurt()
    {
        this.m_isPinching = false;
        this.m_isActive = false;
        if (this.m_pusIsOut)
        {
            this.m_wasHurtWhilePusOut = true;
            // A hurt during a pull moves the kernel halfway back toward its pullable start.
            this.ReturnKernelToHalfPullablePos();
            if (this.m_lastPull)
            {
                this.m_lastPullSFXPlayed = false;
            }
        }
        this.m_pusRoot.transform.DOScale(new Vector3(MPPMegaTarToothpaste.m_minHoleScale, MPPMegaTarToothpaste.m_minHoleScale, 1f), this.m_animDuration).SetEase(Ease.InSine);
        if (++this.m_hurtcount >= this.m_maxHurtCount)
        {
            base.StartCoroutine(GameManager.OnHurt());
            this.OnPimplePopFail();
            yield return null;
            this.m_wasHurtWhilePusOut = false;
        } else
        {
            yield return GameManager.OnHurt();
            this.m_isActive = true;
            this.m_wasHurtWhilePusOut = false;
        }
    }

    /// <summary>
    /// Tweens the kernel back to the stored pullable world height, then turns input back on.
    /// </summary>
    protected void ReturnKernelToPullablePos()
    {
        Vector3 vec = new Vector3(0f, this.m_kernelPullableYPos, 0f);
        this.m_ultKernel.transform.DOLocalMoveY(base.transform.InverseTransformPoint(vec).y, this.m_animDuration, false).SetEase(Ease.OutSine).OnComplete(delegate
        {
            this.m_isActive = true;
        });
    }

    protected void ReturnKernelToHalfPullablePos()
    {
        // Example: with the pullable height at 2.0 and the kernel now at 1.0, the new pullable
        // height is 1.5. With a squeezed height of 2.0, the hurt offset becomes 0.5, which keeps
        // the stage thresholds continuous.
        this.m_kernelPullableYPos = (this.m_kernelPullableYPos + this.m_ultKernel.transform.position.y) * 0.5f;
        Vector3 vec = new Vector3(0f, this.m_kernelPullableYPos, 0f);
        this.m_ultKernel.transform.DOLocalMoveY(base.transform.InverseTransformPoint(vec).y, this.m_animDuration, false).SetEase(Ease.OutSine).OnComplete(delegate
        {
            this.m_isActive = true;
            this.m_hurtOffset = this.m_squeezedKernelYPos - this.m_ultKernel.transform.position.y;
        });
    }

    public override void RotateAtRandomValue()
    {
    }

    [SerializeField]
    protected SpriteMask m_largeSpriteMask;

    [SerializeField]
    protected GameObject m_kernelPivotPoint;

    protected MPPMegaTarToothpasteKernel m_ultKernel;

    protected Collider2D m_kernelCollider;

    protected Vector3 m_shakeStrength = new Vector3(0f, 0f, 4f);

    protected TouchEvent m_fingerTouchingPus;

    /// <summary>
    /// True from the end of a squeeze until the pull is released or last-pull mode starts; it
    /// selects pull handling over squeeze handling.
    /// </summary>
    protected bool m_pusIsOut;

    /// <summary>
    /// Set when progress reaches two short of the required count; the next squeeze and pull
    /// complete the pimple.
    /// </summary>
    protected bool m_lastPull;

    protected bool m_lastPullSFXPlayed;

    protected bool m_playGoodSFX;

    protected bool m_wasHurtWhilePusOut;

    protected float m_initYFingerPos;

    /// <summary>
    /// The lowest finger height reached in the current pull.
    /// </summary>
    protected float m_lastYFingerPos;

    protected float m_kernelBaseYPos;

    /// <summary>
    /// The world height pulls start from; hurts lower it.
    /// </summary>
    protected float m_kernelPullableYPos;

    /// <summary>
    /// The world distance the kernel already sits below its squeezed height after a hurt; it is
    /// added to the pull distance.
    /// </summary>
    protected float m_hurtOffset;

    protected float m_squeezedKernelYPos;

    /// <summary>
    /// -1 means no hurting finger is tracked.
    /// </summary>
    protected int m_hurtFingerID = -1;

    protected TarLength m_kernelLengthPulled;

    /// <summary>
    /// Three world-space pull distances for the short, medium and long stages; index 2 also sets
    /// the full hole scale.
    /// </summary>
    [SerializeField]
    protected float[] m_yPullDistances;

    protected static float m_openDistance = 0.2f;

    protected static float m_minHoleScale = 0.07f;

    protected static float m_maxHoleScale = 0.08325f;

    protected static float m_maxKernelAngle = 15f;

    protected static float m_rotWhilePull = 0.05f;
}
