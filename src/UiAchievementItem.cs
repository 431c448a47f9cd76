/*
 * Fills one achievement row: the tier's box, emblem and fill sprites, the description, and a
 * progress bar and "count / goal" text. The bar is shown only for a value of zero or more, so the
 * default -1 hides it; 3 of 10 gives a fill of 0.3 and "3 / 10".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiAchievementItem : MonoBehaviour
{
    [SerializeField]
    private Image m_imgBg;
    [SerializeField]
    private Image m_imgEmblem;
    [SerializeField]
    private Image m_imgFill;

    [SerializeField]
    private TextMeshProUGUI m_txtDesc;
    [SerializeField]
    private TextMeshProUGUI m_txtFill;

    [SerializeField]
    private GameObject m_bar;

    public void SetContent(UiAchievementTier p_tier, string p_descText, int p_fillValue=-1, int p_fillMax=-1)
    {
        m_imgBg.overrideSprite = p_tier.m_sprBox;
        m_imgEmblem.overrideSprite = p_tier.m_sprEmblem;
        m_imgFill.overrideSprite = p_tier.m_sprFill;

        m_txtDesc.text = p_descText;

        m_bar.SetActive(p_fillValue >= 0);

        m_imgFill.fillAmount = (float)p_fillValue / (float)p_fillMax;
        m_txtFill.text = p_fillValue + " / " + p_fillMax;
    }
}
