/*
 * Serializable pair: a mega prefab and whether it may spawn before level 6.
 */
using UnityEngine;

[System.Serializable]
public class MegaPimpleData
{
    public GameObject UseablePrefab;
    public bool WillSpawnBeforeLevel6;
}
