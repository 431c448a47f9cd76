/// <summary>
/// Gesture kinds an onboarding step can ask for, from None through Drag.
/// </summary>
public enum Gesture
{
    None,
    Tap,
    Squeeze,
    Drag,
}
