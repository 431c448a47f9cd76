/*
 * Spawns a cluster of blackhead nodes as child objects and coordinates them as a single pimple.
 * Awake places a few untouchable inner nodes near the centre and touchable outer nodes on a ring
 * around them. Each node reports squeezes, pops and hurts back here. Once every touchable node is
 * popped, OnNodePopped makes all nodes touchable. When the last node pops, the cluster completes.
 * Engage, disengage, select, reset and fail calls are passed on only to nodes that have not yet
 * popped.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BlackheadCluster : PimpleImpl
{
  // Inspector-assigned variables
  [SerializeField] protected GameObject m_blackheadNodePrefab;
  /// <summary>
  /// Turned off while the cluster is engaged and back on when it is disengaged, so touches reach
  /// the individual nodes only during engagement.
  /// </summary>
  [SerializeField] protected CircleCollider2D m_clusterCollider;
  /// <summary>
  /// Awake uses these as inclusive ranges, because the maximum is passed to the integer
  /// Random.Range plus one. For example, inner 1..2 gives one or two inner nodes.
  /// </summary>
  [SerializeField] protected int m_minInnerNodes = 1;
  [SerializeField] protected int m_minOuterNodes = 2;
  [SerializeField] protected int m_maxInnerNodes = 2;
  [SerializeField] protected int m_maxOuterNodes = 3;

  // Instance Variables
  protected bool m_pimplePinched;
  /// <summary>
  /// Holds inner nodes first and then outer nodes, in spawn order. Nodes are never removed, so
  /// popped nodes stay in the list and are filtered with IsPopped.
  /// </summary>
  protected List<BlackheadClusterNode> m_clusterNodes;
  [SerializeField] protected float m_innerSpawnRadius;
  /// <summary>
  /// Threshold on the absolute dot product in OnNodeSqueezed. A value of 0.925 accepts neighbours
  /// within roughly 22 degrees of the squeeze axis, on either side.
  /// </summary>
  protected float m_minNeighborAffectAngle = 0.925f;
  /// <summary>
  /// Largest world distance between the squeezed node and a neighbour for that neighbour to be
  /// advanced as well.
  /// </summary>
  protected float m_maxNeighborAffectDistance = 0.175f;
  protected int m_totalNodesSpawned = 0;
  /// <summary>
  /// These are the counts that were rolled. If placement runs out of tries, fewer nodes are
  /// actually created.
  /// </summary>
  protected int m_innerNodesSpawned = 0;
  protected float m_innerNodeBaseScale = 1.2f;
  protected float m_innerNodeScaleVariance = 0.05f;
  protected float m_outerNodeBaseScale = 0.8f;
  protected float m_outerNodeScaleVariance = 0.1f;
  protected float m_innerNodeMinDistance = 0.1f;
  protected float m_outerNodeMinDistance = 0.08f;
  protected bool m_isPlayingClusterAudio;
  protected bool m_isOuterCleared;

  // Gameplay functions
  /// <summary>
  /// Called when node is popped
  /// </summary>
  public void OnNodePopped(BlackheadClusterNode p_node)
  {
    // The outer ring counts as cleared when no node is both touchable and unpopped. Until
    // activation, only outer nodes are touchable.
    m_isOuterCleared = (m_clusterNodes.FindAll(n => n.CanBeTouched && !n.IsPopped).Count == 0);
    foreach (BlackheadClusterNode node in m_clusterNodes)
    {
      if (!node.IsPopped)
      {
        if (m_isOuterCleared)
        {
          // m_popProgress is raised by UpdateProgress right below. This makes the activation run
          // once, on the first pop that clears the outer ring.
          if (m_popProgress == 0)
          {
            for (int index = 0; index < m_clusterNodes.Count; ++index)
            {
              // Every node becomes touchable, including popped ones. This lets the inner nodes now
              // be squeezed directly.
              m_clusterNodes[index].ActivateNode();
            }            
            UpdateProgress();
          }
        }
        // Any unpopped node means the cluster is not finished, so the loop stops at the first one
        // found.
        return;
      }
    }
    // Reached only when every node in the list reports IsPopped.
    OnPimplePopSuccess();
  }


  public override void UpdateProgress()
  {
    PlayGoodSFX();
    m_popProgress++;
    GameManager.OnHalfwaySqueezed();
    m_isActive = true;
  }

  public override int GetProgress()
  {
    // Only two levels are reported: 0 before the outer ring is cleared and 1 after.
    return (m_isOuterCleared) ? 1 : 0;
  }
  public override Vector3 GetSqueezablePoint()
  {
    if (m_pimplePinched)
    {
      // After completion, the screen point comes from a Draggable child, looked up even when it is
      // inactive. Popped nodes enable the Draggable on their kernel.
      Draggable drag = transform.GetComponentInChildren<Draggable>(true);
      if (drag != null)
      {
        return Camera.main.WorldToScreenPoint(drag.transform.position);
      }
      return Vector3.zero;
    }
    // Before completion, this picks the first unpopped touchable node in list order. Vector3.zero
    // means no target was found.
    BlackheadClusterNode node = m_clusterNodes.Find(n => !n.IsPopped && n.CanBeTouched);
    if (node != null)
    {
      return Camera.main.WorldToScreenPoint(node.transform.position);
    }
    return Vector3.zero;
  }

  public void OnNodeSqueezed(BlackheadClusterNode p_node, params Vector2[] p_touchesOnSqueeze)
  {
    Debug.Log("BlackheadCluster: OnNodeSqueezed");
    // A direction needs two distinct touch points. With fewer, or with identical points,
    // neighbours are left alone.
    if (p_touchesOnSqueeze.Length > 1 && p_touchesOnSqueeze[0] != p_touchesOnSqueeze[1])
    {
      Vector2 dir = (p_touchesOnSqueeze[0] - p_touchesOnSqueeze[1]).normalized;
      Debug.DrawLine(p_touchesOnSqueeze[0], p_touchesOnSqueeze[1], Color.yellow, 60f);

      // The squeeze axis runs perpendicular to the line between the fingers. For example, fingers
      // at (0,0) and (1,0) give a direction of (-1,0), whose perpendicular is (0,-1).
      dir = Vector2.Perpendicular(dir);
      Debug.DrawRay((p_touchesOnSqueeze[0] + p_touchesOnSqueeze[1]) / 2, dir, Color.red, 60f);
      Debug.DrawRay((p_touchesOnSqueeze[0] + p_touchesOnSqueeze[1]) / 2, dir * -1, Color.red, 60f);

      for (int index = 0; index < m_clusterNodes.Count; ++index)
      {
        BlackheadClusterNode node = m_clusterNodes[index];
        if (node != p_node && !node.IsPopped && Vector2.Distance(p_node.transform.position, node.transform.position) <= m_maxNeighborAffectDistance)
        {
          Vector2 sqDir = (node.transform.position - p_node.transform.position).normalized;
          float dot = Vector2.Dot(dir, sqDir);
          // With the axis (0,-1), a neighbour straight above gives a dot of -1, which passes. A
          // neighbour beside the node gives 0, which does not.
          if (Mathf.Abs(dot) > m_minNeighborAffectAngle)
          {
            Debug.DrawLine(p_node.transform.position, node.transform.position, Color.blue * Mathf.Abs(dot), 60f);
            Debug.Log(Mathf.Abs(dot) + " " + Vector2.Distance(p_node.transform.position, node.transform.position));
            node.OnNeighborSqueezed();
          }
        }
      }
    }
  }

  // Hurtability Interface
  public override void Reset()
  {
    m_hurtcount = 0;
    // Popped nodes keep their state. Only the shared hurt count and the unpopped nodes are
    // restored.
    for (short index = 0; index < m_clusterNodes.Count; ++index)
    {
      if (!m_clusterNodes[index].IsPopped)
      {
        m_clusterNodes[index].Reset();
      }
    }
  }

  public override void OnPimplePopFail()
  {
    base.OnPimplePopFail();
    for (short index = 0; index < m_clusterNodes.Count; ++index)
    {
      if (!m_clusterNodes[index].IsPopped)
      {
        m_clusterNodes[index].OnPimplePopFail();
      }
    }
    StartCoroutine(GameManager.OnPimpleFail());
  }

  public override void OnPimplePopSuccess()
  {
    base.OnPimplePopSuccess();
    m_isActive = false;
    Complete();
  }
  /// <summary>
  /// Marks the cluster as pinched, which switches GetSqueezablePoint to the Draggable and makes the
  /// next disengage destroy the cluster. It then reports success and fades the sprite.
  /// </summary>
  public virtual void Complete()
  {
    m_pimplePinched = true;
    GameManager.StartCoroutine(GameManager.OnPimpleSuccess(m_pimpleType, m_isRequired));
    GetComponent<SpriteRenderer>().DOFade(0f, 0.25f);
  }

  // ENG / DIS Interfaces
  public override void OnPimpleEngaged()
  {
    base.OnPimpleEngaged();
    m_isActive = true;
    m_clusterCollider.enabled = false;
    GameManager.OnPimpleEngaged(this);
    for (short index = 0; index < m_clusterNodes.Count; ++index)
    {
      if (!m_clusterNodes[index].IsPopped)
      {
        m_clusterNodes[index].OnPimpleEngaged();
      }
    }
  }

  public override void OnPimpleDisengaged()
  {
    base.OnPimpleDisengaged();
    m_isActive = false;
    m_clusterCollider.enabled = true;
    for (short index = 0; index < m_clusterNodes.Count; ++index)
    {
      if (!m_clusterNodes[index].IsPopped)
      {
        m_clusterNodes[index].OnPimpleDisengaged();
      }
    }
    // A completed cluster is faded out and then destroyed once the player leaves it.
    if (m_pimplePinched)
    {
      GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(DestroySelf);
    }
  }

  public override void OnPimpleSelected()
  {
    for (short index = 0; index < m_clusterNodes.Count; ++index)
    {
      if (!m_clusterNodes[index].IsPopped)
      {
        m_clusterNodes[index].OnPimpleSelected();
      }
    }
    base.OnPimpleSelected();
  }

  public override IEnumerator Hurt()
  {
    m_isActive = false;
    // m_hurtcount is shared by all nodes, because each node's Hurt forwards here. Reaching
    // m_maxHurtCount fails the whole cluster. Otherwise the cluster waits for the hurt feedback
    // and then becomes active again.
    if (++m_hurtcount >= m_maxHurtCount)
    {
      StartCoroutine(GameManager.OnHurt());
      OnPimplePopFail();
      yield return null;
    }
    else
    {
      yield return GameManager.OnHurt();
      m_isActive = true;
    }
  }

  public void OnLargerBlackheadTouched()
  {
    GameManager.OnLargerPimpleSqueezed();
  }


  // Monobehaviour Events
  public virtual void Awake()
  {
    int count = Random.Range(m_minInnerNodes, m_maxInnerNodes + 1);
    int outerCount = Random.Range(m_minOuterNodes, m_maxOuterNodes + 1);

    m_innerNodesSpawned = count;

    m_totalNodesSpawned = count + outerCount;

    m_clusterNodes = new List<BlackheadClusterNode>();
    //spawn inner nodes
    while (--count > -1)
    {
      Vector3 pos;
      int cycles = 0;
      while (true)
      {
        cycles++;
        // Inner positions are rejection-sampled inside a disc of m_innerSpawnRadius until they
        // clear the spacing check.
        pos = Random.insideUnitCircle * m_innerSpawnRadius;
        if (IsAreaAvailable(transform.position + pos, true))
        {
          m_clusterNodes.Add(Instantiate(m_blackheadNodePrefab, transform.position + pos, Quaternion.identity).GetComponent<BlackheadClusterNode>());
          // Scales the prefab's own scale by 1.2 ± 0.05, so inner nodes are larger than outer ones
          // (0.8 ± 0.1).
          m_clusterNodes[m_clusterNodes.Count - 1].transform.localScale *= m_innerNodeBaseScale + (Random.Range(-m_innerNodeScaleVariance, m_innerNodeScaleVariance));
          m_clusterNodes[m_clusterNodes.Count - 1].transform.parent = transform;
          m_clusterNodes[m_clusterNodes.Count - 1].Initialize(this, false);
          m_clusterNodes[m_clusterNodes.Count - 1].RotateAtRandomValue();
          break;
        }
        // After 101 failed tries this node is skipped, so m_clusterNodes can end up shorter than
        // m_totalNodesSpawned.
        if(cycles>100)
        {
          Debug.Log("Max generation cycles reached");
          break;
        }
      }
    }
    //spawn surrounding nodes;
    while (--outerCount > -1)
    {
      Vector3 pos;
      int cycles = 0;
      while (true)
      {
        cycles++;
        // Find a random point around the area
        // Code adapted from: https://answers.unity.com/questions/1192134/take-a-random-point-on-the-edge-of-a-circle.html
        float angle = -180 + Random.Range(0f, 360f);
        angle = Mathf.Deg2Rad * angle;
        Vector3 circlePos = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        // Outer nodes sit on a ring from 1.5 to 2 times the inner radius, at a uniformly random
        // angle, outside the inner disc.
        pos = transform.position + circlePos * m_innerSpawnRadius * Random.Range(1.5f, 2f);

        if (IsAreaAvailable(pos, false))
        {
          m_clusterNodes.Add(Instantiate(m_blackheadNodePrefab, pos, Quaternion.identity).GetComponent<BlackheadClusterNode>());
          m_clusterNodes[m_clusterNodes.Count - 1].transform.localScale *= m_outerNodeBaseScale + (Random.Range(-m_outerNodeScaleVariance, m_outerNodeScaleVariance));
          m_clusterNodes[m_clusterNodes.Count - 1].transform.parent = transform;
          // Outer nodes start touchable and inner nodes do not, which drives the two-stage flow in
          // OnNodePopped.
          m_clusterNodes[m_clusterNodes.Count - 1].Initialize(this, true);
          m_clusterNodes[m_clusterNodes.Count - 1].RotateAtRandomValue();
          break;
        }
        if (cycles > 100)
        {
          Debug.Log("Max generation cycles reached");
          break;
        }
      }
    }
  }

  public override void RotateAtRandomValue()
  {
    // Not used for main cluster
    return;
  }

  protected bool IsAreaAvailable(Vector3 p_position, bool p_isInner)
  {
    // The candidate is compared with every node placed so far, inner and outer alike. The spacing
    // limit depends only on the kind of candidate.
    foreach (BlackheadClusterNode node in m_clusterNodes)
    {
      if (node != null)
      {
        if (Vector3.Distance(node.transform.position, p_position) <= (p_isInner ? m_innerNodeMinDistance : m_outerNodeMinDistance))
        {
          return false;
        }
      }
    }
    return true;
  }

  public void PlayGoodClusterSFX(float p_timeToPlay)
  {
    // Throttles the sound so that several nodes advancing at once play it a single time. The flag
    // is cleared p_timeToPlay seconds later by ResetIsPlaying.
    if (!m_isPlayingClusterAudio)
    {
      m_isPlayingClusterAudio = true;
      PlayGoodSFX();
      Invoke("ResetIsPlaying", p_timeToPlay);
    }
  }

  private void ResetIsPlaying()
  {
    m_isPlayingClusterAudio = false;
  }

  private void Update()
  {
  }
}
