/// <summary>
/// Zoom levels First to Third as 0 to 2; NONE follows as 3.
/// </summary>
public enum ZoomLevel
{
    First = 0,
    Second = 1,
    Third = 2,
    NONE,
}
