/*
 * Lets the player drag a sprite with one touch and throw it. Held positions move it directly, and
 * release turns recent movement into a velocity that decays each frame. The sprite fades, and is
 * destroyed, as it moves away from the screen center. It registers with MPPInputManager in
 * OnEnable and unregisters in OnDisable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Draggable : MonoBehaviour, ITouchReceiver {
	protected bool m_isDragging;
	protected Collider2D m_collider;
	protected Queue<Vector2> m_lastPositions;
	protected Vector2 m_centerPos;

	[SerializeField]
	protected float m_decelFactor = 0.9f;

	protected SpriteRenderer m_sprite;
	protected Camera m_mainCam;
	protected Color m_color;
	protected float m_xVel, m_yVel;
	protected bool m_updateAlpha;

	protected int m_touchID = -1;
	protected float m_throwThreshold = 1.0f;
	protected int m_maxExtrapSteps = 5;
	protected float m_deletionRadius = 100f;
	protected float m_screenEdgePctg = 1f;

	public bool OnTouchesBegan(List<TouchEvent> p_touches) {
		// Touches are only taken at ZoomLevel.Third; false is returned only when a drag starts.
		if(m_mainCam.GetComponent<MPPCameraManager>().CurrentZoom != ZoomLevel.Third) {
			return true;
		}
		
		if(!m_isDragging) {
			TouchEvent _t = p_touches[0];
			Vector3 _v3 = Camera.main.ScreenToWorldPoint(_t.TouchPos);
			
			if(m_collider.OverlapPoint(_v3) && !EventSystem.current.IsPointerOverGameObject(_t.TouchID)){
				m_touchID = _t.TouchID;
				Debug.Log("Draggable OnTouchesBegan");

				m_lastPositions.Clear();
				m_xVel = m_yVel = 0;

				m_isDragging = true;
				
				// The sorting order is raised while dragging and lowered again on release.
				m_sprite.sortingOrder++;

				return false;
			}			
		}
		return true;
	}

	public void OnTouchesHeld(List<TouchEvent> p_touches) {
		if(m_isDragging) {
			foreach(TouchEvent _t in p_touches){
				if(_t.TouchID != m_touchID){continue;}

				Vector3 _v3 = m_mainCam.ScreenToWorldPoint(_t.TouchPos);
				_v3.z = transform.position.z;

				m_lastPositions.Enqueue(_v3);
				// Keeps at most the last m_maxExtrapSteps (5) positions for the throw velocity.
				if(m_lastPositions.Count > m_maxExtrapSteps) {
						m_lastPositions.Dequeue();
				}

				transform.position = _v3;

				UpdateAlpha();
			}
		}
	}

	protected void UpdateAlpha() {
		// Distance is in screen pixels. Example: a 1000-pixel-high screen gives a radius of 400; a
		// sprite 300 pixels from center gets alpha 0.25, and 400 or more destroys it.
		float alpha = Vector3.Distance(m_mainCam.WorldToScreenPoint(transform.position), m_centerPos);
		alpha = 1 - alpha/m_deletionRadius;

		if(alpha <= m_screenEdgePctg) {
			alpha /= m_screenEdgePctg;
		}
		else {
			alpha = 1.0f;
		}

		if(alpha <= 0) {
			Destroy(this.gameObject);
		}
		else if(m_updateAlpha) {
			m_color.a = alpha;
			m_sprite.color = m_color;
		}
	}

	public void Update() {
		if(!m_isDragging) {
			if(Mathf.Abs(m_xVel) > Mathf.Epsilon || Mathf.Abs(m_yVel) > Mathf.Epsilon) {
				// Velocity is per frame, not scaled by time, and shrinks by m_decelFactor each
				// frame.
				transform.position += Vector3.right*m_xVel + Vector3.up*m_yVel;

				m_xVel *= m_decelFactor;
				m_yVel *= m_decelFactor;

				UpdateAlpha();
			}
		}
	}

	public void OnTouchesReleased(List<TouchEvent> p_touches) {
		Debug.Log("Draggable OnTouchesReleased");
		if(m_isDragging) {
			m_isDragging = false;
			
			m_sprite.sortingOrder--;

			int pos_count = m_lastPositions.Count;

			if(pos_count > 1) {
				Vector2 pos = m_lastPositions.Dequeue();
				int i=0;
				// Summing the deltas of consecutive positions gives last minus first. Dividing by
				// half the count turns 5 positions spanning 4 units into 1.6 units per frame.
				while((i += 1) < pos_count) {
					Vector2 prevPos = pos;
					pos = m_lastPositions.Dequeue();

					m_xVel += pos.x - prevPos.x;
					m_yVel += pos.y - prevPos.y;
				}

				m_xVel /= (pos_count*0.5f);
				m_yVel /= (pos_count*0.5f);
			}

			m_touchID = -1;
		}
	}

	public void OnEnable() {
		Debug.Log("Draggable Start");
		m_lastPositions = new Queue<Vector2>();
		m_collider = GetComponent<Collider2D>();

		if(m_collider == null)
			m_collider = gameObject.AddComponent<BoxCollider2D>();

		m_mainCam = Camera.main;
		// The fade radius and center are taken from the camera when enabled.
		m_deletionRadius = m_mainCam.scaledPixelHeight * 0.4f;
		m_centerPos = new Vector2(m_mainCam.scaledPixelWidth * 0.5f, m_mainCam.scaledPixelHeight * 0.5f);

		m_sprite = GetComponent<SpriteRenderer>();
		if(m_sprite != null){
			m_color = m_sprite.color;
		}
		
		MPPInputManager.instance.AddReceiver(this);
	}

	public void OnDisable() {
		Debug.Log("Draggable OnDisable");
		MPPInputManager.instance.RemoveReceiver(this);
	}
}
