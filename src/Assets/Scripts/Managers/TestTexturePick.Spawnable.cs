using UnityEngine;

public partial class TestTexturePick
{
	/// <summary>
	/// Picks a random pixel in [p_minX, p_maxX) x [p_minY, p_maxY) of the texture; true, with its coordinates, when it is opaque.
	/// </summary>
	private bool GetSpawnablePixelDataCoordinates(ref Vector2 p_coordinates, int p_minX, int p_maxX, int p_minY, int p_maxY)
	{
		int x = Random.Range(p_minX, p_maxX);
		int y = Random.Range(p_minY, p_maxY);
		if (m_pixelData[y * m_texWidth + x].a > 0f)
		{
			p_coordinates = new Vector2(x, y);
			return true;
		}
		return false;
	}
}
