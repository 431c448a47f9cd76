/// <summary>
/// Kernel pull outcomes 0-3: two without a pull, then the two successful pulls.
/// </summary>
public enum KernelPullResult
{
    NotTouchingAnActiveKernel,
    KernelAlreadyFullyMoved,
    SuccessfulPull,
    SuccessfulPullToFullMovement,
}
