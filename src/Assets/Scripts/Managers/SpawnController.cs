/*
 * Places base pimples, their semi-transparent twins on neighbouring views, mega pimples and
 * distractions on the head's view roots, using each level's per-view spawn points.
 * SpawnPimplesForLevel stores the level and roots and resets the per-view used-point lists, which
 * SpawnDistractionsForFace, ToggleFaceColliders and SpawnMegaPimpleUsingSpawnPoints then read. A
 * base pimple on the front or a side view may get a twin, found by a linecast against the other
 * view's face colliders, which are switched on only around that cast. Placements are checked by
 * IsAreaClearForSpawn against tracked pimples and distractions, so spawn order decides who gets
 * contested spots.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SpawnController
{
	/// <summary>
	/// Base pimples placed from spawn points only; twins and megas are never added, so they neither
	/// block later spawns nor count toward the total.
	/// </summary>
	private List<PimpleImpl> m_spawns = new List<PimpleImpl>();
	private List<Transform> m_distractions = new List<Transform>();
	protected int m_faceMask;
	/// <summary>
	/// Fraction of the base pimple's local x carried over to its twin: 0.15 toward the front view,
	/// 0.3 toward a side view (0.198 on the neck).
	/// </summary>
	protected float m_linkedPimpleFrontPosScaleFactor = 0.15f;
	protected float m_linkedPimpleSidePosScaleFactor = 0.3f;
	/// <summary>
	/// A front-view base needs local x beyond ±2 (±5 on the neck) to get a side twin.
	/// </summary>
	protected float m_linkedPimpleFrontMinSpawnRange = 2f;
	/// <summary>
	/// Side-view bases get a front twin only when local x is at or below -4, or at or below -1.33
	/// on the neck.
	/// </summary>
	protected float m_linkedPimpleSideMaxSpawnRange = -4f;
	protected float m_linkedNeckPimpleSideMaxSpawnRange = -1.33f;
	protected float m_linkedPimpleMinAlpha = 0.25f;
	protected float m_faceWidth = 10.24f;
	protected float m_linkedPimpleRotateAroundDistance = 7f;
	/// <summary>
	/// Local y below which a base pimple counts as on the neck.
	/// </summary>
	protected float m_neckStartY = -13.5f;
	/// <summary>
	/// Spawns stop after 100 failed random tries, when the attempt count exceeds 99.
	/// </summary>
	private const int CYCLES_MAX = 99;
	protected int[] m_spawnPointCount = new int[4] { 100, 120, 100, 80 };
	private const int MOLE_MAX = 3;
	protected int m_totalSpawned;
	protected int m_moleCount;
	protected int m_preLevel6MegaIndex;
	protected Stack<int> m_megaSpawnIndices;
	protected LevelData m_currentLevel;
	protected MPPCameraViewController m_viewController;
	protected MPPGameManager m_manager;
	protected Dictionary<int, List<PimpleData>> m_spawnProbabilityMap;
	protected Dictionary<HeadView, GameObject> m_viewRoots;
	protected Dictionary<HeadView, Color32[]> m_pixelDataMap;
	protected Dictionary<HeadView, List<Vector2>> m_posDataMap;
	/// <summary>
	/// Per view, spawn point indices already taken by a pimple or distraction; later pimple and
	/// distraction placement skips them.
	/// </summary>
	protected Dictionary<HeadView, List<int>> m_usedSpawnPointMap;

	public SpawnController(MPPCameraViewController p_viewController, MPPGameManager p_manager)
	{
		m_faceMask = LayerMask.GetMask("Face");
		m_viewController = p_viewController;
		m_manager = p_manager;
		m_megaSpawnIndices = new Stack<int>();
	}

	/// <summary>
	/// Allocates only the lookup maps; SpawnPimplesForLevel replaces them, and this form leaves the
	/// manager, view controller and face mask unset.
	/// </summary>
	public SpawnController()
	{
		m_spawnProbabilityMap = new Dictionary<int, List<PimpleData>>();
		m_pixelDataMap = new Dictionary<HeadView, Color32[]>();
		m_usedSpawnPointMap = new Dictionary<HeadView, List<int>>();
	}

	/// <summary>
	/// Drops references only; the GameObjects stay in the scene. Nothing else here empties these
	/// lists, so old entries keep blocking clearance checks and counting in the total until this
	/// runs.
	/// </summary>
	public void ClearSpawns()
	{
		m_spawns.Clear();
		m_distractions.Clear();
	}

	public int GetTotalSpawned()
	{
		return m_totalSpawned;
	}

	/// <summary>
	/// p_isPastLevel5 false spawns each type's fixed SpawnCount; true spawns SpawnAmountSubsequent
	/// weighted random picks.
	/// </summary>
	public void SpawnPimplesForLevel(LevelData p_currentLevel, Dictionary<HeadView, GameObject> p_viewRoots, bool p_isPastLevel5)
	{
		m_viewRoots = p_viewRoots;
		m_currentLevel = p_currentLevel;
		m_spawnProbabilityMap = new Dictionary<int, List<PimpleData>>();
		m_pixelDataMap = new Dictionary<HeadView, Color32[]>();
		m_usedSpawnPointMap = new Dictionary<HeadView, List<int>>();
		// Every view root gets an empty used-point list; a view with no root would throw
		// KeyNotFoundException on later lookups.
		foreach (HeadView key in m_viewRoots.Keys)
		{
			m_usedSpawnPointMap.Add(key, new List<int>());
		}
		if (!p_isPastLevel5)
		{
			m_preLevel6MegaIndex = -1;
			int frontSpawnsLeft = 0;
			// On level 0 the first four spawns are forced onto the front view; the rest pick a
			// random view.
			if (m_manager.CurrentLevel == 0)
			{
				frontSpawnsLeft = 4;
			}
			for (short dataIndex = -1; ++dataIndex < m_currentLevel.Batch.PimpleData.Length; )
			{
				PimpleData pimpleData = m_currentLevel.Batch.PimpleData[dataIndex];
				for (short spawnIndex = -1; ++spawnIndex < pimpleData.SpawnCount; )
				{
					Debug.Log("Prelevel 6: Spawning " + pimpleData.PimpleType + "#" + (spawnIndex + 1) + "/" + pimpleData.SpawnCount);
					if (frontSpawnsLeft > 0)
					{
						SpawnPimpleOfTypeUsingSpawnPoints(pimpleData, HeadView.Front);
						frontSpawnsLeft--;
					}
					else
					{
						SpawnPimpleOfTypeUsingSpawnPoints(pimpleData);
					}
				}
			}
			// Failed spawns return null and add nothing, so this counts successful base pimples,
			// plus anything still in m_spawns from before, plus the mega amount.
			m_totalSpawned = m_spawns.Count + m_currentLevel.Batch.MegaSpawnAmount;
		}
		else
		{
			for (short dataIndex = -1; ++dataIndex < m_currentLevel.Batch.PimpleData.Length; )
			{
				int spawnChance = m_currentLevel.Batch.PimpleData[dataIndex].SpawnChance;
				if (m_spawnProbabilityMap.ContainsKey(spawnChance))
				{
					m_spawnProbabilityMap[spawnChance].Add(m_currentLevel.Batch.PimpleData[dataIndex]);
					continue;
				}
				m_spawnProbabilityMap[spawnChance] = new List<PimpleData>();
				m_spawnProbabilityMap[spawnChance].Add(m_currentLevel.Batch.PimpleData[dataIndex]);
			}
			Debug.Log("Spawning " + m_currentLevel.Batch.SpawnAmountSubsequent + " pimples");
			List<int> spawnChances = new List<int>(m_spawnProbabilityMap.Keys);
			spawnChances.Sort();
			for (short spawnIndex = -1; ++spawnIndex < m_currentLevel.Batch.SpawnAmountSubsequent; )
			{
				// The roll is an int in [0, highest chance). Walking the sorted chances, the first
				// one greater than the roll wins, and the highest catches the rest, so chances act
				// as cumulative bounds. Example with 10, 30, 100: roll 5 → 10 bucket, 25 → 30, 50
				// → 100; a random type in that bucket is spawned.
				int roll = UnityEngine.Random.Range(0, spawnChances[spawnChances.Count - 1]);
				for (short chanceIndex = -1; ++chanceIndex < spawnChances.Count; )
				{
					if (roll >= spawnChances[chanceIndex] && chanceIndex != spawnChances.Count - 1)
					{
						continue;
					}
					SpawnPimpleOfTypeUsingSpawnPoints(m_spawnProbabilityMap[spawnChances[chanceIndex]][UnityEngine.Random.Range(0, m_spawnProbabilityMap[spawnChances[chanceIndex]].Count)]);
					break;
				}
			}
			m_totalSpawned = m_spawns.Count + m_currentLevel.Batch.MegaSpawnAmountSubsequent;
		}
		Debug.Log("MPPSpawnController: " + m_spawns.Count + " total pimples spawned.");
	}

	/// <summary>
	/// Walks every spawn point of the view in order, skipping used ones and ones within 0.5 of a
	/// tracked pimple or distraction; each remaining point has a 5% chance (roll ≤ 5 of 0–100) of a
	/// distraction. Moles are possible only from level 2 while fewer than three exist; otherwise a
	/// freckle is used.
	/// </summary>
	public void SpawnDistractionsForFace(HeadView p_view, GameObject p_face, MPPDistractionController p_distController)
	{
		Debug.Log("SpawnController: Spawn distractions for " + p_view + " on face " + p_face);
		// Spawnable areas are indexed by HeadView value minus one.
		Vector2[] spawnPoints = m_currentLevel.SpawnableAreas[(int)(p_view - 1)].SpawnPoints;
		for (int i = 0; i < spawnPoints.Length; i++)
		{
			if (m_usedSpawnPointMap[p_view].Contains(i))
			{
				continue;
			}
			Vector2 spawnPoint = spawnPoints[i];
			if (!IsAreaClearForSpawn(m_spawns, spawnPoint, 0.5f))
			{
				continue;
			}
			float roll = UnityEngine.Random.Range(0f, 100f);
			if (roll <= 5f)
			{
				bool isMole = false;
				GameObject distractionPrefab;
				if (m_moleCount < MOLE_MAX && m_manager.CurrentLevel >= 2)
				{
					// The roll (0–5) is passed on; the distraction controller decides the object
					// and whether it is a mole.
					distractionPrefab = p_distController.GetDistractionObject(out isMole, roll);
					if (isMole)
					{
						m_moleCount++;
					}
				}
				else
				{
					distractionPrefab = p_distController.FreckleObject;
				}
				Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.forward);
				m_usedSpawnPointMap[p_view].Add(i);
				SpawnDistractionAtView(distractionPrefab, spawnPoint, rotation, p_face, isMole);
			}
		}
	}

	public void ResetMoleCount()
	{
		m_moleCount = 0;
	}

	public void ToggleFaceColliders(bool p_active)
	{
		for (short i = -1; ++i < m_currentLevel.SpawnableAreas.Length; )
		{
			PimpleSpawnArea pimpleSpawnArea = m_currentLevel.SpawnableAreas[i];
			ToggleFaceEdgeCollider(p_active, m_viewRoots[pimpleSpawnArea.SpawnableView]);
		}
	}

	/// <summary>
	/// true enables child edge colliders, disables the root's box collider and activates the root;
	/// false reverses all three, hiding the root. The linked-pimple builders call it with true
	/// before their linecast and with false on each exit after it.
	/// </summary>
	protected void ToggleFaceEdgeCollider(bool p_active, GameObject p_object)
	{
		p_object.GetComponent<BoxCollider2D>().enabled = !p_active;
		EdgeCollider2D[] edgeColliders = p_object.GetComponentsInChildren<EdgeCollider2D>();
		for (short i = -1; ++i < edgeColliders.Length; )
		{
			edgeColliders[i].enabled = p_active;
		}
		p_object.SetActive(p_active);
	}

	/// <summary>
	/// Loads Prefabs/Pimples/&lt;name&gt; from Resources and spawns it through the normal
	/// spawn-point path on the current view (front if none), marked not poppable. It is tracked and
	/// its point marked used; null comes back after 100 failed tries.
	/// </summary>
	public GameObject SpawnDebugPimple(string p_name)
	{
		GameObject pimplePrefab = Resources.Load("Prefabs/Pimples/" + p_name) as GameObject;
		PimpleData pimpleData = default(PimpleData);
		pimpleData.PimpleType = pimplePrefab.GetComponent<PimpleImpl>().m_pimpleType;
		pimpleData.SpawnChance = 100;
		pimpleData.UseablePrefab = pimplePrefab;
		pimpleData.SpawnCount = 0;
		HeadView currentHeadView = m_viewController.CurrentHeadView;
		if (currentHeadView == HeadView.None)
		{
			currentHeadView = HeadView.Front;
		}
		return SpawnPimpleOfTypeUsingSpawnPoints(pimpleData, currentHeadView, p_isRequiredToPop: false);
	}

	/// <summary>
	/// Instantiate with a parent takes world position; z is fixed at -0.1. Scale is set after
	/// parenting, so it is local to the face root.
	/// </summary>
	protected GameObject SpawnPimpleAtView(GameObject p_pimpleObject, Vector2 p_pos, GameObject p_face, Quaternion p_rot, Vector3 p_scale)
	{
		Vector3 position = new Vector3(p_pos.x, p_pos.y, -0.1f);
		GameObject pimpleObject = UnityEngine.Object.Instantiate(p_pimpleObject, position, p_rot, p_face.transform);
		pimpleObject.transform.localScale = p_scale;
		PimpleImpl pimple = pimpleObject.GetComponent<PimpleImpl>();
		if (pimple)
		{
			pimple.GameManager = m_manager;
		}
		return pimpleObject;
	}

	/// <summary>
	/// Registering the transform lets clearance checks see it. Moles are rescaled uniformly to the
	/// prefab's x scale times 1, 0.8 or 0.6, since the integer Random.Range(0, 3) yields 0–2, by a
	/// zero-duration tween.
	/// </summary>
	protected void SpawnDistractionAtView(GameObject p_distractionObject, Vector2 p_pos, Quaternion p_rot, GameObject p_face, bool p_isMole)
	{
		Vector3 position = new Vector3(p_pos.x, p_pos.y, -0.1f);
		GameObject distraction = UnityEngine.Object.Instantiate(p_distractionObject, position, p_rot, p_face.transform);
		m_distractions.Add(distraction.transform);
		if (p_isMole)
		{
			distraction.transform.DOScale(p_distractionObject.transform.localScale.x * (1f - Random.Range(0, 3) * 0.2f), 0f);
		}
		Debug.Log("SpawnController: Spawned " + p_distractionObject.name + " at " + p_pos + " on " + p_face.name);
	}

	/// <summary>
	/// p_pos is replaced by the base's local position. Local x left of -2 maps to SideR, right of 2
	/// to SideL, anything between gets no twin. A 30-unit linecast at the base's height finds the
	/// face edge, and the twin sits at edge.x plus a scaled base x. Example: base x -3 off the neck
	/// goes to SideR; scaled x is -0.9, so twin x = edge.x - (-0.9) = edge.x + 0.9.
	/// </summary>
	protected void CreateLinkedSidePimple(Vector2 p_pos, GameObject p_basePimple, HeadView p_view, PimpleSpawnArea p_baseSpawnArea)
	{
		p_pos = p_basePimple.transform.localPosition;
		bool isOnNeck = p_pos.y < m_neckStartY;
		HeadView headView = HeadView.None;
		float minSpawnRange = m_linkedPimpleFrontMinSpawnRange;
		if (isOnNeck)
		{
			minSpawnRange *= 2.5f;
		}
		if (p_pos.x < -minSpawnRange)
		{
			headView = HeadView.SideR;
		}
		else if (p_pos.x > minSpawnRange)
		{
			headView = HeadView.SideL;
		}
		if (headView == HeadView.None)
		{
			return;
		}
		m_currentLevel.GetDataForView(headView);
		ToggleFaceEdgeCollider(p_active: true, m_viewRoots[headView]);
		p_pos.y += p_baseSpawnArea.SpawnOffset.y;
		// World point of the side root's local (0, y), y being the base height plus the area's
		// spawn offset.
		Vector2 rayStart = m_viewRoots[headView].transform.TransformPoint(Vector2.up * p_pos.y);
		Vector2 to = rayStart + Vector2.left * 30f;
		if (headView == HeadView.SideR)
		{
			to = rayStart + Vector2.right * 30f;
		}
		Vector2 point = Physics2D.Linecast(rayStart, to, m_faceMask).point;
		point = m_viewRoots[headView].transform.InverseTransformPoint(point);
		if (isOnNeck)
		{
			p_pos.x *= m_linkedPimpleSidePosScaleFactor * 0.66f;
		}
		else
		{
			p_pos.x *= m_linkedPimpleSidePosScaleFactor;
		}
		if (headView == HeadView.SideR)
		{
			p_pos.x = point.x - p_pos.x;
		}
		else
		{
			p_pos.x = point.x + p_pos.x;
		}
		// Back to world space, then y is snapped to the ray height.
		p_pos = m_viewRoots[headView].transform.TransformPoint(p_pos);
		p_pos.y = rayStart.y;
		// A blocked twin is skipped, with colliders turned back off before returning.
		if (!IsAreaClearForSpawn(ref m_spawns, ref p_pos, p_basePimple.GetComponent<PimpleImpl>().GetAllowableDistance()))
		{
			ToggleFaceEdgeCollider(p_active: false, m_viewRoots[headView]);
			return;
		}
		GameObject linkedPimple = SpawnPimpleAtView(p_basePimple.GetComponent<PimpleImpl>().GetLinkedPimplePrefab(), p_pos, m_viewRoots[headView], p_basePimple.transform.rotation, p_basePimple.transform.localScale);
		linkedPimple.AddComponent<LinkedPimpleGuide>().SetCorrectView(p_view, m_viewController);
		point = m_viewRoots[headView].transform.TransformPoint(point);
		float distanceRatio = Vector2.Distance(rayStart, p_pos) / Vector2.Distance(rayStart, point);
		SpriteRenderer[] spriteRenderers = linkedPimple.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer spriteRenderer in spriteRenderers)
		{
			Color color = spriteRenderer.color;
			if (isOnNeck)
			{
				color.a = 0.8f - distanceRatio;
			}
			else
			{
				color.a = 1f - distanceRatio + m_linkedPimpleMinAlpha;
			}
			color.a = 0.5f;
			spriteRenderer.color = color;
		}
		if (isOnNeck)
		{
			// On the neck the look-at target shifts sideways by 10.5 (7 × 1.5): +10.5 on SideL,
			// -10.5 on SideR.
			linkedPimple.transform.LookAt(new Vector3(m_viewRoots[headView].transform.position.x - ((headView == HeadView.SideL) ? (-m_linkedPimpleRotateAroundDistance) : m_linkedPimpleRotateAroundDistance) * 1.5f, linkedPimple.transform.position.y, m_viewRoots[headView].transform.position.z + m_linkedPimpleRotateAroundDistance));
		}
		else
		{
			linkedPimple.transform.LookAt(new Vector3(m_viewRoots[headView].transform.position.x, linkedPimple.transform.position.y, m_viewRoots[headView].transform.position.z + m_linkedPimpleRotateAroundDistance));
		}
		// This also deactivates the side root; the twin is then registered on the base pimple.
		ToggleFaceEdgeCollider(p_active: false, m_viewRoots[headView]);
		p_basePimple.GetComponent<PimpleImpl>().AddLinkedPimple(linkedPimple);
	}

	/// <summary>
	/// p_pos is replaced by the base's local position. The cast from the front root's centre line
	/// runs right, or left for SideR, and the twin sits at edge.x plus 0.15 of the base x, made
	/// positive for SideR. Example: base x -6 on SideL gives edge.x - 0.9; on SideR, edge.x + 0.9.
	/// The twin keeps the linked prefab's own scale.
	/// </summary>
	protected void CreateLinkedFrontPimple(Vector2 p_pos, GameObject p_basePimple, HeadView p_view, PimpleSpawnArea p_baseSpawnArea)
	{
		p_pos = p_basePimple.transform.localPosition;
		PimpleSpawnArea spawnArea;
		HeadView headView;
		if (p_pos.y < m_neckStartY)
		{
			if (p_pos.x > m_linkedNeckPimpleSideMaxSpawnRange)
			{
				return;
			}
			headView = HeadView.Front;
			spawnArea = m_currentLevel.GetDataForView(headView);
		}
		else
		{
			if (p_pos.x > m_linkedPimpleSideMaxSpawnRange)
			{
				return;
			}
			headView = HeadView.Front;
			spawnArea = m_currentLevel.GetDataForView(headView);
		}
		ToggleFaceEdgeCollider(p_active: true, m_viewRoots[headView]);
		Vector2 rayStart = m_viewRoots[headView].transform.TransformPoint(Vector2.up * p_pos.y);
		Vector2 to = rayStart + Vector2.right * 30f;
		if (p_view == HeadView.SideR)
		{
			to = rayStart + Vector2.left * 30f;
		}
		Vector2 point = Physics2D.Linecast(rayStart, to, m_faceMask).point;
		point = m_viewRoots[headView].transform.InverseTransformPoint(point);
		p_pos.x *= m_linkedPimpleFrontPosScaleFactor;
		if (p_view == HeadView.SideR)
		{
			p_pos.x = Mathf.Abs(p_pos.x);
		}
		p_pos.x = point.x + p_pos.x;
		p_pos = m_viewRoots[headView].transform.TransformPoint(p_pos);
		p_pos.y = rayStart.y;
		if (!IsAreaClearForSpawn(ref m_spawns, ref p_pos, p_basePimple.GetComponent<PimpleImpl>().GetAllowableDistance()))
		{
			ToggleFaceEdgeCollider(p_active: false, m_viewRoots[headView]);
			return;
		}
		GameObject linkedPimple = SpawnPimpleAtView(p_basePimple.GetComponent<PimpleImpl>().GetLinkedPimplePrefab(), p_pos, m_viewRoots[headView], p_basePimple.transform.rotation, p_basePimple.GetComponent<PimpleImpl>().GetLinkedPimplePrefab().transform.localScale);
		linkedPimple.transform.LookAt(new Vector3(m_viewRoots[headView].transform.position.x, p_basePimple.transform.position.y, m_viewRoots[headView].transform.position.z + m_linkedPimpleRotateAroundDistance));
		linkedPimple.AddComponent<LinkedPimpleGuide>().SetCorrectView(p_view, m_viewController);
		point = m_viewRoots[headView].transform.TransformPoint(point);
		float distanceRatio = Vector2.Distance(rayStart, p_pos) / Vector2.Distance(point, rayStart);
		float alpha = Mathf.Max(1f - distanceRatio + m_linkedPimpleMinAlpha, 0.75f);
		alpha = 0.33f;
		SpriteRenderer[] spriteRenderers = linkedPimple.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer spriteRenderer in spriteRenderers)
		{
			Color color = spriteRenderer.color;
			color.a = alpha;
			spriteRenderer.color = color;
		}
		p_basePimple.GetComponent<PimpleImpl>().AddLinkedPimple(linkedPimple);
		ToggleFaceEdgeCollider(p_active: false, m_viewRoots[headView]);
		m_viewRoots[headView].gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Uses p_view, or a random view value from 1 up to but excluding All. Random indices are tried
	/// until one is unused and clear by the prefab's allowable distance; the pimple is then
	/// tracked, turned toward a point offset by the area's spawn offset x and the rotate distance
	/// on z, randomly rotated, given a twin on front or side views (back gets none), and its index
	/// marked used.
	/// </summary>
	protected GameObject SpawnPimpleOfTypeUsingSpawnPoints(PimpleData p_data, HeadView p_view = HeadView.All, bool p_isRequiredToPop = true)
	{
		int attempts = 0;
		HeadView headView;
		if (p_view != HeadView.All)
		{
			headView = p_view;
		}
		else
		{
			headView = (HeadView)Random.Range(1, (int)p_view);
		}
		float rotateAroundDistance = m_linkedPimpleRotateAroundDistance;
		if (headView == HeadView.Back)
		{
			// Back-view pimples look at a point half as far off on z (3.5 instead of 7).
			rotateAroundDistance *= 0.5f;
		}
		GameObject face = m_viewRoots[headView];
		PimpleSpawnArea dataForView = m_currentLevel.GetDataForView(headView);
		while (true)
		{
			int spawnPointIndex = UnityEngine.Random.Range(0, m_currentLevel.SpawnableAreas[(int)(headView - 1)].SpawnPoints.Length);
			Vector2 spawnPoint = m_currentLevel.SpawnableAreas[(int)(headView - 1)].SpawnPoints[spawnPointIndex];
			PimpleImpl prefabPimple = p_data.UseablePrefab.GetComponent<PimpleImpl>();
			if (!m_usedSpawnPointMap[headView].Contains(spawnPointIndex) && IsAreaClearForSpawn(ref m_spawns, ref spawnPoint, prefabPimple.GetAllowableDistance()))
			{
				GameObject pimpleObject = SpawnPimpleAtView(prefabPimple.gameObject, spawnPoint, face, Quaternion.identity, prefabPimple.gameObject.transform.localScale);
				PimpleImpl pimple = pimpleObject.GetComponent<PimpleImpl>();
				m_spawns.Add(pimple);
				if (!p_isRequiredToPop)
				{
					pimple.SetIsPoppable(p_isRequiredToPop);
				}
				pimpleObject.transform.LookAt(new Vector3(m_viewRoots[headView].transform.position.x + dataForView.SpawnOffset.x, pimpleObject.transform.position.y, m_viewRoots[headView].transform.position.z + rotateAroundDistance));
				pimple.RotateAtRandomValue();
				if (headView == HeadView.Front)
				{
					CreateLinkedSidePimple(spawnPoint, pimpleObject, headView, dataForView);
				}
				else if (headView == HeadView.SideL || headView == HeadView.SideR)
				{
					CreateLinkedFrontPimple(spawnPoint, pimpleObject, headView, dataForView);
				}
				// Marking happens after the twin is built; twins never mark spawn points.
				m_usedSpawnPointMap[headView].Add(spawnPointIndex);
				return pimpleObject;
			}
			attempts++;
			if (attempts > CYCLES_MAX)
			{
				break;
			}
		}
		return null;
	}

	/// <summary>
	/// Acts only on base pimples in m_spawns; the null test skips destroyed ones.
	/// </summary>
	public void HideSpawns()
	{
		foreach (PimpleImpl spawn in m_spawns)
		{
			if (spawn != null)
			{
				spawn.gameObject.SetActive(value: false);
			}
		}
	}

	public void ShowSpawns()
	{
		foreach (PimpleImpl spawn in m_spawns)
		{
			if (spawn != null)
			{
				spawn.gameObject.SetActive(value: true);
			}
		}
	}

	/// <summary>
	/// Places one mega on the current camera view: a random mega from level 5, otherwise the next
	/// pre-level-6 mega in order (first index 0 after the -1 reset). Free indices are drawn and
	/// removed until one is clear; if none is, the last drawn is still used, and with no free
	/// points index 0 is. The mega is not tracked and its point not marked used.
	/// </summary>
	public void SpawnMegaPimpleUsingSpawnPoints(int p_currentLevelNum)
	{
		HeadView currentHeadView = m_viewController.CurrentHeadView;
		PimpleSpawnArea pimpleSpawnArea = m_currentLevel.SpawnableAreas[(int)currentHeadView - 1];
		List<int> freeSpawnPoints = new List<int>();
		for (int i = 0; i < pimpleSpawnArea.SpawnPoints.Length; i++)
		{
			if (!m_usedSpawnPointMap[currentHeadView].Contains(i))
			{
				freeSpawnPoints.Add(i);
			}
		}
		GameObject megaPrefab = ((p_currentLevelNum >= 5) ? m_currentLevel.GetRandomMega() : m_currentLevel.GetPreLevel6Mega(++m_preLevel6MegaIndex));
		PimpleImpl megaPimple = megaPrefab.GetComponent<PimpleImpl>();
		Vector2 spawnPoint = Vector2.zero;
		do
		{
			int index = (freeSpawnPoints.Count > 0) ? freeSpawnPoints[UnityEngine.Random.Range(0, freeSpawnPoints.Count)] : 0;
			// List<int>.Remove removes by value, here the index just drawn.
			freeSpawnPoints.Remove(index);
			spawnPoint = m_currentLevel.SpawnableAreas[(int)currentHeadView - 1].SpawnPoints[index];
		}
		while (!IsAreaClearForSpawn(ref m_spawns, ref spawnPoint, megaPimple.GetAllowableDistance()) && freeSpawnPoints.Count > 0);
		SpawnPimpleAtView(megaPimple.gameObject, spawnPoint, m_viewRoots[currentHeadView], Quaternion.identity, megaPrefab.transform.localScale);
	}

	/// <summary>
	/// 100 pixels per unit: (250, 40) becomes (2.5, 0.4).
	/// </summary>
	private Vector2 GetSpawnPointFromPixelData(Vector2 p_coordinates)
	{
		return p_coordinates * 0.01f;
	}

	/// <summary>
	/// Blocked when a live pimple is closer than the larger of p_allowedDist and its own allowable
	/// distance; distractions use p_allowedDist only. Only x and y count, since Vector3 to Vector2
	/// drops z.
	/// </summary>
	private bool IsAreaClearForSpawn(ref List<PimpleImpl> p_list, ref Vector2 p_pos, float p_allowedDist)
	{
		int num = 0;
		while (num < p_list.Count)
		{
			if (p_list[num] != null && (Vector2.Distance(p_list[num].transform.position, p_pos) < p_allowedDist || Vector2.Distance(p_list[num].transform.position, p_pos) < p_list[num].GetAllowableDistance()))
			{
				return false;
			}
			num++;
		}
		for (num = 0; num < m_distractions.Count; num++)
		{
			if (Vector2.Distance(m_distractions[num].position, p_pos) < p_allowedDist)
			{
				return false;
			}
		}
		return true;
	}

	private bool IsAreaClearForSpawn(List<PimpleImpl> p_list, Vector2 p_pos, float p_allowedDist)
	{
		int num = 0;
		while (num < p_list.Count)
		{
			if (p_list[num] != null && (Vector2.Distance(p_list[num].transform.position, p_pos) < p_allowedDist || Vector2.Distance(p_list[num].transform.position, p_pos) < p_list[num].GetAllowableDistance()))
			{
				return false;
			}
			num++;
		}
		for (num = 0; num < m_distractions.Count; num++)
		{
			if (Vector2.Distance(m_distractions[num].position, p_pos) < p_allowedDist)
			{
				return false;
			}
		}
		return true;
	}
}
