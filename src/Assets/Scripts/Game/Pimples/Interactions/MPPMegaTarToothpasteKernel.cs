/*
 * Holds the kernel's sprite stages. Start gathers the child renderers: indices 0 to 2 are growing
 * lengths, 3 is a hairy end, and 4 is shown only by a reset with p_fromStart. SwapKernels fades in
 * the next length, and ResetFromStart returns to the shortest.
 */
using DG.Tweening;
using UnityEngine;

public class MPPMegaTarToothpasteKernel : MonoBehaviour
{
    public bool CanBePulled
    {
        get => this.m_canBePulled;
        set
        {
            this.m_canBePulled = value;
        }
    }

    private void Start()
    {
        // Overwrites the serialized array with child renderers in hierarchy order; at least five
        // are needed.
        this.m_kernels = base.transform.GetComponentsInChildren<SpriteRenderer>();
        this.ResetFromStart(true);
    }

    public void SwapKernels()
    {
        // Caps at index 2, and earlier stages stay visible. The local copy keeps the OnStart
        // callback on this stage.
        if (this.m_kernelIndex >= 2)
        {
            return;
        }
        this.m_kernelIndex++;
        int kernelIndex = this.m_kernelIndex;
        this.m_kernels[kernelIndex].DOFade(1f, this.m_fadeTime).OnStart(delegate
        {
            this.m_kernels[kernelIndex].gameObject.SetActive(true);
        });
    }

    public void FadeInHairyEnd()
    {
        this.m_kernels[3].DOFade(1f, this.m_fadeTime);
        this.m_kernels[3].gameObject.SetActive(true);
    }

    public void FadeOutHairyEnd()
    {
        this.m_kernels[3].DOFade(0f, 0f);
        this.m_kernels[3].gameObject.SetActive(false);
    }

    public void ResetFromStart(bool p_fromStart = false)
    {
        this.m_kernelIndex = 0;
        // Index 0 is shown and every other stage is hidden instantly.
        this.m_kernels[this.m_kernelIndex].gameObject.SetActive(true);
        this.m_kernels[this.m_kernelIndex].DOFade(1f, 0f);
        this.m_kernels[1].DOFade(0f, 0f);
        this.m_kernels[1].gameObject.SetActive(false);
        this.m_kernels[2].DOFade(0f, 0f);
        this.m_kernels[2].gameObject.SetActive(false);
        this.FadeOutHairyEnd();
        if (p_fromStart)
        {
            this.m_kernels[4].DOFade(1f, 0f);
            this.m_kernels[4].gameObject.SetActive(true);
            return;
        }
        this.m_kernels[4].DOFade(0f, 0f);
        this.m_kernels[4].gameObject.SetActive(false);
    }

    [SerializeField]
    protected SpriteRenderer[] m_kernels;

    protected bool m_canBePulled;

    protected int m_kernelIndex;

    protected float m_fadeTime = 0.25f;
}
