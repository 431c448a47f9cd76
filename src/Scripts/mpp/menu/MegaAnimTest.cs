/*
 * Plays an intro animation on two image groups from Awake. Each "mega" image fades in while it
 * unrotates and springs to scale 0.55, each 0.35 s after the one before. After its intro, each
 * mega image loops a shake, a small tilt and a scale breathing forever. Title images fade,
 * unrotate and grow in from 1 s on, and element 2 gets its own fade.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MegaAnimTest : MonoBehaviour {

    [SerializeField]
    Image[] m_imagesMega;
    [SerializeField]
    Image[] m_imagesTitle;

	void Awake () {
        for (int i = 0; i < m_imagesMega.Length; i++) {

            Transform t = m_imagesMega[i].transform;

            // i / 2 is integer division, so images 0 and 1 tilt one way and all later ones the
            // other way.
            int dirMult = (i / 2 == 0) ? 1 : -1;

            m_imagesMega[i].color = new Color(1, 1, 1, 0);
            t.Rotate(Vector3.forward, 20 * dirMult);
            // Starting scale is 0.5 * 0.7 = 0.35.
            t.localScale = Vector3.one * 0.5f * 0.7f;

            Sequence seq = DOTween.Sequence();
            seq.Join(m_imagesMega[i].DOFade(1f, 0.5f).SetEase(Ease.InSine));
            seq.Join(t.DORotate(Vector3.zero, 1.5f, RotateMode.Fast).SetEase(Ease.OutBack));
            seq.Join(t.DOScale(0.55f, 0.825f).SetEase(Ease.OutElastic));
            // The stagger is prepended before Duration is read, so each idle loop starts only
            // after that image's intro. Image 2 waits 0.7 s plus the 1.5 s rotation, 2.2 s in all.
            seq.PrependInterval(i * 0.35f);
            seq.Play();

            float delay = seq.Duration();

            t.DOShakePosition(10f, 3f, 1, 90, false, false).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(delay);
            t.DORotate(Vector3.forward * 3f * dirMult, 2f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(delay);
            t.DOScale(0.525f, 2f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(delay);
        }

        // Covers every element but the last, staggered 0.35 s apart starting at 1 s.
        for (int i = 0; i < m_imagesTitle.Length-1; i++) {
            float delay = 1f + i * 0.35f;

            m_imagesTitle[i].color = new Color(1, 1, 1, 0);
            m_imagesTitle[i].transform.Rotate(Vector3.forward * -3, Space.Self);
            m_imagesTitle[i].transform.localScale = Vector3.one * 0.5f;

            m_imagesTitle[i].DOFade(1.0f, 1f).SetEase(Ease.OutSine).SetDelay(delay);
            m_imagesTitle[i].transform.DORotate(Vector3.zero, 3.5f, RotateMode.Fast).SetEase(Ease.OutElastic).SetDelay(delay);
            m_imagesTitle[i].transform.DOScale(1f, 1f).SetEase(Ease.OutBack).SetDelay(delay);
        }

        // Element 2 is made transparent again and fades in from 1.7 s over 1.5 s.
        m_imagesTitle[2].color = new Color(1, 1, 1, 0);
        m_imagesTitle[2].DOFade(1.0f, 1.5f).SetEase(Ease.OutSine).SetDelay(1.7f);
    }
}
