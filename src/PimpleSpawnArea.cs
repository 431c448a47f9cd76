using UnityEngine;

/// <summary>
/// One head view of a level: the face to spawn and where pimples may go on it.
/// </summary>
[System.Serializable]
public class PimpleSpawnArea
{
    public HeadView SpawnableView;
    public GameObject FacePrefab;
    public Vector3 FaceCenter;
    public Vector2 SpawnOffset;
    public Vector2[] SpawnPoints;
}
