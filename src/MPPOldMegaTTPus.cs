/*
 * Grows a wavy strand drawn by a LineRenderer, one point per step, with a tip sprite kept just
 * below its lowest point. Each step turns the travel direction by a random angle, offsets the
 * newest point sideways along it, sinks every point, and adds a new point at the fixed start.
 * ActivatePus runs a number of steps as a coroutine, ResetPus empties the strand and FadeOutPus
 * fades it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MPPOldMegaTTPus : MonoBehaviour
{
    private const float TIME_BTWN_GEN = 0.033f;

    private const float DIST_BTWN_POINT = 0.0067f;
    private const float DIST_SEGMENT_MIN = 0.00375f;
    private const float DIST_SEGMENT_MAX = 0.0075f;

    private const float ANGLE_ALLOW = 30f;
    private const float TAR_END_OFFSET = -0.0175f;

    /// <summary>
    /// GeneratePus stops adding points once the strand holds this many.
    /// </summary>
    private const int POINTS_CAP = 48;
    private const int POINTS_PER_GEN = 6;
    /// <summary>
    /// Chance of keeping the turning side each step; Random.value above 0.97, about 3% of steps,
    /// flips it.
    /// </summary>
    private const float DIR_PERCENT = 0.97f;

    [SerializeField]
    private LineRenderer m_renderer;
    [SerializeField] 
    private GameObject m_tarEnd;
    private List<Vector3> m_points;

    private Vector3 m_vDirection;
    private bool m_bToRight = true;

    /// <summary>
    /// World position captured in Awake; every new point starts here.
    /// </summary>
    private Vector3 m_lineStartPos;
    private Vector3 m_startOfTar;

    private void Awake()
    {
        m_vDirection = MonoSingleton<GlobalVars>.instance.VEC_DOWN;
        m_renderer = GetComponent<LineRenderer>();
        m_tarEnd = GetComponentInChildren<SpriteRenderer>().gameObject;
        m_startOfTar = m_tarEnd.transform.localPosition;
        m_points = new List<Vector3>();
        m_lineStartPos = transform.position;
    }

    /// <summary>
    /// Drops the oldest points from the front so at most p_max remain: 50 points with a cap of 48
    /// loses the first 2.
    /// </summary>
    private void CapArray(ref List<Vector3> p_points, int p_max)
    {
        if (p_points.Count > p_max)
        {
            p_points.RemoveRange(0, p_points.Count - p_max);
        }
    }

    /// <summary>
    /// Distance from VEC_ZERO of p_pos moved p_magnitude along p_dir turned 30 degrees right or
    /// left.
    /// </summary>
    private float GetProjectedDistanceFromOrigin(Vector3 p_pos, Vector3 p_dir, float p_magnitude, bool p_bRight)
    {
        return Vector3.Distance(MonoSingleton<GlobalVars>.instance.VEC_ZERO, p_pos + (
            Quaternion.Euler(0f, 0f, ANGLE_ALLOW * (p_bRight ? 1 : -1)) * p_dir * p_magnitude));
    }

    private void SetLineRendererPoints(ref List<Vector3> p_points)
    {
        m_renderer.positionCount = p_points.Count;
        m_renderer.SetPositions(p_points.ToArray());
    }

    public void ResetPus()
    {
        m_vDirection = MonoSingleton<GlobalVars>.instance.VEC_DOWN;

        m_points.Clear();

        m_tarEnd.transform.localPosition = m_startOfTar;
        SetLineRendererPoints(ref m_points);
    }

    public void ActivatePus(int p_pointsToGen = 3)
    {
        StartCoroutine(GeneratePus(p_pointsToGen));
    }

    private IEnumerator GeneratePus(int p_pointsToGen)
    {
        int pointsGenerated = 0;
        // Each step adds exactly one point, so the strand never passes POINTS_CAP however many
        // steps are asked for.
        while (pointsGenerated < p_pointsToGen
            && m_points.Count < POINTS_CAP)
        {
            GeneratePusHelper();
            yield return new WaitForSeconds(TIME_BTWN_GEN);
            ++pointsGenerated;
        }
    }

    protected void GeneratePusHelper()
    {
        if (!m_renderer.enabled)
        {
            m_renderer.enabled = true;
        }

        if (Random.value > DIR_PERCENT)
        {
            m_bToRight = !m_bToRight;
        }

        Vector3 vDirPrev = m_vDirection;
        // The turn builds on the previous direction, so the strand keeps curling one way until the
        // side flips.
        float rotationMag = Random.value * ANGLE_ALLOW * (m_bToRight ? 1 : -1);

        m_vDirection = Quaternion.Euler(0f, 0f, rotationMag) * vDirPrev; 

        m_vDirection.Normalize();

        float distSegment = Random.Range(DIST_SEGMENT_MIN, DIST_SEGMENT_MAX);
        Vector3 newLinePos = m_lineStartPos + (m_vDirection * distSegment);

        // The point added last step, at the start position, takes the sideways offset; on the
        // first step there is none, so only the tip's x is set.
        if (m_points.Count != 0)
        {
            m_points[m_points.Count - 1] = newLinePos;
        }
        else
        {
            m_tarEnd.transform.DOMoveX(newLinePos.x, 0f);
        }

        // All points sink by DIST_BTWN_POINT, so older points lie lower and m_points[0], which the
        // tip follows, is the lowest.
        for (int i = 0; i < m_points.Count; ++i)
        {
            m_points[i] = new Vector3(m_points[i].x, m_points[i].y - DIST_BTWN_POINT, m_points[i].z);
        }

        m_points.Add(m_lineStartPos);

        m_tarEnd.transform.DOMoveY(m_points[0].y + TAR_END_OFFSET, 0f);

        SetLineRendererPoints(ref m_points);
    }

    public void FadeOutPus(float p_time)
    {
        Color newColor = new Color(1f, 1f, 1f, 0f);
        m_renderer.DOColor(new Color2(m_renderer.startColor, m_renderer.endColor), new Color2(newColor, newColor), p_time);
    }
}
