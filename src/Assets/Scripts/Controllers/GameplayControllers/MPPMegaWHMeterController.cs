/*
 * Drives a horizontal meter marker whose position tracks a value between 0 and the bar width, and
 * tints two child marker images by the current mega's completion. Each frame, Update drains the
 * value and moves the marker, except while a SetMeterValue tween is running. AddMeterValue pushes
 * the value up. SetMegaWH and ClearMegaWH choose which mega drives the marker colours.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MPPMegaWHMeterController : MonoBehaviour
{
	private float m_barValue = 0f;
	private float m_barWidth = 0f;
	private float m_barBaseAddRate = 0f;

	/// <summary>
	/// While true, Update skips draining and recolouring and AddMeterValue ignores input; only the
	/// OnComplete of SetMeterValue's move tween clears it.
	/// </summary>
	private bool m_isPopping = false; //used by this class to stop updating mechanics when animation happening

 	[SerializeField]
	protected GameObject m_meterMarker = null;
	/// <summary>
	/// Taken in Awake as the first and second Image found under m_meterMarker, so that object needs
	/// at least two Images in hierarchy order.
	/// </summary>
	protected Image m_greenMarker;
	protected Image m_redMarker;

	protected MPPMegaWhiteHead m_currentMegaWH;

	protected float m_barDepletionRate = 0f;
	private float m_barStart = 0f;
	private float m_minSweetSpot = 0f;
	private float m_maxSweetSpot = 0f;

	/// <summary>
	/// Seconds to wait before the SetMeterValue tweens start when p_delay is true.
	/// </summary>
	private float METER_DELAY = 0.75f;

	public bool IsInSweetSpot
	{
		// Both bounds are exclusive: with width 350 the value must lie strictly between 199.5 and
		// 301.
		get{ return m_barValue > m_minSweetSpot && m_barValue < m_maxSweetSpot;}
	}

	public bool IsOverBarWidth
	{
		get{ return m_barValue > m_barWidth;}
	}

	public float BarWidth
	{
		get{ return m_barWidth;}
	}

	public float BarAddRate
	{
		get{ return m_barBaseAddRate; }
	}

	void Awake()
	{
		m_barValue = 0f;
		m_barWidth = 350f;
		// Half the width, so a local x of -m_barStart + value maps 0 to -175 and 350 to +175.
		m_barStart = m_barWidth * 0.5f;
		
		m_minSweetSpot = m_barWidth * 0.57f;
		m_maxSweetSpot = m_barWidth * 0.86f;

		// Drains 35 units per second; the add rate is three times that, 105.
		m_barDepletionRate = m_barWidth * 0.1f;
		m_barBaseAddRate = m_barDepletionRate * 3f;

		if(m_meterMarker != null)
		{
			m_greenMarker = m_meterMarker.GetComponentsInChildren<Image>()[0];
			m_redMarker = m_meterMarker.GetComponentsInChildren<Image>()[1];
		}
	}

	public void SetMegaWH(MPPMegaWhiteHead p_megaWH)
	{
		m_currentMegaWH = p_megaWH;
	}

	public void ClearMegaWH()
	{
		m_currentMegaWH = null;
	}

    private void Update()
    {
		if(m_isPopping)
			return;

		//this runs independently of controlling megaWH
        if (m_barValue > 0f)
		{
			// Frame-rate independent drain, clamped at 0 so the marker stops at the left end.
			m_barValue -= Time.deltaTime * m_barDepletionRate;

			if(m_barValue < 0f)
				m_barValue = 0f;
				
			Vector3 newPos = new Vector3(-m_barStart + m_barValue, 0f, 0f);
			m_meterMarker.transform.localPosition = newPos;
		}

		if(m_currentMegaWH != null && !m_isPopping)
		{
			// Green alpha follows completion and red gets the rest, e.g. 0.25 gives green 0.25 and
			// red 0.75; RGB is kept.
			float greenFill = m_currentMegaWH.GetCompletionPercentage; 
			float redFill = 1f - greenFill;

			Color green = new Color(m_greenMarker.color.r, m_greenMarker.color.g, m_greenMarker.color.b, greenFill);
			Color red =  new Color(m_redMarker.color.r, m_redMarker.color.g, m_redMarker.color.b, redFill);

			m_greenMarker.color = green;
			m_redMarker.color = red;
		}
    }

	public void SetMeterValue(short p_val, bool p_delay)
	{
		m_barValue = p_val;
		// Setting this before tweening stops Update's per-frame positioning from fighting the move
		// tween.
		m_isPopping = true;

		if(p_delay)
		{
			m_greenMarker.DOFade(0f, 1f).SetDelay(METER_DELAY);
			m_redMarker.DOFade(1f, 1f).SetDelay(METER_DELAY);
			m_meterMarker.transform.DOLocalMoveX(-m_barStart + m_barValue, 1f).SetEase(Ease.OutCirc).SetDelay(METER_DELAY).OnComplete(() =>
			{
				m_isPopping = false;
			});
		}
		else
		{
			m_greenMarker.DOFade(0f, 1f);
			m_redMarker.DOFade(1f, 1f);
			m_meterMarker.transform.DOLocalMoveX(-m_barStart + m_barValue, 1f).SetEase(Ease.OutCirc).OnComplete(() =>
			{
				m_isPopping = false;
			});
		}
	}

	public void AddMeterValue(float p_val)
	{
		if(m_isPopping)
			return;

		m_barValue += p_val;

		// Past the width the marker tweens to local x 0 instead of following the value; the value
		// itself is not clamped.
		if(m_barValue > m_barWidth)
		{
			m_meterMarker.transform.DOLocalMoveX(0f, 1f).SetEase(Ease.OutCirc);
		}
		else
		{
			Vector3 newPos = new Vector3(-m_barStart + m_barValue, 0f, 0f);
			m_meterMarker.transform.localPosition = newPos;
		}
	}
}
