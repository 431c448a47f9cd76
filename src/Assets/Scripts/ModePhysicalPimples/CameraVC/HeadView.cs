/// <summary>
/// Head views numbered 1-4, with Count and All both equal to 5.
/// </summary>
public enum HeadView
{
    None = 0,
    SideL = 1,
    Front = 2,
    SideR = 3,
    Back = 4,
    Count = 5,
    All = 5,
}
