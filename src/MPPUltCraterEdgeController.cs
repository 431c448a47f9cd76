/*
 * Tracks a set of crater edges that must each be pulled once, away from the center. Start gathers
 * the child colliders and sprites, marks every edge unused and disables the colliders until
 * EnableColliders is called. GetPullResult finds the edge under the touch, checks the pull
 * direction, then marks the edge used with a fade-out and counts the pull. When the count reaches
 * the number of edges, the colliders turn off and EdgesAreAllUsed becomes true.
 */
using UnityEngine;
using DG.Tweening;

// Has colliders for each edge and if each edge has been used

public class MPPUltCraterEdgeController : MonoBehaviour
{
    /// <summary>
    /// m_edgeIsUsed and m_edgeSprites are indexed in parallel with this array, so each child
    /// collider needs a matching sprite in the same order.
    /// </summary>
    protected Collider2D[] m_edgeColliders;

    protected static float FADE_OUT_TIME = 0.25f;

    protected bool[] m_edgeIsUsed;

    protected SpriteRenderer[] m_edgeSprites;

    protected float m_initScale;

    /// <summary>
    /// Number of successful pulls; it equals the collider count once every edge is used.
    /// </summary>
    protected int m_pullCount;

    protected bool m_edgesAreAllUsed; 

    public bool EdgesAreAllUsed { get => m_edgesAreAllUsed; }

    private void Start()
    {
        m_edgeColliders = GetComponentsInChildren<Collider2D>();

        m_edgeSprites = GetComponentsInChildren<SpriteRenderer>();

        if (m_edgeColliders != null)
        {
            m_edgeIsUsed = new bool[m_edgeColliders.Length];
            ResetUsedEdges();
            DisableColliders();
        }
    }

    public void ResetUsedEdges()
    {
        for (int i = 0; i < m_edgeColliders.Length; i++)
        {
            m_edgeIsUsed[i] = false;
            // A zero-length fade restores full opacity immediately.
            m_edgeSprites[i].DOFade(1.0f, 0.0f);
        }

        m_edgesAreAllUsed = false;
        m_pullCount = 0;
    }
    public void EnableColliders()
    {
        // Only enable colliders if we still have unused edges
        if (m_pullCount == m_edgeColliders.Length)
            return;

        foreach (var edge in m_edgeColliders)
        {
            edge.enabled = true;
        }
    }

    public void DisableColliders()
    {
        foreach (var edge in m_edgeColliders)
        {
            edge.enabled = false;
        }
    }

    public Collider2D GetEdgeBeingTouched(Vector2 p_touchPosition)
    {
        for (int i = 0; i < m_edgeColliders.Length; i++)
        {
            // When edges overlap, the first one in child order wins.
            if (m_edgeColliders[i].OverlapPoint(p_touchPosition))
            {
                return m_edgeColliders[i];
            }
        }
        return null;
    }

    /// <summary>
    /// This is not a pure query: an unused edge is marked used and faded out here, so a second call
    /// for the same edge returns false.
    /// </summary>
    public bool IsEdgeUnused(Collider2D p_edge)
    {
        for (int i = 0; i < m_edgeColliders.Length; i++)
        {
            if (m_edgeColliders[i] == p_edge)
            {

                if (m_edgeIsUsed[i] == false)
                {
                    m_edgeIsUsed[i] = true;
                    m_edgeSprites[i].DOFade(0.0f, FADE_OUT_TIME);

                    return true;
                }
            }
        }
        return false;
    }

    public bool IsSwipingAwayFromCenter(Vector2 p_pullOrigin, Vector2 p_currentPullPos)
    {
        // Compares distances from this object's position: an origin 1 unit away and a current
        // point 1.4 away counts as moving outward, and equal distances do not.
        float lastDistance = Vector2.Distance(transform.position, p_pullOrigin);
        float currentDistance = Vector2.Distance(transform.position, p_currentPullPos);
        return currentDistance > lastDistance;
    }

    /// <summary>
    /// Checks run in order: touching an edge, pulling outward, then the edge being unused. An edge
    /// is only marked used when the first two pass.
    /// </summary>
    public EdgePullResult GetPullResult(Vector2 p_pullOrigin, Vector2 p_currentPullPos)
    {
        Collider2D edgeToPull = GetEdgeBeingTouched(p_currentPullPos);
        if (edgeToPull == null)
        {
            return EdgePullResult.NotTouchingAnEdge;
        }

        if (IsSwipingAwayFromCenter(p_pullOrigin, p_currentPullPos))
        {
            if (IsEdgeUnused(edgeToPull))
            {
                UpdatePullProgress();
                return EdgePullResult.SuccessfulPull;
            }
            else
            {
                return EdgePullResult.EdgeIsUsedAlready;
            }
        }
        else 
        {
            return EdgePullResult.NotPullingAwayFromCenter;
        }
    }

    public void UpdatePullProgress()
    {
        m_pullCount++;
        // Turning the colliders off on the last pull stops any further pulls from being detected.
        if (m_pullCount == m_edgeColliders.Length)
        {
            DisableColliders();
            m_edgesAreAllUsed = true;
        }
    }

    public float GetProgressPercent()
    {
        // Fraction of edges pulled; for example, 3 pulls of 4 edges gives 0.75.
        return (float)m_pullCount / m_edgeColliders.Length;
    }
}
