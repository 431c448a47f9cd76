using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// The blackhead cluster used on the forehead pimple; contains all logic for when the blackhead can be peeled
/// </summary>
public class MPPMegaBlackheadCluster : BlackheadCluster
{
    public override void Start()
    {
        base.Start();
        // Assigned after base.Start() returns, so the base Start runs with the values held before
        // these lines.
        m_innerNodeBaseScale    = 1.3f;
        m_innerNodeScaleVariance= 0.5f;

        m_outerNodeBaseScale    = 0.75f;
        m_outerNodeScaleVariance= 0.8f;
    }
}
