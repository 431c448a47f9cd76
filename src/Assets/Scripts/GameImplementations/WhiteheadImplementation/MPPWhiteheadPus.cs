/*
 * Draws a wobbling pus stream with a LineRenderer. Each GeneratePusHelper step picks a random
 * direction and replaces the newest point with a small random offset from the start position. It
 * then moves every point down and appends the start position again, before pushing the list to the
 * renderer. GeneratePus repeats this every m_waitTime seconds until 15 points exist. FadeOutPus
 * tweens both line colours to transparent, and an OnGUI button resets and restarts the stream.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MPPWhiteHeadPus : MonoBehaviour
{
    /// <summary>
    /// Overwritten in Awake with the LineRenderer on this GameObject.
    /// </summary>
    [SerializeField] private LineRenderer m_renderer;
    [SerializeField] private float m_waitTime = 0.035f;

    private List<Vector3> m_points;
    private Vector3 m_vDirection;
    private Vector3 m_lineStartPos;

    private Vector3 m_originPos;

    private const float DIST_BTWN_POINT = 0.025f;
    private const float DIST_SEGMENT_MIN = 0.0025f;
    private const float DIST_SEGMENT_MAX = 0.005f;

    private const float ANGLE_ALLOW = 135f;
    /// <summary>
    /// Random.value above 0.36 (about 64 percent of steps) flips the side and turns from the last
    /// direction; otherwise the turn starts from VEC_DOWN.
    /// </summary>
    private const float DIR_PERCENT = 0.36f;

    private bool m_bToRight = true;

    private void Awake()
    {
        m_vDirection = MonoSingleton<GlobalVars>.instance.VEC_DOWN;
        m_originPos = MonoSingleton<GlobalVars>.instance.VEC_ZERO;
        m_renderer = GetComponent<LineRenderer>();
        m_points = new List<Vector3>();
        m_lineStartPos = transform.position;
    }

    /// <summary>
    /// Removes the oldest points from the front: 205 points with a max of 200 drop the first 5.
    /// </summary>
    private void CapArray(ref List<Vector3> p_points, int p_max)
    {
        if (p_points.Count > p_max)
        {
            p_points.RemoveRange(0, p_points.Count - p_max);
        }
    }

    private float GetProjectedDistanceFromOrigin(Vector3 p_pos, Vector3 p_dir, float p_magnitude, bool p_bRight)
    {
        // Rotates p_dir by plus or minus ANGLE_ALLOW about z, scales it by p_magnitude, adds p_pos
        // and measures the distance to m_originPos.
        return Vector3.Distance(m_originPos, p_pos + Quaternion.Euler(0f, 0f, ANGLE_ALLOW * ((p_bRight) ? 1 : -1)) * p_dir * p_magnitude);
    }

    private void SetLineRendererPoints(ref List<Vector3> p_points)
    {
        m_renderer.positionCount = p_points.Count;
        m_renderer.SetPositions(p_points.ToArray());
    }

    private void ResetPus()
    {
        m_vDirection = MonoSingleton<GlobalVars>.instance.VEC_DOWN;
        m_lineStartPos = MonoSingleton<GlobalVars>.instance.VEC_ZERO;
        m_originPos = MonoSingleton<GlobalVars>.instance.VEC_ZERO;
        m_points.Clear();
    }

    public void ActivatePus()
    {
        StartCoroutine(GeneratePus());
    }

    private IEnumerator GeneratePus()
    {
        // Each step adds one point, so after ResetPus the stream grows for 15 steps; calling
        // ActivatePus again at 15 points ends immediately.
        while (m_points.Count < 15)
        {
            GeneratePusHelper();
            yield return new WaitForSeconds(m_waitTime);
        }
    }
    protected void GeneratePusHelper()
    {
        if (!m_renderer.enabled)
        {
            m_renderer.enabled = true;
        }


        Vector3 vOrigin;
        if (Random.value > DIR_PERCENT)
        {
            m_bToRight = !m_bToRight;
            vOrigin = m_vDirection;
        }
        else
        {
            vOrigin = MonoSingleton<GlobalVars>.instance.VEC_DOWN;
        }
        
        // The turn is between 0 and 135 degrees, positive or negative depending on m_bToRight.
        float fAngle = Random.value * ANGLE_ALLOW * ((m_bToRight) ? 1 : -1);

        m_vDirection = Quaternion.Euler(0f, 0f, fAngle) * (vOrigin);
        m_vDirection.Normalize();

        float fDistSegment = Random.Range(DIST_SEGMENT_MIN, DIST_SEGMENT_MAX);

        // The new point lies 0.0025 to 0.005 units from the start along the chosen direction.
        Vector3 vNewPoint = m_lineStartPos + m_vDirection * fDistSegment;

        if (m_points.Count != 0)
        {
            // The newest point is always the start position, so it is replaced by the random
            // point. Trace: [S] becomes [N1], is shifted down, and then S is appended to give [N1
            // shifted, S].
            m_points[m_points.Count - 1] = vNewPoint;
        }

        for (int i = 0; i < m_points.Count; ++i)
        {
            // Every existing point drops 0.025 per step, so older points hang lower in the stream.
            m_points[i] = new Vector3(m_points[i].x, m_points[i].y - DIST_BTWN_POINT, m_points[i].z);
        }
        m_points.Add(m_lineStartPos);
        CapArray(ref m_points, 200);
        SetLineRendererPoints(ref m_points);
    }

    public void FadeOutPus()
    {
        // Both colours tween to white with zero alpha, so the hue also shifts toward white while
        // the line fades.
        Color noAlpha = new Color(1f, 1f, 1f, 0f);
        m_renderer.DOColor(new Color2(m_renderer.startColor, m_renderer.endColor),
                           new Color2(noAlpha, noAlpha), 0.5f);
    }

    private void OnGUI()
    {
        GUILayout.BeginVertical();
        {
            if (GUILayout.Button("Activate Pus"))
            {
                ResetPus();
                ActivatePus();
            }
        }
        GUILayout.EndVertical();
    }
}
