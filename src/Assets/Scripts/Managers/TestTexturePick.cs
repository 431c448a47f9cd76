/*
 * Scatters up to 100 copies of a prefab under this object with random rotation and scale, at least
 * 0.2 units apart, at coordinates from GetSpawnablePixelDataCoordinates. Awake caches the
 * texture's pixels and size and spawns once; the Spawn context menu entry reruns it after
 * destroying the previous copies.
 */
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
		for (int i = 0; i < COUNT_PIMPLE; i++)
		{
			int attempts = 0;
			// Each copy gets up to 100 tries; one that finds no clear spot is dropped, so fewer
			// than 100 may appear.
			while (true)
			{
				Vector2 coordinates = Vector2.zero;
				if (GetSpawnablePixelDataCoordinates(ref coordinates, 0, m_texWidth, 0, m_texHeight))
				{
					// Coordinates become local units at 100 pixels per unit, then world space via
					// this transform.
					Vector2 spawnPos = transform.TransformPoint(GetSpawnPointFromPixelData(coordinates));
					if (IsAreaClearForSpawn(ref m_spawns, ref spawnPos, DIST_ALLOWABLE))
					{
						GameObject spawn = Instantiate(m_spawnable, spawnPos, Quaternion.Euler(0f, 0f, Random.value * 360f), transform);
						spawn.transform.localScale = Vector3.one * Random.Range(0.15f, 0.3f);
						m_spawns.Add(spawn);
						break;
					}
				}
				attempts++;
				if (attempts > CYCLES_MAX)
				{
					break;
				}
			}
		}
	}

	private void RemoveAllSpawns()
	{
		int i = 0;
		while (i < m_spawns.Count)
		{
			Destroy(m_spawns[i]);
			i++;
		}
		m_spawns.Clear();
	}

	/// <summary>
	/// Row-major index to (x, y): with width 512, index 1030 → (6, 2) → (0.06, 0.02).
	/// </summary>
	private Vector2 GetSpawnPointFromPixelData(int p_index)
	{
		return new Vector3(p_index % m_texWidth, p_index / m_texWidth, 0f) * 0.01f;
	}

	private Vector2 GetSpawnPointFromPixelData(Vector2 p_coordinates)
	{
		return p_coordinates * 0.01f;
	}

	/// <summary>
	/// Returns a random index of a pixel with alpha above zero, or -1 after 100 misses.
	/// </summary>
	private int GetSpawnablePixelDataIndex()
	{
		int attempts = 0;
		while (true)
		{
			int index = Random.Range(0, m_pixelDataLength);
			if (m_pixelData[index].a > 0f)
			{
				return index;
			}
			attempts++;
			if (attempts > CYCLES_MAX)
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
