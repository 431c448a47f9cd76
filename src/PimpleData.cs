/*
 * Serializable struct for one pimple kind: its prefab, spawn chance and spawn count.
 */
using UnityEngine;

[System.Serializable]
public struct PimpleData
{
    public Pimple PimpleType;
    public GameObject UseablePrefab;
    public int SpawnChance;
    public int SpawnCount;
}
