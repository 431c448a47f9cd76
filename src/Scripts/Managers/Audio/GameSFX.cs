/// <summary>
/// Game sounds; each value indexes an AudioSet's GameClips in MPPAudioManager.PlayGameSFX.
/// </summary>
public enum GameSFX
{
    Good,
    Bad,
}
