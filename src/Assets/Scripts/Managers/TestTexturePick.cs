using System.Collections.Generic;
using UnityEngine;

public partial class TestTexturePick : MonoBehaviour
{
	[SerializeField]
	private Texture2D m_texture;

	[SerializeField]
	private GameObject m_spawnable;

	private List<GameObject> m_spawns = new List<GameObject>();

	private Color[] m_pixelData;

	private int m_pixelDataLength;

	private const int COUNT_PIMPLE = 100;

	private const float DIST_ALLOWABLE = 0.2f;

	private int m_texWidth;

	private int m_texHeight;

	private const int CYCLES_MAX = 99;

	private void Awake()
	{
		m_pixelData = m_texture.GetPixels();
		m_pixelDataLength = m_pixelData.Length;
		m_texWidth = m_texture.width;
		m_texHeight = m_texture.height;
		SpawnArea();
	}

	[ContextMenu("Spawn")]
	private void SpawnArea()
	{
		RemoveAllSpawns();
		for (int i = 0; i < 100; i++)
		{
			int num = 0;
			while (true)
			{
				Vector2 p_coordinates = Vector2.zero;
				if (GetSpawnablePixelDataCoordinates(ref p_coordinates, 0, m_texWidth, 0, m_texHeight))
				{
					Vector2 p_pos = base.transform.TransformPoint(GetSpawnPointFromPixelData(p_coordinates));
					if (IsAreaClearForSpawn(ref m_spawns, ref p_pos, 0.2f))
					{
						GameObject gameObject = Object.Instantiate(m_spawnable, p_pos, Quaternion.Euler(0f, 0f, Random.value * 360f), base.transform);
						gameObject.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.15f, 0.3f);
						m_spawns.Add(gameObject);
						break;
					}
				}
				num++;
				if (num > 99)
				{
					break;
				}
			}
		}
	}

	private void RemoveAllSpawns()
	{
		int num = 0;
		while (num < m_spawns.Count)
		{
			UnityEngine.Object.Destroy(m_spawns[num]);
			num++;
		}
		m_spawns.Clear();
	}

	private Vector2 GetSpawnPointFromPixelData(int p_index)
	{
		return new Vector3(p_index % m_texWidth, p_index / m_texWidth, 0f) * 0.01f;
	}

	private Vector2 GetSpawnPointFromPixelData(Vector2 p_coordinates)
	{
		return p_coordinates * 0.01f;
	}

	private int GetSpawnablePixelDataIndex()
	{
		int num = 0;
		while (true)
		{
			int num2 = UnityEngine.Random.Range(0, m_pixelDataLength);
			if (m_pixelData[num2].a > 0f)
			{
				return num2;
			}
			num++;
			if (num > 99)
			{
				break;
			}
		}
		return -1;
	}

	private bool IsAreaClearForSpawn(ref List<GameObject> p_list, ref Vector2 p_pos, float p_allowedDist)
	{
		for (int i = 0; i < p_list.Count; i++)
		{
			if (Vector2.Distance(p_list[i].transform.position, p_pos) < p_allowedDist)
			{
				return false;
			}
		}
		return true;
	}
}
