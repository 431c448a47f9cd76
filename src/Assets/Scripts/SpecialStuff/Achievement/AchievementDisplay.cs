/// <summary>
/// Four public fields for showing an achievement: tier, description, current count, goal.
/// </summary>
public class AchievementDisplay
{
    public int tier;
    public string description;
    public int currentCount;
    public int goal;
}
