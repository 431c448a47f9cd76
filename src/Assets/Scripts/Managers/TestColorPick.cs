using UnityEngine;

public class TestColorPick : MonoBehaviour
{
	public Color m_color;

	private Color[] m_pixelData;

	private float m_pixelPerUnit;

	private int m_width;

	private int m_height;

	private void Awake()
	{
		SpriteRenderer component = GetComponent<SpriteRenderer>();
		m_pixelData = component.sprite.texture.GetPixels();
		m_pixelPerUnit = component.sprite.pixelsPerUnit;
		m_width = component.sprite.texture.width;
		m_height = component.sprite.texture.height;
	}

	private void Update()
	{
		if (!Input.GetMouseButtonDown(0))
		{
			return;
		}
		Vector3 vector = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		vector -= base.transform.position;
		int num = Mathf.RoundToInt(vector.x * m_pixelPerUnit);
		int num2 = Mathf.RoundToInt(vector.y * m_pixelPerUnit);
		if (num >= 0 && num < m_width && num2 >= 0 && num2 < m_height)
		{
			m_color = m_pixelData[num2 * m_width + num];
			Debug.Log("COLOR: " + m_color);
		}
	}
}
