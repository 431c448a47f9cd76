/*
 * Polls Input.touches each frame and keeps m_currentTouches, one TouchEvent per tracked finger, in
 * step with them. When anything changed, it first sends released touches and removes them, then
 * sends newly added touches, and finally sends the whole current list as held, all through the
 * MPPInputManager it was built with. Touches over UI are skipped unless they are ending.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchInputHandler : InputHandler {
    private List<TouchEvent> m_releasedTouches = new List<TouchEvent>();

    private bool m_hasChange;
    private int m_touchIndex;
    /// <summary>
    /// Input.touchCount as of the last frame with a change, used to spot and slice out new touches.
    /// </summary>
    private int m_touchCount;

    public TouchInputHandler(MPPInputManager p_manager) : base(p_manager) {
        m_currentTouches = new List<TouchEvent>();
        m_releasedTouches = new List<TouchEvent>();
        Input.multiTouchEnabled = true;
    }

    public override void OnUpdate() {
        CheckTouches();
    }

    public void CheckTouches() {
        m_hasChange = false;
        if (m_touchCount != Input.touchCount) {
            m_hasChange = true;
        }
        Touch[] touches = Input.touches;
        for (short i = 0; i < touches.Length; i++) {

            m_touchIndex = touches[i].fingerId;
            
            //disable touches located on UI (a lifted or cancelled touch is still released)
            if(touches[i].phase != TouchPhase.Ended && touches[i].phase != TouchPhase.Canceled && EventSystem.current.IsPointerOverGameObject(touches[i].fingerId)) {
                Debug.LogWarning("Touched a UI object! Input ignored.");
                continue;
            }

            if (touches[i].phase == TouchPhase.Began) {
                if (HasTouch(ref m_touchIndex)) { //touch ID already exists in current touches
                    m_currentTouches[m_touchIndex] = new TouchEvent(m_touchIndex, touches[i].position, touches[i].deltaPosition);
                }  
                else {
                    m_currentTouches.Add(new TouchEvent(touches[i].fingerId, touches[i].position, touches[i].deltaPosition));
                }
            } 
            else if (touches[i].phase == TouchPhase.Moved || touches[i].phase == TouchPhase.Stationary) { //this finger is dragging or held in place
                int currentTouchIndex = IndexOfTouch(m_touchIndex);

                // A finger that is not tracked, such as one that began over UI, is logged and
                // skipped.
                if (currentTouchIndex >= m_currentTouches.Count || currentTouchIndex < 0) {
                    Debug.Log("Touch ID error : " + currentTouchIndex);
                } 
                else {
                    // A moved or stationary finger marks a change, so held touches are dispatched
                    // every frame while any tracked finger is down.
                    m_hasChange = true;
                    m_touchIndex = currentTouchIndex;
                    TouchEvent t = m_currentTouches[m_touchIndex];
                    t.TouchPos = touches[i].position;
                    t.DeltaPos = touches[i].deltaPosition;
                    m_currentTouches[m_touchIndex] = t;
                }
            } 
            else if (touches[i].phase == TouchPhase.Ended || touches[i].phase == TouchPhase.Canceled) { //this finger was lifted off screen (or the system cancelled its touch)
                int currentTouchIndex = IndexOfTouch(m_touchIndex);

                if (currentTouchIndex >= m_currentTouches.Count || currentTouchIndex < 0) {
                    continue;
                } 

                m_hasChange = true;

                TouchEvent t = m_currentTouches[currentTouchIndex];
                t.TouchPos = touches[i].position;
                t.DeltaPos = touches[i].deltaPosition;

                // Released touches carry their final position and are removed only after dispatch,
                // so receivers still see them.
                m_releasedTouches.Add(t);
            }
        }
        if (m_hasChange) {
            if (m_releasedTouches.Count > 0) {
                m_manager.DispatchReleasedTouches(m_releasedTouches);
                foreach(TouchEvent t in m_releasedTouches) {
                    m_currentTouches.RemoveAt(IndexOfTouch(t.TouchID));
                }
                m_releasedTouches.Clear();
            }
            if (Input.touchCount > m_touchCount) {
                // New touches are taken from the end of the list: with 1 touch before and 2 now,
                // GetRange(1, 1) sends only the second. Nothing is sent if the tracked count
                // differs from Input.touchCount.
                if (m_currentTouches.Count == Input.touchCount) {
                    m_manager.DispatchNewTouches(m_currentTouches.GetRange(m_touchCount, Input.touchCount - m_touchCount));
                }
            }

            m_touchCount = Input.touchCount;

            if (m_currentTouches.Count > 0) {
                m_manager.DispatchHeldTouches(m_currentTouches);
            }
        }
    }
}
