/*
 * Consent screen that fades in over half a second on load and opens the terms and privacy pages
 * from its buttons. On acceptance it stores a PlayerPrefs flag and asks the screen manager for the
 * splash screen. If the Canvas or CanvasGroup is not assigned in the inspector, the first one
 * found among the children is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class GDPRScreen : ABasicUIScreen
{
    [SerializeField]
    protected CanvasGroup m_canvasGroup;
    [SerializeField]
    protected Canvas m_root;
    protected string m_termsOfServiceLink = "http://studio.example/terms_of_service.html";
    protected string m_privacyPolicyLink = "http://studio.example/privacy.html";

    public override void Load()
    {
        gameObject.SetActive(true);
        if (m_root == null)
        {
            m_root = GetComponentInChildren<Canvas>();
        }
        if (m_canvasGroup == null)
        {
            m_canvasGroup = GetComponentInChildren<CanvasGroup>();
        }
        // Resetting alpha before Display means every visit fades in from invisible, not from the
        // alpha left by the last visit.
        m_canvasGroup.alpha = 0;
        Display();
    }

    public override void Display()
    {
        StartCoroutine(FadeObjectIn(m_canvasGroup, 0.5f));
    }

    public override void Unload()
    {
        gameObject.SetActive(false);
    }

    public override string GetName()
    {
        return "GDPRScreen";
    }

    public void OnClickTermsOfService()
    {
        Debug.Log("GPDRScreen: Clicked Terms of Service");
        Application.OpenURL(m_termsOfServiceLink);
    }

    public void OnClickPrivacyPolicy()
    {
        Debug.Log("GPDRScreen: Privacy Policy");
        Application.OpenURL(m_privacyPolicyLink);
    }

    public void OnAcceptTermsAndConditions()
    {
        Debug.Log("GPDRScreen: Accepted Terms and Conditions");
        // The flag is stored as 1 under this exact key spelling, so any code that reads it must
        // use the same string.
        PlayerPrefs.SetInt("AcceptGPDR", 1);
        LoadNextScreen();
    }

    private void LoadNextScreen()
    {
        // screenManager is the back-reference that MPPScreenManager.Init assigns to every
        // registered screen.
        screenManager.LoadScreen("SplashScreen");
    }
}
