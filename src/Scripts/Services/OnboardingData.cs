/*
 * Asset holding a set ID and its onboarding items. GetItemForKey returns the item whose key
 * matches, or the first item if none matches.
 */
using UnityEngine;

[CreateAssetMenu]
public class OnboardingData : ScriptableObject
{
    public string OnboardingSetID;
    public OnboardingItem[] Items;
	
    public OnboardingItem GetItemForKey(string p_key)
    {
        foreach(OnboardingItem item in Items)
        {
            if(item.Key == p_key)
            {
                return item;
            }
        }
        return Items[0];
    }
}
