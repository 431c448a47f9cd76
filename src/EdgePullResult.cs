/// <summary>
/// Edge pull outcomes, numbered 0-3; only the last, SuccessfulPull, names a success.
/// </summary>
public enum EdgePullResult
{
    NotTouchingAnEdge,
    NotPullingAwayFromCenter,
    EdgeIsUsedAlready,
    SuccessfulPull,
}
