/*
 * Runs a large blackhead that pops after a random number of squeezes; each squeeze fades the
 * swelling, swaps in a larger pus sprite and shakes it. Start records the pus transform that Reset
 * restores and picks the required count. The first tap on the centre starts progress, later taps
 * call Hurt, and OnSuccessfulSqueeze drives IncreasePopProgress until the count is reached. The
 * last step reveals the kernel, and OnPimplePopSuccess unmasks the current pus sprite and enables
 * its collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Debug = UnityEngine.Debug;

public class MegaIceberg : Blackhead
{
    /// <summary>
    /// This object's renderer, faded as popping progresses and restored to opaque on Reset.
    /// </summary>
    protected SpriteRenderer m_swellingSprite;

    public override void Reset()
    {
        m_pusRoot.transform.localScale = m_initialPusScale;
        m_pusRoot.transform.position = m_initialPusPos;
        m_pusRoot.transform.localEulerAngles = Vector3.zero;

        m_hurtcount = 0;
        m_popProgress = 0;

        // Rebuilds the pus visuals for progress 0 before the first sprite is re-fetched.
        EnablePusForLevel(m_popProgress);

        m_pus = m_pusSprites[m_popProgress].GetComponent<SpriteRenderer>();
        m_pus.color = Vector4.one;
        
        // The swelling fades back to opaque over half the normal animation time.
        m_swellingSprite.DOFade(1, m_animDuration / 2);

        m_centerCollider.gameObject.SetActive(true);
        m_isActive = true;
    }

    /// <summary>
    /// Disables the centre collider so taps stop registering, starts GameManager's failure
    /// coroutine and shakes the pus.
    /// </summary>
    public override void OnPimplePopFail()
    {
        m_centerCollider.gameObject.SetActive(false);
        
        StartCoroutine(GameManager.OnPimpleFail());

        // Shake the pus
        m_pusRoot.transform.DOShakePosition(0.5f, 1.0f, 10, 90);
    }

    /// <summary>
    /// Tilts by up to 30 degrees either way and, on a coin flip from Random.Range(0, 2), adds
    /// another 180; the result is added to the current rotation rather than replacing it.
    /// </summary>
    public override void RotateAtRandomValue()
    {
        float angleToRotate = Random.Range(-30.0f, 30.0f);

        if (Random.Range(0, 2) > 0)
            angleToRotate += 180;

        Vector3 newAngle = this.transform.rotation.eulerAngles;
        newAngle.z += angleToRotate;
        this.transform.eulerAngles = newAngle;
    }

    public override void Start()
    {
        m_hurtcount = 0;
        m_popProgress = 0;
        m_isActive = false;

        m_swellingSprite = GetComponent<SpriteRenderer>();
        m_swellingSprite.color = Vector4.one;

        EnablePusForLevel(m_popProgress);

        m_pus = m_pusSprites[0].GetComponent<SpriteRenderer>();
        
        m_initialPusScale = m_pusRoot.transform.localScale;
        m_initialPusPos = m_pusRoot.transform.position;
        m_initialPusRot = m_pusRoot.transform.localEulerAngles.z;

        m_pusScaleAddedPerIncrement = 0.05f;

        // Random.Range(6, 9) over ints gives 6 to 8 squeezes.
        m_pinchesReqToPop = Random.Range(6, 9);

        m_camera = Camera.main;
        m_cameraZoomSize = m_camera.GetComponent<MPPCameraManager>().GetZoomValueForLevel(ZoomLevel.Third) * 1.8f;
        
        // The iceberg appears by scaling from near zero up to its authored scale over half a
        // second.
        Vector3 local = transform.localScale;
        transform.localScale = Vector3.one * Mathf.Epsilon;
        transform.DOScale(local, 0.5f);

        m_kernel.gameObject.SetActive(false);
    }

    public override bool OnTouchesBegan(List<TouchEvent> p_touches)
    {
        // Only activate the pimple if is the Megaberg is active
        if (m_isActive)
        {
            // The first tap on the centre starts popping, with input switched off before the first
            // progress step runs.
            if (m_popProgress == 0)
            {
                foreach (var touchIndex in p_touches)
                {
                    Vector2 touch = m_camera.ScreenToWorldPoint(touchIndex.TouchPos);

                    // Has this tap happened on pimple area
                    if (m_centerCollider.OverlapPoint(touch))
                    {
                        m_isActive = false;
                        StartCoroutine(IncreasePopProgress());
                        return false;
                    }
                }
            }
            else if (m_popProgress >= 1)
            {
                foreach (var touchIndex in p_touches)
                {
                    Vector2 touch = m_camera.ScreenToWorldPoint(touchIndex.TouchPos);
                    
                    // Has this tap happened on pimple area
                    if (m_centerCollider.OverlapPoint(touch))
                    {
                        StartCoroutine(Hurt());
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public override void OnSuccessfulSqueeze()
    {
        if (m_popProgress < m_pinchesReqToPop)
        {
            Debug.LogWarning(GetType().Name + ": Success! Squeeze some more");

            m_isPinching = false;
            m_isActive = false;

            StartCoroutine(IncreasePopProgress());
        }
        else
        {
            Debug.LogWarning(GetType().Name + ": Complete!");
        }
    }

    /// <summary>
    /// Performs one squeeze step. Swelling alpha is 1 minus the next progress over the required
    /// count: with 6 required and progress 2, it fades to 0.5. Intermediate steps pick pus sprite
    /// min(progress + 1, length - 2), keeping the last sprite for the final step. The final step
    /// scales twice as much per step, replaces the pus with the kernel at the same scale, shakes
    /// the kernel and waits half a second.
    /// </summary>
    public override IEnumerator IncreasePopProgress()
    {
        m_swellingSprite.DOFade(1.0f - (m_popProgress + 1) / (float)m_pinchesReqToPop, m_animDuration);
        m_pusRoot.transform.DOBlendableLocalRotateBy(new Vector3(0,0,Random.Range(-20,20)), m_animDuration, RotateMode.Fast );
        m_pusRoot.transform.DOShakeRotation(m_animDuration, Vector3.forward * 40.0f, 10);

        m_pus.gameObject.SetActive(false);
        
        if (m_popProgress + 1 < m_pinchesReqToPop)
        {
            m_pus = m_pusSprites[Mathf.Min(m_popProgress + 1, m_pusSprites.Length - 2)];
            m_pus.gameObject.SetActive(true);
            m_pus.color = Vector4.one;
            MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.IcebergMid);
            yield return m_pus.transform.DOScale(m_pusScaleBase + m_pusScaleAddedPerIncrement * m_popProgress, m_animDuration).WaitForCompletion();
        }
        else
        {
            m_pus = m_pusSprites[m_pusSprites.Length - 1];
            m_pus.gameObject.SetActive(true);
            m_pus.color = Vector4.one;
            MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.IcebergOut);
            
            GameManager.OnPimpleSuccessStart();
            
            yield return m_pus.transform.DOScale(m_pusScaleBase + m_pusScaleAddedPerIncrement * 2 * m_popProgress, m_animDuration).WaitForCompletion();

            m_pus.gameObject.SetActive(false);
            m_kernel.transform.localScale = m_pus.transform.localScale;
            m_kernel.gameObject.SetActive(true);
            yield return m_kernel.transform.DOShakeScale(m_animDuration * 0.66f, 0.25f, 5, 90,true).SetEase(Ease.OutSine).WaitForCompletion();

            // Delay before showing the next screen
            yield return new WaitForSeconds(0.5f);
        }

        // Runs after either branch has finished its animation.
        UpdateProgress();
    }

    public override void OnPimplePopSuccess()
    {
        base.OnPimplePopSuccess();

        m_pus.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
        m_pus.GetComponent<Collider2D>().enabled = true;
    }

    public override Vector3 GetSqueezablePoint()
    {
        // Once progress equals the required count, the kernel is the point to squeeze, or zero if
        // it is gone.
        if (m_popProgress == m_pinchesReqToPop)
        {
            if (m_kernel != null)
            {
                return Camera.main.WorldToScreenPoint(m_kernel.transform.position);
            }

            return Vector3.zero;
        }
        else
        {
            return base.GetSqueezablePoint();
        }
    }

    public void Update()
    {
    }
}
