using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path of cubic Bézier curves: control points 0-3 make the first curve, 3-6 the next, and so on.
/// </summary>
public class BezierPath
{
    private const int SEGMENTS_PER_CURVE = 10;

    private List<Vector3> m_controlPoints = new List<Vector3>();

    public void SetControlPoints(List<Vector3> p_points)
    {
        m_controlPoints = new List<Vector3>(p_points);
    }

    /// <summary>
    /// Points along the path, SEGMENTS_PER_CURVE even steps of t per curve, from the first control point to the last.
    /// </summary>
    public List<Vector3> GetDrawingPoints0()
    {
        List<Vector3> points = new List<Vector3>();
        for (int start = 0; start + 3 < m_controlPoints.Count; start += 3)
        {
            if (start == 0)
            {
                points.Add(m_controlPoints[0]);
            }
            for (int i = 1; i <= SEGMENTS_PER_CURVE; i++)
            {
                points.Add(GetPoint(start, (float)i / SEGMENTS_PER_CURVE));
            }
        }
        return points;
    }

    private Vector3 GetPoint(int p_start, float p_t)
    {
        float u = 1f - p_t;
        return u * u * u * m_controlPoints[p_start]
            + 3f * u * u * p_t * m_controlPoints[p_start + 1]
            + 3f * u * p_t * p_t * m_controlPoints[p_start + 2]
            + p_t * p_t * p_t * m_controlPoints[p_start + 3];
    }
}
