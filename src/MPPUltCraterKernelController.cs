/*
 * Sequences the crater's kernels so that only one is focused and workable at a time. Init gathers
 * the kernels from the children, usually shuffles them, disables their colliders and focuses the
 * first. SqueezeOutKernel pushes the focused kernel out so it can be pulled, GetPullResult passes
 * valid drags on to it, and UpdateKernelProgress moves the focus to the next kernel.
 */
using UnityEngine;
using DG.Tweening;

public class MPPUltCraterKernelController : MonoBehaviour
{
    [SerializeField]
    protected MPPUltCraterKernel[] m_kernels;

    [SerializeField]
    protected MPPUltCraterKernel m_focusedKernel;

    /// <summary>
    /// Local-y distance SqueezeOutKernel pushes each kernel out by.
    /// </summary>
    protected static float m_squeezeMovement = 17.5f;

    protected int m_startingKernelIndex;
    protected int m_currentKernelIndex;

    public void Reset()
    {
        // Resets each kernel's flags and position but leaves the current index and focus
        // unchanged.
        for (int i = 0; i < m_kernels.Length; i++)
        {
            m_kernels[i].ResetKernel();
        }
    }

    public void Init()
    {
        m_kernels = GetComponentsInChildren<MPPUltCraterKernel>();

        // Float Random.Range returns a value from 0 to 1, so the order is shuffled in roughly two
        // runs out of three.
        if (m_kernels.Length > 0 && Random.Range(0f, 1f) > 0.33f)
            ShuffleKernels();

        // Colliders stay off until focusing turns the current kernel's collider on after its fade.
        DisableKernelColliders();

        m_startingKernelIndex = 0;
        m_currentKernelIndex = m_startingKernelIndex;

        RefocusKernels();
    }

    // Oh boy it's the Fisher-Yates shuffle
    private void ShuffleKernels()
    {
        // Each step swaps position i with a random j from 0 to i, and integer Random.Range
        // excludes its maximum, hence i + 1. With three kernels, i = 2 picks j from 0 to 2, then i
        // = 1 picks from 0 to 1.
        int n = m_kernels.Length - 1;
        for (int i = n; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);

            MPPUltCraterKernel temp = m_kernels[j];
            m_kernels[j] = m_kernels[i];
            m_kernels[i] = temp;
        }
    }

    public void UpdateKernelProgress()
    {
        // At the last kernel the index stays where it is and the focus is not redone.
        if (m_currentKernelIndex < m_kernels.Length - 1)
        {
            m_currentKernelIndex++;
            RefocusKernels();
        }
    }

    protected void RefocusKernels()
    {
        // Indexes the array directly, so at least one kernel is required.
        m_focusedKernel = m_kernels[m_currentKernelIndex];
        m_focusedKernel.FocusKernel();

        bool shouldFade;

        for (int i = 0; i < m_kernels.Length; i++)
        {
            if (i != m_currentKernelIndex)
            {
                shouldFade = false;
                // Kernels already pulled fully keep their look, while the rest dim and lose their
                // collider.
                if (!m_kernels[i].HasMovedFully)
                    shouldFade = true;

                m_kernels[i].UnfocusKernel(shouldFade);
            }
        }
    }

    protected int GetIndexOfKernelTouched(Vector2 p_touchPosition)
    {
        for (int i = 0; i < m_kernels.Length; i++)
        {
            if (m_kernels[i].OverlapPoint(p_touchPosition))
            {
                // A match on an inactive kernel ends the search with -1 instead of checking later
                // kernels.
                if (m_kernels[i].gameObject.activeSelf == false)
                    return -1;

                return i;
            }
        }
        return -1;
    }

    public KernelPullResult GetPullResult(Vector2 p_lastPullPos, Vector2 p_currentPullPos)
    {
        // The kernel is found from the previous pull position, so the drag must begin on it.
        int touchedKernelIndex = GetIndexOfKernelTouched(p_lastPullPos);

        if (touchedKernelIndex == -1)
            return KernelPullResult.NotTouchingAnActiveKernel;

        // If we have touched an inactive kernel?
        if (m_kernels[touchedKernelIndex] != m_focusedKernel || !m_kernels[touchedKernelIndex].IsPullable)
        {
            // Also reached when the touched kernel is the focused one but its squeeze-out tween
            // has not finished, so it is not yet pullable.
            return KernelPullResult.NotTouchingAnActiveKernel;
        }

        // If movement has already been made for the kernel
        if (m_kernels[touchedKernelIndex].HasMovedFully)
        {
            return KernelPullResult.KernelAlreadyFullyMoved;
        }

        // PullKernel returns true on the pull that reaches the full movement limit.
        if (m_focusedKernel.PullKernel(p_lastPullPos, p_currentPullPos))
        {
            return KernelPullResult.SuccessfulPullToFullMovement;
        }

        return KernelPullResult.SuccessfulPull;
    }

    public void SqueezeOutKernel(float p_timeToMove)
    {
        // m_focusedKernel is the one chosen by the last RefocusKernels call.
        m_focusedKernel.MoveKernelToPullable(m_squeezeMovement, p_timeToMove);
    }

    public void DisableKernelColliders()
    {
        foreach (var kernel in m_kernels)
            kernel.DisableCollider();
    }

    public void EnableKernelColliders()
    {
        foreach (var kernel in m_kernels)
            kernel.EnableCollider();
    }

    public void FadeOutKernels(float p_time)
    {
        foreach (var kernel in m_kernels)
            kernel.FadeOutKernel(p_time);
    }
}
