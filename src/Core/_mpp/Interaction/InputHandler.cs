using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public struct TouchEvent {
	//Declarations for struct
	public int TouchID;
	public Vector2 TouchPos;
	/// <summary>
	/// Movement since the previous held update.
	/// </summary>
	public Vector2 DeltaPos;

	//Constructor (default)
	public TouchEvent(int p_touchID, Vector2 p_touchPos, Vector2 p_deltaPosition) {
		this.TouchID = p_touchID;
		this.TouchPos = p_touchPos;
		this.DeltaPos = p_deltaPosition;
	}

	//Constructor (different)
	public TouchEvent(int p_touchID, Vector2 p_touchPos) {
		this.TouchID = p_touchID;
		this.TouchPos = p_touchPos;
		// DeltaPos is the position here, not zero.
		this.DeltaPos = p_touchPos;
	}
}

/// <summary>
/// Subclasses must create m_currentTouches before any lookup.
/// </summary>
public abstract class InputHandler {
	protected MPPInputManager m_manager;
	protected List<TouchEvent> m_currentTouches;

	/// <summary>
	/// Calls appropriate dispatchers depending on new touch, held touch, or released touch
	/// </summary>
	public abstract void OnUpdate();

	protected InputHandler(MPPInputManager p_manager) {
		m_manager = p_manager;
	}

	//*** These are common tasks

	/// <summary>
	/// Check if input handler has a reference to a touch belonging to p_touchIndex in its list
	/// </summary>
	/// <param name="p_touchIndex"></param>
	/// <returns>If currently stored in list of touches</returns>
	public bool HasTouch(ref int p_touchIndex) {
		// Takes a touch ID and returns it replaced by the list index, or -1.
		p_touchIndex = IndexOfTouch(p_touchIndex);
		return (p_touchIndex != -1);
	}


	/*************************************************************************
	 * Return the index of a TOUCH, given a touch ID. Return -1 on error.
	 * 
	 * return:	the index of the touch, or -1 if the touch is null/not found
	 ************************************************************************/
	public short IndexOfTouch(int p_touchID) {
		// Starts at -1 so the pre-increment checks index 0 first.
		short i = -1;
		while((i += 1) < m_currentTouches.Count) {
			if(m_currentTouches[i].TouchID == p_touchID) {
				return i;
			}
		}

		return -1;
	}
}
