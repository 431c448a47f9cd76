/*
 * Sets cheek freckle visibility and chooses between a mole and a freckle object, using chance
 * values the caller passes in; nothing is stored between calls.
 */
using UnityEngine;
using DG.Tweening;

public class MPPDistractionController : MonoBehaviour
{
    private static float FRECKLE_SHOW_CHANCE = 50;
    private static float FRECKLE_MIN_OPACITY = 0.3f;
    private static float MOLE_SPAWN_CHANCE = 0.25f;

    [SerializeField]
    private SpriteRenderer[] m_cheekFreckles = null;

    [SerializeField]
    private GameObject m_freckleObject = null;
    public GameObject FreckleObject { get { return m_freckleObject; } }

    [SerializeField]
    private GameObject m_moleObject = null;

    public bool ShowCheekFreckles(float p_chance)
    {
        Debug.Log("DistractionController: Show freckle chance is " + p_chance);
        
        // Above 50 the freckles are hidden at once with a zero-length fade, and false is returned.
        if (p_chance > FRECKLE_SHOW_CHANCE)
        {
            foreach (SpriteRenderer gob in m_cheekFreckles)
            {
                Debug.Log("DistractionController: Setting " + gob.name + " in " + transform.root.name + " to invisible");
                gob.DOFade(0.0f, 0.0f);
            }
            return false;
        }

        // Alpha grows with the chance but never drops below 0.3: 10 gives 0.2, which is raised to
        // 0.3, while 40 gives 0.8.
        float freckleAlpha = Mathf.Max(p_chance / FRECKLE_SHOW_CHANCE, FRECKLE_MIN_OPACITY);
        Debug.Log("DistractionController: Changed cheek freckle opacity to " + freckleAlpha);
        foreach (SpriteRenderer gob in m_cheekFreckles)
        {
            gob.DOFade(freckleAlpha, 0.0f);
        }
        return true;
    }

    public GameObject GetDistractionObject(out bool p_isMole, float p_spawnVal)
    {
        // A value at or below 0.25 picks the mole, so 0.25 gives a mole and 0.26 a freckle.
        p_isMole = p_spawnVal <= MOLE_SPAWN_CHANCE;

        return p_isMole ? m_moleObject : m_freckleObject;
    }
}
