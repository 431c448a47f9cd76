/*
 * Shows the achievement list. On each display it reads the tracker's entries, fills one row per
 * entry with its tier's sprite set and its progress, and fades the canvas group in. Rows are
 * created once, on the first refresh: the template becomes the first row and clones fill the rest.
 * The list panel's bottom edge is raised once by a tablet- or phone-specific offset.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

[System.Serializable]
public class UiAchievementTier
{
    public Sprite m_sprBox;
    public Sprite m_sprEmblem;
    public Sprite m_sprFill;
}

public class AchievementScreen : ABasicUIScreen {

    [SerializeField]
    protected CanvasGroup m_canvasGroup;


    [SerializeField]
    protected Canvas m_root;

    [SerializeField]
    private UiAchievementTier m_tierInactive;
    [SerializeField]
    private UiAchievementTier m_tierBronze;
    [SerializeField]
    private UiAchievementTier m_tierSilver;
    [SerializeField]
    private UiAchievementTier m_tierGold;
    [SerializeField]
    private UiAchievementTier m_tierPlatinum;

    [SerializeField]
    private UiAchievementItem m_achItemTemplate;

    [SerializeField]
    private RectTransform m_achievementsPanel;

    private List<UiAchievementItem> m_items = new List<UiAchievementItem>();

    /// <summary>
    /// Guards AdjustLowerButtons, whose offset is additive and would otherwise raise the panel
    /// again on each Load.
    /// </summary>
    private bool m_buttonsHaveAdjusted = false;
    protected float ADS_TABLET_OFFSET = 72.33f;
    protected float ADS_PHONE_OFFSET = 117f;


    public override void Load() {
        gameObject.SetActive(true);

        if (m_root == null) {
            m_root = GetComponentInChildren<Canvas>();
        }
        if (m_canvasGroup == null) {
            m_canvasGroup = GetComponentInChildren<CanvasGroup>();
        }
        // Starts transparent so Display's 0.5 s fade runs from zero.
        m_canvasGroup.alpha = 0;

        if (!m_buttonsHaveAdjusted) {
            AdjustLowerButtons();
            m_buttonsHaveAdjusted = true;
        }
        

        Display();
    }

    public override void Display() {

        UpdateItems();

        StartCoroutine(FadeObjectIn(m_canvasGroup, 0.5f));
    }

    public override string GetName() {
        return "AchievementsScreen";
    }

    public override void Unload() {

        gameObject.SetActive(false);
    }

    void UpdateItems() {
        List<AchievementDisplay> displays = MonoSingleton<MPPAchievementsTracker>.instance.GetAchievementsForDisplay();

        Debug.Log("Achievements Count: " + displays.Count);

        // Rows are spawned only once, sized by the first entry count; later refreshes reuse them
        // by index.
        if (m_items.Count <= 0) {
            SpawnItems(displays.Count);
        }

        for (int i = 0; i < displays.Count; i++) {
            AchievementDisplay display = displays[i];

            // Tier values 1 to 4 map to bronze, silver, gold and platinum; any other value, such
            // as 0, keeps the inactive set.
            UiAchievementTier tier = m_tierInactive;

            switch (display.tier) {
                case 1:
                    tier = m_tierBronze;
                    break;
                case 2:
                    tier = m_tierSilver;
                    break;
                case 3:
                    tier = m_tierGold;
                    break;
                case 4:
                    tier = m_tierPlatinum;
                    break;
                default:
                    break;
            }

            m_items[i].SetContent(tier, display.description, display.currentCount, display.goal);
        }
    }

    void SpawnItems(int p_count) {
        if (m_items.Count > 0) {
            return;
        }

        Transform parent = m_achItemTemplate.transform.parent;

        for (int i = 0; i < p_count; i++) {
            UiAchievementItem item;
            // The template itself becomes row 0 and clones go under the same parent, so 5 entries
            // give the template plus 4 copies.
            if (i == 0) {
                item = m_achItemTemplate;
            }else {
                GameObject go = Instantiate(m_achItemTemplate.gameObject, parent);
                item = go.GetComponent<UiAchievementItem>();
            }
            
            m_items.Add(item);
        }

    }

    public void OnClickBack() {
        screenManager.LoadScreen("MainMenuScreen");
    }

    [ContextMenu("Adjust Lower Buttons")]
    public void AdjustLowerButtons()
	{
        if (MonoSingleton<GlobalVars>.instance.IsTablet())
        {
            // Adding to offsetMin.y moves the panel's bottom edge up, by 117 units on a phone.
            m_achievementsPanel.offsetMin += Vector2.up * ADS_TABLET_OFFSET;
        }
        else {
            m_achievementsPanel.offsetMin += Vector2.up * ADS_PHONE_OFFSET;
        }
	}
}
