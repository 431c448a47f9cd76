/*
 * Tracks achievement progress for popping and unlocking pimples, keyed by an id formed from a
 * prefix plus the pimple type name. LoadAchievements must run first: it reads the static
 * achievement list from Resources and restores each entry's progress from PlayerPrefs, or creates
 * fresh progress. OnPimplePop and OnPimpleUnlock then update that progress, raise
 * OnAchievementUnlocked with a formatted description, and save the entry back as JSON.
 * GetAchievementsForDisplay turns the current progress into display records.
 */
using System.Collections.Generic;
using UnityEngine;

public class MPPAchievementsTracker : MonoSingleton<MPPAchievementsTracker>
{
    /// <summary>
    /// Subscribers receive the already formatted description text of the achievement that was just
    /// reached.
    /// </summary>
    public delegate void AchievementDelegate(string description);
    public static event AchievementDelegate OnAchievementUnlocked;

    /// <summary>
    /// Static definitions by id, loaded once; never written after LoadAchievements.
    /// </summary>
    private Dictionary<string, Achievement> achievementConstants = new Dictionary<string, Achievement>();
    /// <summary>
    /// Mutable progress by id, holding the same keys as achievementConstants.
    /// </summary>
    private Dictionary<string, AchievementProgress> achievementProgressions = new Dictionary<string, AchievementProgress>();

    private const string PREFIX_POP = "POP_";
    private const string PREFIX_UNLOCK = "UNLOCK_";

    public void LoadAchievements()
    {
        AchievementData data;
        data = Resources.Load<AchievementData>("Achievements/AchievementData");

        AchievementProgress tempProgression;

        // Dictionary.Add throws on a repeated id, so the asset's ids must be unique and this
        // method must not run twice.
        foreach (Achievement tempConstant in data.achievementList)
        {
            string descID = tempConstant.id;
            achievementConstants.Add(descID, tempConstant);

            tempProgression = LoadProgression(descID);

            // A saved entry is used as stored; only a missing one gets its first goal here.
            if (tempProgression == null)
            {
                tempProgression = new AchievementProgress(descID);

                // Pop achievements start counting toward the tier 0 target; unlock achievements
                // keep -1 as count and goal, which marks them as having no progress bar.
                if (tempProgression.id.StartsWith(PREFIX_POP))
                {
                    tempProgression.SetNextGoal(GetNextGoal(descID, tempProgression.rewardTier));
                }
                else
                {
                    tempProgression.DisableCount();
                }
            }

            achievementProgressions.Add(descID, tempProgression);
        }
    }

    /// <summary>
    /// Unlock achievements complete in one step: the event fires, the tier is set from the
    /// definition and the entry is marked done and saved.
    /// </summary>
    public void OnPimpleUnlock(Pimple p_pimpleType)
    {
        string descID = PREFIX_UNLOCK + p_pimpleType.ToString();

        if (achievementProgressions.ContainsKey(descID))
        {
            AchievementProgress tempProgress = achievementProgressions[descID];

            if (tempProgress == null)
            {
                Debug.LogError("OnPimpleUnlock - Progression is null! ID: " + descID);
                return;
            }

            // The event is raised before the tier is set, so the description uses the state before
            // completion.
            OnAchievementUnlocked.Invoke(GetAchievementDescription(tempProgress));

            tempProgress.SetRewardTier(achievementConstants[descID].rewardTier);
            tempProgress.MarkDone();
            SaveProgression(tempProgress);
        }
        else
        {
            Debug.LogError("OnPimpleUnlock - Progression is not in the dictionary! ID: " + descID);
        }
    }

    /// <summary>
    /// Each pop adds one to the count; reaching the goal raises the event and moves to the next
    /// tier. With rewardTarget {10, 50}: after 10 pops the tier becomes 1 and the goal 50 with the
    /// count reset to 0; after 50 more the tier becomes 2, which equals the length, so the entry is
    /// marked done.
    /// </summary>
    public void OnPimplePop(Pimple p_pimpleType)
    {
        string descID = PREFIX_POP + p_pimpleType.ToString();

        if (achievementProgressions.ContainsKey(descID))
        {
            AchievementProgress tempProgress = achievementProgressions[descID];

            if (tempProgress == null)
            {
                Debug.LogError("OnPimplePop - Progression is null! ID: " + descID);
                return;
            }

            // Done entries are neither counted nor saved again.
            if (tempProgress.isDone)
            {
                Debug.Log("OnPimplePop - This achievement is done! No need to check it!");
                return;
            }

            tempProgress.AddProgress();

            if (tempProgress.currentCount >= tempProgress.nextGoal)
            {
                // Raised before RankUp, so the description shows the goal that was just met.
                OnAchievementUnlocked.Invoke(GetAchievementDescription(tempProgress));

                tempProgress.RankUp();               

                Achievement temp = achievementConstants[descID];

                if (tempProgress.rewardTier < temp.rewardTarget.Length)
                {
                    int nextGoal = GetNextGoal(descID, tempProgress.rewardTier);
                    tempProgress.SetNextGoal(nextGoal);
                }
                else
                {
                    tempProgress.MarkDone();
                }
            }

            // Every counted pop is saved, not only tier changes.
            SaveProgression(tempProgress);
        }
        else
        {
            Debug.LogError("OnPimplePop - Progression is not in the dictionary! ID: " + descID);
        }
    }

    /// <summary>
    /// Returns the target for the given tier, or 0 when the id is unknown, the targets are missing
    /// or empty, or the tier is past the last target.
    /// </summary>
    private int GetNextGoal(string p_id, int p_currentTier)
    {
        if (achievementConstants.ContainsKey(p_id))
        {
            Achievement temp = achievementConstants[p_id];
            if (temp.rewardTarget != null && temp.rewardTarget.Length > 0 && p_currentTier < temp.rewardTarget.Length)
            {
                return temp.rewardTarget[p_currentTier];
            }
        }

        return 0;
    }

    public List<AchievementDisplay> GetAchievementsForDisplay()
    {
        List<AchievementDisplay> displayList = new List<AchievementDisplay>();

        foreach (AchievementProgress prog in achievementProgressions.Values)
        {
            AchievementDisplay temp = new AchievementDisplay();

            temp.tier = prog.rewardTier;
            temp.description = GetAchievementDescription(prog);
            temp.currentCount = prog.currentCount;
            temp.goal = prog.nextGoal;

            displayList.Add(temp);
        }

        return displayList;
    }

    /// <summary>
    /// Pop descriptions fill slot {0} with the current goal and {1} with the pimple name; other
    /// descriptions get only the name in slot {0}.
    /// </summary>
    private string GetAchievementDescription(AchievementProgress p_progression)
    {
        string resultString = string.Empty;

        Achievement constant = achievementConstants[p_progression.id];

        if (p_progression.id.StartsWith(PREFIX_POP))
        {
            resultString = string.Format(constant.description, p_progression.nextGoal, constant.pimpleName);
        }
        else
        {
            resultString = string.Format(constant.description, constant.pimpleName);
        }

        return resultString;
    }

    private void SaveProgression(AchievementProgress progression)
    {
        // The id doubles as the PlayerPrefs key, so LoadProgression finds the entry under the same
        // id.
        PlayerPrefs.SetString(progression.id, JsonUtility.ToJson(progression));
    }

    private AchievementProgress LoadProgression(string p_id)
    {
        // An empty string means nothing was saved for this id, and null is returned.
        string tempString = PlayerPrefs.GetString(p_id, string.Empty);

        if (!tempString.Equals(string.Empty))
        {
            return JsonUtility.FromJson<AchievementProgress>(tempString);
        }

        return null;
    }
}

[System.Serializable]
public class AchievementProgress
{
    /// <summary>
    /// Serialized fields; JsonUtility writes and reads all five when saving and loading progress.
    /// </summary>
    public string id;
    public int currentCount;
    public int nextGoal;
    public int rewardTier;
    public bool isDone;

    public AchievementProgress(string p_id)
    {
        id = p_id;
        currentCount = 0;
        nextGoal = 0;
        rewardTier = 0;
        isDone = false;
    }

    public void AddProgress(int p_value = 1)
    {
        currentCount += p_value;
    }

    public void RankUp(int p_value = 1)
    {
        rewardTier += p_value;
    }

    /// <summary>
    /// Resetting the count here means each tier's goal is counted from zero, not as a running
    /// total.
    /// </summary>
    public void SetNextGoal(int p_value)
    {
        nextGoal = p_value;
        currentCount = 0;
    }

    public void SetRewardTier(int p_value)
    {
        rewardTier = p_value;
    }

    public void DisableCount()
    {
        currentCount = -1;
        nextGoal = -1;
    }

    public void MarkDone()
    {
        isDone = true;
    }
}
