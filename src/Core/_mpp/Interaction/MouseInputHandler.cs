/*
 * Turns the left mouse button into a single touch with ID -1 for MPPInputManager, dispatching new,
 * held and released touch lists each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseInputHandler : InputHandler {
	private bool m_hasChange;
	private int m_touchIndex;

	public MouseInputHandler(MPPInputManager p_manager) :base(p_manager) {
		Debug.Log("Initializing MouseInputHandler");
		m_currentTouches = new List<TouchEvent>();
	}

	public override void OnUpdate() {
		// Input over a UI object is ignored except on a button-up frame, so releases still arrive.
		if(!Input.GetMouseButtonUp(0) && EventSystem.current.IsPointerOverGameObject(-1)) {
			Debug.LogWarning("Touched a UI object! Input ignored.");
			return;
		}
		
		// Release runs first, so a released touch is removed before the held pass. A new press is
		// dispatched as new and then as held in the same frame.
		CheckReleasedInput();
		CheckNewInput();
		CheckHeldInput();
	}

	public void CheckNewInput() {
		m_hasChange = false;

		if(Input.GetMouseButtonDown(0)) {
			m_hasChange = true;

			m_touchIndex = -1;
			// Looking up ID -1 replaces any existing mouse touch, so the list holds at most one
			// entry.
			if(HasTouch(ref m_touchIndex)) {
				m_currentTouches[m_touchIndex] = new TouchEvent(-1, Input.mousePosition);
			}
			else {
				m_currentTouches.Add(new TouchEvent(-1, Input.mousePosition));
			}
		}

		if(m_hasChange) {
			m_manager.DispatchNewTouches(m_currentTouches);
		}
	}

	public void CheckHeldInput() {
		if(m_currentTouches.Count > 0) {
			short i = -1;
			while((i += 1) < m_currentTouches.Count) {
				// DeltaPos is the move since the previous frame; on the press frame it is zero.
				m_currentTouches[i] = new TouchEvent(m_currentTouches[i].TouchID, Input.mousePosition, new Vector2(Input.mousePosition.x, Input.mousePosition.y) - m_currentTouches[i].TouchPos);
			}

			m_manager.DispatchHeldTouches(m_currentTouches);
		}
	}

	public void CheckReleasedInput() {
		m_hasChange = false;

		List<TouchEvent> touchesReleased = new List<TouchEvent>();

		if(Input.GetMouseButtonUp(0)) {
			m_touchIndex = IndexOfTouch(-1);

			if(m_touchIndex != -1) {
				m_hasChange = true;
				touchesReleased.Add(m_currentTouches[m_touchIndex]);
				m_currentTouches.RemoveAt(m_touchIndex);
			}
		}
		if(m_hasChange) {
			m_manager.DispatchReleasedTouches(touchesReleased);
		}
	}
}
