/*
 * Drives one blackhead inside a BlackheadCluster. Each node keeps its own pinch count and
 * pus-sprite stage, while hurts, neighbour propagation, sound throttling and completion go through
 * the owning cluster. Initialize must run before use, because it sets the cluster, the
 * touchability and the starting progress. A successful squeeze advances the node one stage through
 * IncreasePopProgress and UpdateProgress; on the final stage the node pops and reports back to the
 * cluster.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BlackheadClusterNode : Blackhead
{
  protected BlackheadCluster m_cluster;
  public bool CanBeTouched
  {
    get
    {
      return m_canBeTouched;
    }
    private set
    {
      m_canBeTouched = value;
    }
  }
  /// <summary>
  /// Inner nodes start false and are switched on by ActivateNode. Untouchable nodes are hurt by
  /// squeezes, and their releases are ignored.
  /// </summary>
  public bool m_canBeTouched;
  public bool IsPopped
  {
    get
    {
      return m_pimplePinched;
    }
  }

  public void Initialize(BlackheadCluster p_cluster, bool p_canBeTouched)
  {
    m_cluster = p_cluster;
    if (p_canBeTouched)
    {
      // The integer Random.Range excludes its upper bound, so outer nodes need 2 or 3 pinches.
      m_pinchesReqToPop = Random.Range(2, 4);
    }
    else
    {
      // Inner bhs take 4 to pop for a defined reward
      m_pinchesReqToPop = 4;
    }
    // Progress starts at 1, not 0. An outer node needing 2 pinches therefore pops after a single
    // advance, and an inner node needs three.
    m_popProgress = 1;
    m_canBeTouched = p_canBeTouched;
    m_pus = m_pusSprites[m_popProgress];
    m_initialPusScale = m_pusRoot.transform.localScale;
    m_initialPusRot = m_pusRoot.transform.localEulerAngles.z;
    m_animDuration = 0.2f;
  }

  public void ActivateNode()
  {
    m_canBeTouched = true;
  }

  public override void OnPimplePopFail()
  {
    m_centerCollider.enabled = false;
    m_isActive = false;
  }

  public override void OnPimplePopSuccess()
  {
    m_isActive = false;
    GetComponent<SpriteRenderer>().DOFade(0f, 0.25f);
    // m_pimplePinched must be set before OnNodePopped runs, so the cluster counts this node as
    // popped.
    m_pimplePinched = true;
    m_primaryCollider.enabled = false;
    m_centerCollider.enabled = false;
    MPPInputManager.instance.RemoveReceiver(this);
    // Enabling the kernel's Draggable gives the cluster's GetSqueezablePoint a target after
    // completion.
    m_kernel.GetComponent<Draggable>().enabled = true;
    m_cluster.OnNodePopped(this);
  }

  public override void OnPimpleEngaged()
  {
    if (m_pimplePinched)
    {
      return;
    }
    m_primaryCollider.enabled = true;
    m_centerCollider.enabled = true;
    m_isActive = true;
    MPPInputManager.instance.AddReceiver(this);
  }

  public override void Reset()
  {
    if (!m_pimplePinched)
    {
      m_pusRoot.transform.localScale = m_initialPusScale;
      m_pusRoot.transform.position = transform.TransformPoint(Vector3.zero);
      Vector3 euler = m_pusRoot.transform.localEulerAngles;
      euler.z = m_initialPusRot;
      m_pusRoot.transform.localEulerAngles = euler;
      m_centerCollider.enabled = true;
      m_primaryCollider.enabled = true;
      m_isActive = true;
      m_hurtcount = 0;
      m_popProgress = 1;
      EnablePusForLevel(m_popProgress);
      m_pus = m_pusSprites[1];
      m_pusSprites[m_popProgress].color = Vector4.one;
    }
  }

  public override void OnPimpleDisengaged()
  {
    m_primaryCollider.enabled = false;
    m_centerCollider.enabled = false;
    m_isActive = false;
    MPPInputManager.instance.RemoveReceiver(this);
    if (m_pimplePinched && m_kernel)
    {
      m_kernel.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(DestroySelf);
    }
  }

  public override void Start()
  {
    m_camera = Camera.main;
  }

  public override IEnumerator IncreasePopProgress()
  {
    m_isActive = false;
    yield return m_pus.DOFade(0, m_animDuration * 0.25f).WaitForCompletion();
    m_pus.gameObject.SetActive(false);
    // This checks whether the coming UpdateProgress increment will reach the required count. If
    // so, the final sprite (the last array entry) and the "out" sound are used instead of the next
    // stage sprite.
    bool isComplete = (m_popProgress + 1 == m_pinchesReqToPop);
    if (isComplete)
    {
      m_pus = m_pusSprites[m_pusSprites.Length - 1];
      m_pus.gameObject.SetActive(true);
      m_pus.color = Vector4.one;
      MPPAudioManager.instance.PlayPimpleSFX(PimpleSFX.BlackheadOut);
    }
    else
    {
      m_pus = m_pusSprites[m_popProgress + 1];
      m_pus.gameObject.SetActive(true);
      m_pus.color = Vector4.one;
      MPPAudioManager.instance.PlayPimpleSFX(PimpleSFX.BlackheadMid);
    }
    yield return MoveKernelUp(isComplete);
    yield return new WaitForSeconds(m_animDuration);
    // Progress is counted only after the fade, the kernel move and a pause. Input stays off
    // through m_isActive until then.
    UpdateProgress();
    m_isActive = true;
  }

  public override IEnumerator Hurt()
  {
    m_isActive = false;
    // Hurt is delegated to the cluster, so all nodes share one hurt count. This node is inactive
    // until the cluster's hurt sequence finishes.
    yield return m_cluster.Hurt();
    m_isActive = true;
  }


  public override bool OnTouchesBegan(List<TouchEvent> p_touches)
  {
    if (!m_isActive)
    {
      return true;
    }
    foreach (TouchEvent touch in p_touches)
    {
      // A touch on the centre collider hurts the node and returns false. For an inner node it also
      // reports that the larger blackhead was touched.
      if (m_centerCollider.OverlapPoint(m_camera.ScreenToWorldPoint(touch.TouchPos)))
      {
        if (!m_canBeTouched)       //center one
        {
          m_cluster.OnLargerBlackheadTouched();
        }
        StartCoroutine(Hurt());
        return false;
      }
    }
    if (p_touches.Count == 2)
    {
      if (m_canBeTouched)
      {
        foreach (TouchEvent touch in p_touches)
        {
          if (!m_primaryCollider.OverlapPoint(m_camera.ScreenToWorldPoint(touch.TouchPos)))
          {
            return true;
          }
        }
      }
    }
    return true;
  }

  public override void OnTouchesHeld(List<TouchEvent> p_touches)
  {
    if (!m_isActive)
    {
      return;
    }
    base.OnTouchesHeld(p_touches);
  }

  public override void OnTouchesReleased(List<TouchEvent> p_touches)
  {
    if (!m_isActive || !m_canBeTouched)
    {
      return;
    }
    base.OnTouchesReleased(p_touches);
  }

  // Currently we increase one step regardless of SFX; this gives us opportunity to change this later
  // without major refactoring required. Take this into consideration for future logic.
  public override void UpdateProgress()
  {
    m_cluster.PlayGoodClusterSFX(m_animDuration);
    m_popProgress++;
    m_isActive = true;
    // Equality is checked, not greater-or-equal, so the pop fires only on the exact step that
    // reaches m_pinchesReqToPop.
    if (m_popProgress == m_pinchesReqToPop)
    {
      OnPimplePopSuccess();
    }
  }

  public override void RotateAtRandomValue()
  {
    transform.Rotate(Vector3.forward, Random.Range(-30f, 30f));
  }

  public override void OnSuccessfulSqueeze()
  {
    if (m_canBeTouched)
    {
      // The finger positions go to the cluster first, so aligned neighbours advance along with
      // this node.
      m_cluster.OnNodeSqueezed(this, m_prevTouchLocFinger1, m_prevTouchLocFinger2);
      if (m_popProgress < m_pinchesReqToPop)
      {
        Debug.LogWarning(GetType().Name + ": Success! Squeeze some more");
        m_isPinching = false;
        m_isActive = false;
        StartCoroutine(IncreasePopProgress());
      }
      else
      {
        Debug.LogWarning(GetType().Name + ": Complete!");
      }
    }
    else
    {
      m_isPinching = false;
      StartCoroutine(Hurt());
      m_cluster.OnLargerBlackheadTouched();
    }
  }

  /// <summary>
  /// Neighbour propagation ignores touchability, which lets inner nodes advance before they are
  /// activated.
  /// </summary>
  public void OnNeighborSqueezed()
  {
    StartCoroutine(IncreasePopProgress());
  }
}
