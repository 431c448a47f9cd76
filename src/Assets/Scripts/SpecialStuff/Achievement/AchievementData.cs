/*
 * Asset holding an array of Achievement entries, created from Unity's asset menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class AchievementData : ScriptableObject
{
    public Achievement[] achievementList;
}
