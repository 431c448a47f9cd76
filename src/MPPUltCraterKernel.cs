/*
 * Moves one crater kernel. The kernel is first squeezed out to become pullable, then dragged along
 * its local y axis until it has moved a set distance. Focus and unfocus change its sorting order
 * and opacity and switch its collider once the fade finishes. The collider and sprite come from
 * the children, and all movement is applied to the sprite's transform.
 */
using UnityEngine;
using DG.Tweening;

public class MPPUltCraterKernel : MonoBehaviour
{
    /// <summary>
    /// Largest local-y distance a pull may move the sprite from m_startPos.
    /// </summary>
    protected static float m_maxKernelMovement = 25.0f;
    protected static float m_animDuration = 0.25f;
    protected static int m_baseSortingOrder = 3;

    /// <summary>
    /// The sprite renderer's transform, which every movement tween acts on.
    /// </summary>
    protected Transform m_transform;
    /// <summary>
    /// Start of the pull range; MoveKernelToPullable replaces it with the squeezed-out position.
    /// </summary>
    protected Vector2 m_startPos;
    protected Collider2D m_collider;
    protected SpriteRenderer m_renderer;

    protected bool m_hasMovedFully;
    protected bool m_isOnFocus;
    protected bool m_isPullable;

    public bool HasMovedFully { get => m_hasMovedFully; set => m_hasMovedFully = value; }
    public bool IsFocused { get => m_isOnFocus; set => m_isOnFocus = value; }
    public bool IsPullable { get => m_isPullable; set => m_isPullable = value; }

    private void Awake()
    {
        m_collider = transform.GetComponentInChildren<Collider2D>();
        m_renderer = transform.GetComponentInChildren<SpriteRenderer>();
        m_transform = m_renderer.transform;
        m_startPos = m_transform.localPosition;
        m_hasMovedFully = false;
        m_isOnFocus = false;
    }

    /// <summary>
    /// Clears the moved and focused flags and puts this object's own transform back at m_startPos.
    /// </summary>
    public void ResetKernel()
    {
        transform.localPosition = m_startPos;
        m_hasMovedFully = false;
        m_isOnFocus = false;
    }

    public bool OverlapPoint(Vector2 p_touchPosition)
    {
        return m_collider.OverlapPoint(p_touchPosition);
    }

    public bool PullKernel(Vector2 p_prevPullPos, Vector2 p_currentPullPos)
    {
        // Differences in pull position will determine local y-pos movement
        float yDiff = transform.InverseTransformPoint(p_currentPullPos).y
            - transform.InverseTransformPoint(p_prevPullPos).y;

        Debug.LogWarning("Moving " + name + " y position by: " + yDiff);

        // The drag is added to the sprite's current local y, which may still be mid-tween from the
        // previous pull.
        float newYPos = m_transform.localPosition.y + yDiff;

        // With m_startPos.y at 0, a new y of 28 exceeds 25, so y is clamped to 25, the collider
        // turns off and the kernel stops being pullable.
        if (newYPos - m_startPos.y > m_maxKernelMovement)
        {
            Debug.LogWarning("Full movement exceeded");
            m_collider.enabled = false;
            newYPos = m_startPos.y + m_maxKernelMovement;
            m_hasMovedFully = true;
            m_isPullable = false;
        }

        // Tweens there over 0.25 seconds instead of snapping.
        m_transform.DOLocalMoveY(newYPos, m_animDuration);

        Debug.LogWarning(name + " new local y position: " + newYPos);

        return m_hasMovedFully;
    }

    public void MoveKernelToPullable(float p_movement, float p_timeToMove)
    {
        Debug.LogWarning("Moving " + name + " y position by: " + p_movement);

        float newYPos = m_transform.localPosition.y + p_movement;

        // Pulling only becomes possible once this tween finishes; completion also stops mask
        // clipping of the sprite and moves m_startPos, so the 25-unit limit is measured from the
        // squeezed-out spot.
        m_transform.DOLocalMoveY(newYPos, p_timeToMove).SetEase(Ease.OutSine).
            OnComplete(() => 
            {   m_isPullable = true;
                m_renderer.maskInteraction = SpriteMaskInteraction.None;
                m_startPos = m_transform.localPosition;
            } );

        Debug.LogWarning(name + " new local y position: " + newYPos);
    }

    public void FocusKernel()
    {
        // Draws the focused kernel one layer above the others; IsFocused and the collider turn on
        // only after the fade to full opacity completes.
        m_renderer.sortingOrder = m_baseSortingOrder + 1;
        // Fade In
        m_renderer.DOFade(1.0f, m_animDuration).OnComplete(() => { m_isOnFocus = true; EnableCollider(); } );
    }

    public void UnfocusKernel(bool p_fade)
    {
        m_renderer.sortingOrder = m_baseSortingOrder;
        m_isOnFocus = false;
        // Without a fade, the collider and opacity are left unchanged; with a fade, the kernel
        // dims to 25% and loses its collider when the fade ends.
        if (p_fade)
        {
            // Fade Out
            m_renderer.DOFade(0.25f, m_animDuration).OnComplete(DisableCollider);
        }
    }

    /// <summary>
    /// Fades to fully transparent over p_time and leaves the collider unchanged.
    /// </summary>
    public void FadeOutKernel(float p_time)
    {
        // Fade Out
        m_renderer.DOFade(0.0f, p_time);
    }

    public void DisableCollider()
    {
        m_collider.enabled = false;
    }

    public void EnableCollider()
    {
        m_collider.enabled = true;
    }
}
