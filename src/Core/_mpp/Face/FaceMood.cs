/// <summary>
/// Face moods Down, Neutral and Happy as 0 to 2; Count, 3, follows them.
/// </summary>
public enum FaceMood
{
    Down,
    Neutral,
    Happy,
    Count,
}
