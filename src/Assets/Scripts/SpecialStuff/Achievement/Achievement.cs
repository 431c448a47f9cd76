/// <summary>
/// An achievement as listed in AchievementData. POP_ ones rank up at each rewardTarget in turn
/// (description formatted with the goal and pimpleName); UNLOCK_ ones are done at once with rewardTier
/// (description formatted with pimpleName).
/// </summary>
[System.Serializable]
public class Achievement
{
    public string id;
    public string description;
    public string pimpleName;
    public int[] rewardTarget;
    public int rewardTier;
}
