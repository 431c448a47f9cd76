/// <summary>
/// Seven voice effects, numbered 0-6 in declaration order, from HumanGood to HairSwipe.
/// </summary>
public enum VoiceSFX
{
    HumanGood,
    HumanBad,
    HumanSurprised,
    HumanAnnoyed,
    HumanSigh,
    HumanLaugh,
    HairSwipe,
}
