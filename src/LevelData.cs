/*
 * A Unity asset that holds one level's audio, colour set, pimple batch, spawn areas and mega
 * pimple prefabs. Awake gathers the mega prefabs flagged for use before level 6 into a separate
 * list, which the lookup methods pick from.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu]
public class LevelData : ScriptableObject
{
  // All level-based assets are loaded in order with respect to the LevelData reference
  // The levels are loaded in scene order, however
  public AudioSet LevelAudioSet;
  public ColorSet HairColorSet;
  public PimpleBatch Batch;
  public PimpleSpawnArea[] SpawnableAreas;
  public MegaPimpleData[] MPBatch;

  public List<GameObject> PreLevel6MegaPrefabs;

  private void Awake()
  {
    // Without a mega batch, the pre-level-6 list is not rebuilt and keeps whatever the asset
    // holds.
    if (MPBatch == null)
    {
      return;
    }
    PreLevel6MegaPrefabs = new List<GameObject>();
    for (short index = 0; index < MPBatch.Length; ++index)
    {
      if (MPBatch[index].WillSpawnBeforeLevel6)
      {
        PreLevel6MegaPrefabs.Add(MPBatch[index].UseablePrefab);
        Debug.Log("LevelData: Add " + MPBatch[index].UseablePrefab.name + " to pre level 6 mega prefabs");
      }
    }
  }

  public PimpleSpawnArea GetDataForView(HeadView p_headArea)
  {
    // Returns the first area whose view matches. If none matches, it logs an error and falls back
    // to the first area, which requires a non-empty SpawnableAreas.
    for (short index = 0; index < SpawnableAreas.Length; ++index)
    {
      if (SpawnableAreas[index].SpawnableView == p_headArea)
      {
        return SpawnableAreas[index];
      }
    }
    Debug.LogError("HeadView not found for " + p_headArea.ToString());
    return SpawnableAreas[0];
  }

  public GameObject GetRandomMega()
  {
    return MPBatch[Random.Range(0, MPBatch.Length)].UseablePrefab;
  }

  public GameObject GetRandomMegaPreLevel6()
  {
    return PreLevel6MegaPrefabs[Random.Range(0, PreLevel6MegaPrefabs.Count)];
  }

  public GameObject GetPreLevel6Mega(int p_index)
  {
    Debug.Log("Getting mega in index " + p_index + ":" + PreLevel6MegaPrefabs[p_index % PreLevel6MegaPrefabs.Count].name);
    // The index wraps with modulo. For example, with 3 prefabs, index 4 returns entry 1. The list
    // must not be empty.
    return PreLevel6MegaPrefabs[p_index % PreLevel6MegaPrefabs.Count];
  }
}
