/// <summary>
/// Four pop outcomes, numbered 0-3: Unpopped, Popped, Failed, Completed.
/// </summary>
public enum PopFeedback
{
    Unpopped,
    Popped,
    Failed,
    Completed,
}
