/*
 * Runs the mega HUD: a fill bar, a counter icon that shakes when the bar is full and settles when
 * it empties, a remaining-count label, active and inactive sprites, and a slide-in prompt. Awake
 * caches the counter position and the prompt's starting Y, which the reset and hide tweens go back
 * to.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class MegaMeterController : MonoBehaviour
{ 
	[SerializeField]
	protected Image m_meterFill = null;
	[SerializeField]
	protected Image m_megaCounter = null;
    [SerializeField]
    protected TextMeshProUGUI m_findMegaText = null;
	[SerializeField]
	protected TextMeshProUGUI m_levelText = null;
	[SerializeField]
	protected TextMeshProUGUI m_megaText = null;

	[SerializeField]
	protected SpriteRenderer m_megaSprActive = null;
	[SerializeField]
	protected SpriteRenderer m_megaSprInactive = null;

	public float MegasRemaining
	{
		get { return m_megasRemaining;  }
		set
		{
			m_megasRemaining = value;
			m_megaText.text = "X" + m_megasRemaining;
		}
	}
	protected float m_megasRemaining = 0f;

	protected Vector3 m_megaCounterPos = Vector3.zero;

    protected float m_findMegaTextStartYPos = 0f;

	[HideInInspector]
	public float ActiveMegas = 0f;

	void Awake()
	{
		if(m_megaCounter)
			m_megaCounterPos = m_megaCounter.transform.localPosition;

		if(m_findMegaText)
			m_findMegaTextStartYPos = m_findMegaText.transform.localPosition.y;
	}

	public void SetLevel(int p_level)
	{
		m_levelText.text = "LVL\n" + p_level;
	}

	public void SetMeterValue (float p_val) 
	{
		// The end-of-tween check picks the counter state: 0 resets it and 1 or more starts the
		// endless shake.
		m_meterFill.DOFillAmount(p_val, 1f).SetEase(Ease.OutCirc).OnComplete(() =>
		{
			if(p_val <= Mathf.Epsilon)
			{
				ResetMegaCounter();
			}
			else if(p_val >= 1f)
			{
				ShakeMegaCounter();
			}
		});
	}

	[ContextMenu("Shake Mega Counter")]
	public void ShakeMegaCounter()
	{
		// The shake and scale loop forever, so running counter tweens are killed before new ones
		// start.
		m_megaCounter.transform.DOKill(false);
		m_megaCounter.transform.DOShakePosition(0.5f, 1, 10, 90, false, true).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
		m_megaCounter.transform.DOScale(1.25f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);	
	}

	[ContextMenu("Reset Mega Counter")]
	public void ResetMegaCounter()
	{
		m_megaCounter.transform.DOKill(false);
		m_megaCounter.transform.DOScale(GlobalVars.instance.VEC3_ONE, 0.5f).SetEase(Ease.OutSine);
		m_megaCounter.transform.DOLocalMove(m_megaCounterPos, 0.5f).SetEase(Ease.OutSine);
	}

	public void OnMegaAdded()
	{
		ActiveMegas++;

		m_megaSprActive.gameObject.SetActive(true);
		m_megaSprInactive.gameObject.SetActive(false);

		// Rewinding before killing puts the sprite back where its shake began.
		m_megaSprActive.transform.DORewind();
		m_megaSprActive.transform.DOKill(false);
		m_megaSprActive.transform.DOShakePosition(1f, 2f, 20, 90, false, true).SetLoops(-1);
	}

	public void OnMegaPopped()
	{
		// Emptying the meter also resets the counter once the fill tween finishes.
		SetMeterValue(0f);

		MegasRemaining--;
		ActiveMegas--;

		// Only when the last active mega is popped does the shake stop and the inactive sprite
		// return.
		if(ActiveMegas == 0f)
		{
			m_megaSprActive.transform.DORewind();
			m_megaSprActive.transform.DOKill(false);

			m_megaSprActive.gameObject.SetActive(false);
			m_megaSprInactive.gameObject.SetActive(true);
		}
	}

	public void ShowFindMegaText()
	{
        m_findMegaText.transform.DOLocalMoveY(-35f, 0.5f).SetEase(Ease.OutBounce);
	}

	public void HideFindMegaText()
	{
        m_findMegaText.transform.DOLocalMoveY(m_findMegaTextStartYPos, 0.5f).SetEase(Ease.OutSine);
	}
}
