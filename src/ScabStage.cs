/// <summary>
/// Index into the scab sprites: index 0 is stage 1.
/// </summary>
public enum ScabStage
{
    None = -2,
    Stage1 = 0,
    Stage2,
    Stage3,
    Stage4,
    Stage5,
    Stage6,
    Stage7,
    Stage8,
    Stage9,
}
