/// <summary>
/// Music tracks; each value indexes an AudioSet's BGMClips in MPPAudioManager.PlayBGM.
/// </summary>
public enum BGM
{
    Title,
    Main,
    Mega,
}
