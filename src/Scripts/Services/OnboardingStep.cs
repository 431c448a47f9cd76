/// <summary>
/// One hint page and the game state it needs to be shown.
/// </summary>
[System.Serializable]
public class OnboardingStep
{
    public string Dialog;
    public Gesture GestureType;
    public GestureTarget GestureTarget;
    public Pimple RequiredPimpleType;
    public HeadView RequiredView;
    public ZoomLevel RequiredZoom;
    public int RequiredProgress;
}
