/// <summary>
/// Index into the whitehead sprites; the mega whitehead goes up to 4-6 pinches, the twins end at 3-5.
/// </summary>
public enum WhiteHeadStage
{
    Stage1 = 0,
    Stage2,
    Stage3,
    Stage4,
    Stage5,
    Stage6,
    Stage7,
}
