/*
 * Settings screen with background music and sound effect toggles backed by PlayerPrefs. Awake
 * restores both toggles from stored integers, defaulting to on, and finds an audio manager if none
 * was assigned. Each toggle handler writes the new state back as 1 or 0 and passes it to the audio
 * manager when one exists. On load the screen fades in, and the close button returns to the main
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreen : ABasicUIScreen
{
    [SerializeField]
    protected CanvasGroup m_canvasGroup;
    [SerializeField]
    protected Canvas m_root;
    [SerializeField]
    protected Toggle m_bgmToggle;
    [SerializeField]
    protected Toggle m_sfxToggle;
    [SerializeField]
    MPPAudioManager m_audioManager;

    const string BGM_PREFS_KEY = "bgmIsOn";
    const string SFX_PREFS_KEY = "sfxIsOn";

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
        return "SettingsScreen";
    }

    void Awake()
    {
        // A missing key reads as 1, so a first launch shows both switches on; any stored value
        // other than 1 counts as off.
        m_bgmToggle.isOn = PlayerPrefs.GetInt(BGM_PREFS_KEY, 1) == 1 ? true : false;
        m_sfxToggle.isOn = PlayerPrefs.GetInt(SFX_PREFS_KEY, 1) == 1 ? true : false;
        if (m_audioManager == null)
        {
            // This runs only when the inspector field is empty; the handlers below still check for
            // null because the search can find nothing.
            m_audioManager = FindObjectOfType<MPPAudioManager>();
        }
    }

    public void OnCloseSettingsPressed()
    {
        screenManager.LoadScreen("MainMenuScreen");
    }

    public void OnToggleBGMSwitch()
    {
        Debug.Log("Settings: Toggle BGM");
        // The handler stores the toggle's current isOn value rather than flipping a saved value,
        // so calling it twice in a row leaves the same result.
        PlayerPrefs.SetInt(BGM_PREFS_KEY, m_bgmToggle.isOn ? 1 : 0);
        if (m_audioManager)
        {
            m_audioManager.ToggleBGM(m_bgmToggle.isOn);
        }
    }

    public void OnToggleSFXSwitch()
    {
        Debug.Log("Settings: Toggle SFX");
        PlayerPrefs.SetInt(SFX_PREFS_KEY, m_sfxToggle.isOn ? 1 : 0);
        if (m_audioManager)
        {
            m_audioManager.ToggleSFX(m_sfxToggle.isOn);
        }
    }
}
