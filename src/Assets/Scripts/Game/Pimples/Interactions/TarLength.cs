/// <summary>
/// Tar lengths in rising order: None is 0, then Short, Medium and Long.
/// </summary>
public enum TarLength
{
    None = 0,
    Short,
    Medium,
    Long,
}
