using UnityEngine;

/// <summary>
/// A bank of clips, each array indexed by its enum (BGM, GameSFX, VoiceSFX, PimpleSFX).
/// A level's set is asked first, then the common set; a missing or null entry falls through.
/// </summary>
[CreateAssetMenu]
public class AudioSet : ScriptableObject
{
    public AudioClip[] BGMClips;
    public AudioClip[] GameClips;
    public AudioClip[] VoiceClips;
    public AudioClip[] PimpleClips;
}
