/*
 * On each left click, reads the sprite texture's pixel under the mouse into m_color.
 */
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
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		m_pixelData = spriteRenderer.sprite.texture.GetPixels();
		m_pixelPerUnit = spriteRenderer.sprite.pixelsPerUnit;
		m_width = spriteRenderer.sprite.texture.width;
		m_height = spriteRenderer.sprite.texture.height;
	}

	private void Update()
	{
		if (!Input.GetMouseButtonDown(0))
		{
			return;
		}
		// Only translation is undone, so pixel (0, 0) sits at the object's position; GetPixels is
		// row-major from the bottom row. Example at 100 ppu: offset (1.5, 0.2) → pixel (150, 20).
		Vector3 localPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		localPos -= transform.position;
		int pixelX = Mathf.RoundToInt(localPos.x * m_pixelPerUnit);
		int pixelY = Mathf.RoundToInt(localPos.y * m_pixelPerUnit);
		if (pixelX >= 0 && pixelX < m_width && pixelY >= 0 && pixelY < m_height)
		{
			m_color = m_pixelData[pixelY * m_width + pixelX];
			Debug.Log("COLOR: " + m_color);
		}
	}
}
