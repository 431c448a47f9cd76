/*
 * Ten whitehead pops on fresh prefs must unlock the first whitehead achievement, reported through
 * the static unlock event, and store its progress as JSON under POP_Whitehead with tier 1, next
 * goal 50 and the count back at 0.
 */
using UnityEngine;
using Xunit;

public class AchievementsTests
{
    [Fact]
    public void PopsRankAPopAchievementUpAndSaveIt()
    {
        Play.NewPrefs(false);
        MPPAchievementsTracker tracker = MonoSingleton<MPPAchievementsTracker>.instance;
        tracker.LoadAchievements();
        string unlocked = null;
        MPPAchievementsTracker.AchievementDelegate onUnlocked = p_description => unlocked = p_description;
        MPPAchievementsTracker.OnAchievementUnlocked += onUnlocked;
        try
        {
            for (int i = 0; i < 10; i++) tracker.OnPimplePop(Pimple.Whitehead);
        }
        finally
        {
            // Unsubscribed in finally because the event is static and would otherwise keep calling
            // this lambda in later tests.
            MPPAchievementsTracker.OnAchievementUnlocked -= onUnlocked;
        }

        Assert.Equal("Pop 10 Whiteheads", unlocked);
        AchievementProgress saved = JsonUtility.FromJson<AchievementProgress>(PlayerPrefs.GetString("POP_Whitehead"));
        Assert.Equal(1, saved.rewardTier);
        Assert.Equal(50, saved.nextGoal);
        Assert.Equal(0, saved.currentCount);
    }
}
