/// <summary>
/// Serializable struct pairing a string key with an array of onboarding steps.
/// </summary>
[System.Serializable]
public struct OnboardingItem
{
    public string Key;
    public OnboardingStep[] Steps;
}
