using Anima2D;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Container to hold all hair parts and recolor them (to vary for adults)
/// </summary>
public class MPPHairColorer: MonoBehaviour {
    
    [SerializeField] private Color m_hairColor;

    [SerializeField] private SpriteRenderer[] m_brows;

    private List<SpriteRenderer> m_staticHairs;
    private List<SpriteMeshInstance> m_movableHairStrands;

    /// <summary>
    /// Targets are gathered once. Besides the brows, each direct child adds its SpriteRenderer, or
    /// failing that the first SpriteMeshInstance in its subtree, never both.
    /// </summary>
    private void Awake() {
        m_staticHairs = new List<SpriteRenderer>(m_brows);
        m_movableHairStrands = new List<SpriteMeshInstance>();

        SpriteRenderer sr;
        SpriteMeshInstance smi;
        foreach (Transform c in transform) {
            // The assignment converts to bool through Unity's object test, so the branch runs only
            // when the component exists.
            if (sr = c.GetComponent<SpriteRenderer>()) {
                m_staticHairs.Add(sr);
            }
            else if (smi = c.GetComponentInChildren<SpriteMeshInstance>()) {
                m_movableHairStrands.Add(smi);
            }
        }
    }

    #region Public api

    /// <summary>
    /// (Un)color all hair parts with given color.
    /// </summary>
    /// <param name="p_hairColor">preset hair color</param>
    public void ColorHairs(Color p_hairColor) {
        // Requires Awake to have run, since the lists are built there.
        m_hairColor = p_hairColor;
        foreach (var staticHair in m_staticHairs) {
            staticHair.color = m_hairColor;
        }

        foreach (var movableHair in m_movableHairStrands) {
            movableHair.color = m_hairColor;
        }
    }
    #endregion
}
