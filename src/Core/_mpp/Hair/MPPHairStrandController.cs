using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Strand with two rest positions (0 lower, 1 upper). A swipe toward the other position tweens the
/// IK target there.
/// </summary>
public class MPPHairStrandController: MonoBehaviour, ITouchReceiver {
    
    /// <summary>
    /// World units the touch must travel from its first held point. Being const, it is fixed at
    /// compile time.
    /// </summary>
    [SerializeField] protected const float MIN_SWIPE_DISTANCE = 0.75f;
        
    protected bool m_hasBeenSwiped;
    
    protected bool m_hasFirstTouch;
    
    protected int m_currentStrandPos; // 0 is lower

    [SerializeField] protected GameObject m_ikTarget;
    
    [SerializeField] protected Vector2[] m_strandPositions;
    
    [SerializeField] protected Camera m_camera;
    
    [SerializeField] protected MPPHairStrandCollider[] m_colliders;
    
    // init touch pos, for swipe measurement
    protected Vector2 m_initTouchLocation;

    // pointer
    protected MPPGameManager GameManager;

    #region Public properties

    public int CurrentStrandPos {
        get { return m_currentStrandPos; }
    }

    #endregion
    
    /// <summary>
    /// Registers for touches only while engaged. Every release disengages again.
    /// </summary>
    public void OnStrandEngage() {
        MPPInputManager.instance.AddReceiver(this);
        GameManager.OnHairEngaged();
    }

    public void OnStrandDisengage() {
        MPPInputManager.instance.RemoveReceiver(this);
        GameManager.OnHairDisengaged();
    }    

    #region ITouchReceiver

    /// <summary>
    /// Doesn't care events, already set to receiver on release
    /// </summary>
    public bool OnTouchesBegan(List<TouchEvent> p_touches) {
        return true;
    }

    public void OnTouchesHeld(List<TouchEvent> p_touches) {
        // Only the first touch counts, and one swipe per hold.
        if (!m_hasBeenSwiped) {
            // swiping around
            Vector2 currTouchPos = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            if (!m_hasFirstTouch) {
                m_initTouchLocation = currTouchPos;
                m_hasFirstTouch = true;
            }

            if (m_hasFirstTouch) {
                // touches made continuously, currently in stage, refresh control variables
                var swipeDist = Vector2.Distance(currTouchPos, m_initTouchLocation);
                // (pos + 1) % 2 is the opposite position. A swipe fires once the touch has moved
                // over 0.75 units and is nearer that position than the start was: from 2 units
                // away to 1.5 after moving 0.8 triggers.
                var currTouchLength = Vector2.Distance(currTouchPos,
                    transform.TransformPoint(m_strandPositions[(m_currentStrandPos + 1) % 2]));
                var lenDiff = Vector2.Distance(
                    transform.TransformPoint(m_strandPositions[(m_currentStrandPos + 1) % 2]),
                    m_initTouchLocation);

                // is touching swipe toward opposite way
                if (swipeDist > MIN_SWIPE_DISTANCE && currTouchLength < lenDiff) {
                    SwipeStrand();
                }
            }
        }
    }

    /// <summary>
    /// Resetting both flags lets the next hold swipe again.
    /// </summary>
    public void OnTouchesReleased(List<TouchEvent> p_touches) {
        // reset
        m_hasFirstTouch = false;

        // so somehow kinematically slow touch hold motif doesn't trigger
        m_hasBeenSwiped = false;

        OnStrandDisengage();
    }

    #endregion

    #region MonoBehavior Hooks

    private void Start() {
        m_camera = Camera.main;
        m_colliders = GetComponentsInChildren<MPPHairStrandCollider>();
        
        // Collider i belongs to strand position i, and only position 0's starts active. A strand
        // with one collider keeps it always.
        if (m_colliders.Length > 1) {
            m_colliders[1].gameObject.SetActive(false);
        }
    }

    #endregion

    #region Public methods

    public void SwipeStrand() {
        // play Swipe hair sfx
        MPPAudioManager.instance.PlayVoiceSFX(VoiceSFX.HairSwipe);
        
        // prevent hold motif from triggering again
        m_hasBeenSwiped = true;

        // Easing follows the position being left: leaving 0 uses OutSine, leaving 1 overshoots
        // with OutBack.
        Ease easing = m_currentStrandPos == 0 ? Ease.OutSine : Ease.OutBack;

        // toggle off current collider, toggle on opposite one (wrap around index)
        // don't do anything if not exists. For bangs and head
        if (m_colliders.Length > 1) {
            // No collider is active during the 0.5-second tween. The new one switches on when the
            // tween completes.
            m_colliders[m_currentStrandPos].gameObject.SetActive(false);
        }

        m_currentStrandPos = (m_currentStrandPos + 1) % 2;

        // tween towards that pos, turn on collider after tween done
        m_ikTarget.transform.DOLocalMove(m_strandPositions[m_currentStrandPos], 0.5f, false)
            .SetEase(easing)
            .OnComplete(() => {
                if (m_colliders.Length > 1) {
                    m_colliders[m_currentStrandPos].gameObject.SetActive(true);
                }
            });
    }
    
    public void ToggleColliders(bool p_toggleVal) {
        foreach (var strand in m_colliders) {
            strand.ToggleCollider(p_toggleVal);
        }
    }

    public void SetGameManager(MPPGameManager p_manager) {
        GameManager = p_manager;
    }

    #endregion
}
