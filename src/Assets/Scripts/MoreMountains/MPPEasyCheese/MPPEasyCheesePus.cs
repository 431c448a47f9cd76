/*
 * Grows a wandering strand out from a fixed start point in short random steps, draws it with the
 * LineRenderer, and closes it back to the start with a cubic Bezier. ActivatePus starts a
 * coroutine that calls AddCheese a set number of times at a set interval. Each call picks a turn,
 * keeps the tip inside a ring around the start, appends the tip to m_points and redraws the line.
 * The owning whitehead supplies the width at the end of the line and is told when SetLastPoint
 * finishes. ResetPus clears the strand and restores the original width curve.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Script to replicate cheese coming out of a pimple using the LineRenderer component.
/// This curve does not provide control over length, but can be taken over by
/// a script to extend indefinitely
/// </summary>
public class MPPEasyCheesePus : MonoBehaviour {

    #region CONFIGURABLE VARIABLES
    [SerializeField]
    protected MPPEasyCheeseWH m_easyCheeseWH;

    /// <summary>
    /// Step length range for every point after the first; the first step is 0.1 to 0.15 instead.
    /// </summary>
    private const float DIST_SEGMENT_MIN = 0.0075f;
    private const float DIST_SEGMENT_MAX = 0.015f;

    /// <summary>
    /// Largest turn per step, in degrees about z; also the fixed turn used when the tip is steered
    /// back inside the ring.
    /// </summary>
    private const float ANGLE_ALLOW = 35f;
    /// <summary>
    /// distance we allow from the center
    /// </summary>
    private const float RADIUS_OUTER = 0.325f;
    /// <summary>
    /// Inner edge of the ring around m_lineStartPos; a step ending closer than this to the start
    /// turns away from it.
    /// </summary>
    private const float RADIUS_INNER = 0.08f;

    /// <summary>
    /// The side is kept when Random.value is at most 0.93, so it flips on about 7% of steps.
    /// </summary>
    private const float DIR_PERCENT = 0.93f;

    private const float BASE_TIME_BTWN = 0.024f;
    #endregion

    [SerializeField]
    private LineRenderer m_renderer;

    #region Member vars
    /// <summary>
    /// Tip positions in order; the closing Bezier is rebuilt on every redraw and never stored here.
    /// </summary>
    private List<Vector3> m_points;

    private Vector3 m_vDirection;

    private Vector3 m_lineStartPos;
    private Vector3 m_lineEndPos;

    private bool m_bToRight = true;

    private Coroutine m_currentCoroutine;
    /// <summary>
    /// Captured at Awake so ResetPus can undo the keys that SetEndWidth keeps adding.
    /// </summary>
    private AnimationCurve m_baseWidthCurve;
    #endregion

    #region Properties
    /// <summary>
    /// Becomes null when GenerateCheese finishes its loop or ResetPus runs; the whitehead uses it
    /// to choose between starting a batch and speeding one up.
    /// </summary>
    public bool IsCoroutineRunning { get { return m_currentCoroutine != null; } }
    #endregion

    #region Unity Functions
    private void Awake()
    {
        m_vDirection = GlobalVars.instance.VEC_UP;


        // The start is taken once here, and ResetPus returns the tip to it, so moving the object
        // later does not move the origin.
        m_lineStartPos = transform.position;
        m_lineEndPos = transform.position;
        

        m_renderer = GetComponent<LineRenderer>();
        m_baseWidthCurve = m_renderer.widthCurve;

        m_points = new List<Vector3>();
        m_easyCheeseWH = GetComponentInParent<MPPEasyCheeseWH>();
    }
    #endregion

    #region Bezier Helpers
    private void CapArray(ref List<Vector3> p_points, int p_max) {
        if(p_points.Count > p_max)
        {
            p_points.RemoveRange(0, p_points.Count - p_max);
        }
    }

    /// <summary>
    /// Distance from the start to where the tip would land if the previous direction were turned
    /// the full ANGLE_ALLOW to the given side; AddCheese compares both sides with this.
    /// </summary>
    private float GetProjectedDistanceFromOrigin(Vector3 p_pos, Vector3 p_dir, float p_magnitude, bool p_bRight)
    {
        return Vector3.Distance(m_lineStartPos, p_pos + (Quaternion.Euler(0, 0, ANGLE_ALLOW * (p_bRight ? 1 : -1)) * p_dir * p_magnitude));
    }

    /// <summary>
    /// Returns a new list of the stored points followed by a cubic Bezier from the tip p_pos back
    /// to p_startPos; p_points itself is not changed. Handle length is half the tip's distance from
    /// the start, so a tip 0.2 away gives handles 0.1 long. When the tip lies behind the start
    /// along m_vDirection, the handle at the start end collapses onto the start point, so the curve
    /// does not overshoot past it.
    /// </summary>
    private List<Vector3> GetEndBezier(ref List<Vector3> p_points, Vector3 p_pos, Vector3 p_dir, Vector3 p_startPos)
    {
        float fHandleLength = Vector3.Distance(p_pos, m_lineStartPos) * 0.5f;
        BezierPath bPath = new BezierPath();

        float fDot = Vector3.Dot((m_lineEndPos - m_lineStartPos).normalized, m_vDirection);

        List<Vector3> tempPoints = new List<Vector3>
        {
            p_pos,
            p_pos + (p_dir * fHandleLength),
            p_startPos + (p_dir * fHandleLength * (fDot < 0 ? 0 : 1)),
            p_startPos
        };

        bPath.SetControlPoints(tempPoints);
        List<Vector3> newPoints = bPath.GetDrawingPoints0();

        newPoints.InsertRange(0, p_points);

        return newPoints;
    }

    private void SetLineRendererPoints(ref List<Vector3> p_points)
    {
        m_renderer.positionCount = p_points.Count;
        m_renderer.SetPositions(p_points.ToArray());
    }

    /// <summary>
    /// Respaces the existing keys evenly from 0 and adds one more key at 1 holding the whitehead's
    /// CurrentScaleRatio. Two keys move to 0 and 0.5 and a third is added at 1, so the curve gains
    /// one key per call until ResetPus restores it.
    /// </summary>
    private void SetEndWidth()
    {
        AnimationCurve newCurve = new AnimationCurve();
        int totalKeys = m_renderer.widthCurve.keys.Length;
        for (int i = 0; i < totalKeys; ++i)
        {
            newCurve.AddKey((float)i / (float)totalKeys, m_renderer.widthCurve.keys[i].value);
        }

        newCurve.AddKey(1f, m_easyCheeseWH.CurrentScaleRatio);
        
        m_renderer.widthCurve = newCurve;
    }
    #endregion

    #region Public Functions
    public void ResetPus()
    {
        if (m_currentCoroutine != null)
        {
            StopCoroutine(m_currentCoroutine);
        }
        m_currentCoroutine = null;
        m_vDirection = GlobalVars.instance.VEC_UP;
        m_lineEndPos = m_lineStartPos;
        m_points.Clear();
        m_renderer.widthCurve = m_baseWidthCurve;
        SetLineRendererPoints(ref m_points);
    }

    /// <summary>
    /// A running batch is stopped before the new one starts, and any points it had left are
    /// dropped.
    /// </summary>
    public void ActivatePus(int p_pointsToGen = 10, float p_timeBtwnGenerate = BASE_TIME_BTWN)
    {
        if (m_currentCoroutine != null)
        {
            StopCoroutine(m_currentCoroutine);
        }

        m_currentCoroutine = StartCoroutine(GenerateCheese(p_pointsToGen, p_timeBtwnGenerate));       
    }

    /// <summary>
    /// A point is added before each wait, so the first one appears at once; 10 points at 0.024 s
    /// take about 0.24 s.
    /// </summary>
    private IEnumerator GenerateCheese(int p_pointsToGen, float p_timeBtwnGenerate)
    {
        int pointsGenerated = 0;

        while (pointsGenerated < p_pointsToGen)
        {
            AddCheese();
            yield return new WaitForSeconds(p_timeBtwnGenerate);
            pointsGenerated++;
        }
        m_currentCoroutine = null;
    }

    public void AddCheese()
    {
        // Picks a side, then a random turn of up to ANGLE_ALLOW toward that side.
        if (UnityEngine.Random.value > DIR_PERCENT)
        {
            m_bToRight = !m_bToRight;
        }

        float fAngle = UnityEngine.Random.value * ANGLE_ALLOW * (m_bToRight ? 1 : -1);
        Vector3 vInitDir = m_vDirection;

        m_vDirection = Quaternion.Euler(0, 0, fAngle) * m_vDirection;
        m_vDirection.Normalize();

        float fDistance;
        if (m_points.Count == 0)
        {
            fDistance = UnityEngine.Random.Range(0.1f, 0.15f);
        }
        else
        {
            fDistance = UnityEngine.Random.Range(DIST_SEGMENT_MIN, DIST_SEGMENT_MAX);
        }
        float fDist = Vector3.Distance(m_lineStartPos, m_lineEndPos + m_vDirection * fDistance);
        bool bSwitched = false;

        // If the step would leave the outer ring, take the side whose full turn lands closer to
        // the start; inside the inner ring, take the farther side. For example, outside the ring
        // with left 0.34 and right 0.31, m_bToRight becomes true. The random turn is then replaced
        // by a full ANGLE_ALLOW turn from the previous direction.
        if (fDist > RADIUS_OUTER)
        {
            float fLeftDist = GetProjectedDistanceFromOrigin(m_lineEndPos, vInitDir, fDistance, false);
            float fRightDist = GetProjectedDistanceFromOrigin(m_lineEndPos, vInitDir, fDistance, true);

            m_bToRight = fLeftDist > fRightDist;

            bSwitched = true;
        } else if (fDist < RADIUS_INNER)
        {
            float fLeftDist = GetProjectedDistanceFromOrigin(m_lineEndPos, vInitDir, fDistance, false);
            float fRightDist = GetProjectedDistanceFromOrigin(m_lineEndPos, vInitDir, fDistance, true);

            m_bToRight = fLeftDist < fRightDist;

            bSwitched = true;
        }

        // Set the new direction based on the new vector
        if (bSwitched)
        {
            fAngle = (m_bToRight ? 1 : -1) * ANGLE_ALLOW;
            m_vDirection = Quaternion.Euler(0, 0, fAngle) * vInitDir;
            m_vDirection.Normalize();
        }

        m_lineEndPos += m_vDirection * fDistance;
        m_points.Add(m_lineEndPos);

        SetEndWidth();

        List<Vector3> points = GetEndBezier(ref m_points, m_lineEndPos, m_vDirection, m_lineStartPos);
        SetLineRendererPoints(ref points);
    }

    /// <summary>
    /// Animates the closing curve in 8 steps about 0.0021 s apart. Its end moves from the start
    /// toward the tip by 0.00668 per step, up to about 0.053, and stops at the tip if the tip is
    /// nearer. Only the drawn line changes and m_points stays the same; afterward the whitehead's
    /// progress is updated.
    /// </summary>
    public IEnumerator SetLastPoint() {
        // For loop to add each point in order to complete the bezier to the WH's center
        float movementIncrement = 0.00668f;
        for (int i = 1; i <= 8; i++) {
            Vector3 lastPoint = Vector3.MoveTowards(m_lineStartPos, m_lineEndPos, i * movementIncrement);
            List<Vector3> finalPoints = GetEndBezier(ref m_points, m_lineEndPos, m_vDirection, lastPoint);
            SetLineRendererPoints(ref finalPoints);
            Debug.Log("New point added");
            yield return new WaitForSeconds(0.0021f);
        }
        m_easyCheeseWH.UpdateProgress();
    }

    /// <summary>
    /// Uses DOTween to fade both line colours to transparent white over 0.5 s; the points stay in
    /// place.
    /// </summary>
    public void FadeOutPus()
    {
        Color trans = new Color(1, 1, 1, 0);
        m_renderer.DOColor(new Color2(m_renderer.startColor, m_renderer.endColor), new Color2(trans, trans), 0.5f);
    }
    #endregion
}
