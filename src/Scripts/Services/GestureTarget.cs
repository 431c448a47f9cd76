/// <summary>
/// Where an onboarding step's gesture points, numbered 0-7 and starting with None.
/// </summary>
public enum GestureTarget
{
    None,
    Pimple,
    RandomHair,
    Top,
    Bottom,
    Menu,
    ViewControls,
    ZoomButton,
}
