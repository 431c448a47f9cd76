/*
 * Shows a popup that slides down with the description each time the achievements tracker raises
 * its static unlock event. It subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class AchievementNotification : MonoBehaviour {

    [SerializeField]
    CanvasGroup m_popup;
    [SerializeField]
    TextMeshProUGUI m_textDesc;

    private RectTransform m_rectTransform;

    void Awake () {

        MPPAchievementsTracker.OnAchievementUnlocked += Pop;

        m_rectTransform = m_popup.gameObject.GetComponent<RectTransform>();
        m_popup.gameObject.SetActive(false);

    }

    void OnDestroy() {
        Debug.LogError("AchievementNotification: Destroyed");
        MPPAchievementsTracker.OnAchievementUnlocked -= Pop;
    }

    public void Pop(string p_text) {
        Debug.Log("Description: " + p_text);

        m_textDesc.text = p_text;

        m_popup.gameObject.SetActive(true);

        // Stops any slide still running, including a delayed slide-out created in an earlier
        // callback, so an earlier popup cannot hide this one. The popup drops from y 160 to -180
        // in 0.25 s, stays 3 s, slides back and is deactivated.
        m_rectTransform.DOKill();
        m_rectTransform.anchoredPosition = new Vector3(0, 160, 0);
        
        m_rectTransform.DOAnchorPos(new Vector3(0, -180, 0), 0.25f, false).SetEase(Ease.OutBack).OnComplete ( () => {
            m_rectTransform.DOAnchorPos(new Vector3(0, 160, 0), 0.25f, false).SetDelay(3).SetEase(Ease.OutSine).OnComplete ( () => {
                    m_popup.gameObject.SetActive(false);
                }
             );
        } );


    }
}
