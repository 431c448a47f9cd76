/*
 * Builds a debug panel with one button per spawnable prefab, laid out three per row. Each button
 * passes its prefab's name to the game manager's SpawnDebugPimple. ToggleDebugSpawn shows or hides
 * the panel, and Start must run before any button exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DebugSpawnManager : MonoBehaviour
{
    [SerializeField] protected GameObject m_panel;
    [SerializeField] protected GameObject m_button;
    [SerializeField] protected GameObject[] m_spawnables;
    protected Dictionary<string, GameObject> m_spawnableDirectory;

    protected MPPGameManager m_manager;

    protected float m_xOffset = 80;
    protected float m_yOffset = 60;
    [SerializeField] protected Vector2 m_startSpawnPos;

    public void ToggleDebugSpawn()
    {
        m_panel.SetActive(!m_panel.activeSelf);
    }

    public void OnSpawnPimpleClicked(string p_pimpleName)
    {
        Debug.Log("Spawning " + p_pimpleName);
        m_manager.SpawnDebugPimple(p_pimpleName);
    }

	private void Start()
	{
        m_manager = FindObjectOfType<MPPGameManager>();

        m_spawnableDirectory = new Dictionary<string, GameObject>();

        for (int i = 0; i < m_spawnables.Length; ++i)
        {
            GameObject spawnable = m_spawnables[i];
            // A duplicate name overwrites the dictionary entry, but each prefab still gets its own
            // button.
            m_spawnableDirectory[spawnable.name] = spawnable;

            GameObject obj = Instantiate(m_button, m_panel.transform);

            // Column i % 3 and row i / 3 set the position: i = 4 gives column 1 and row 1, so
            // start plus (80, -60) in panel space.
            Vector2 offsetVector = m_startSpawnPos + Vector2.right * ((i % 3) * m_xOffset);
            Vector2 newSpawnPos = offsetVector + Vector2.down * (Mathf.Floor(i / 3) * m_yOffset);

            obj.GetComponent<RectTransform>().SetPositionAndRotation(m_panel.transform.TransformPoint(newSpawnPos), Quaternion.identity);
            obj.GetComponentInChildren<TextMeshProUGUI>().text = spawnable.name;
            // The lambda captures the per-iteration local, so each button spawns by its own
            // prefab's name.
            obj.GetComponent<Button>().onClick.AddListener(() => 
            {
                OnSpawnPimpleClicked(spawnable.name);
            });
        }
    }

    private void Update()
	{

	}
}
