/*
 * Wraps a strand's 2D collider and exposes the strand controller it belongs to.
 */
using UnityEngine;

public class MPPHairStrandCollider: MonoBehaviour {
    
    [SerializeField] protected MPPHairStrandController m_controller;
    
    protected Collider2D m_collider;

    #region Public properties

    public MPPHairStrandController GetController {
        get { return m_controller; }
    }

    #endregion

    #region MonoBehavior hooks

    private void Start() {
        m_collider = GetComponent<Collider2D>();
    }

    #endregion

    #region Public api

    /// <summary>
    /// m_collider is fetched in Start, so it is unset if this is called before Start has run.
    /// </summary>
    public void ToggleCollider(bool p_toggleVal) {
        m_collider.enabled = p_toggleVal;
    }

    #endregion
}
