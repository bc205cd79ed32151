using UnityEngine;

public class AARect
{
	/// <summary>
	/// Upper corner; nothing keeps it at or above m_vMin, so GetWidth and GetHeight can return
	/// negative values.
	/// </summary>
	public Vector2 m_vMax;

	public Vector2 m_vMin;

	public AARect() {
		this.m_vMin.x = 0f;
		this.m_vMin.y = 0f;
		this.m_vMax.x = 0f;
		this.m_vMax.y = 0f;
	}

	public AARect(int minX, int minY, int maxX, int maxY) {
		this.m_vMin.x = (float)minX;
		this.m_vMin.y = (float)minY;
		this.m_vMax.x = (float)maxX;
		this.m_vMax.y = (float)maxY;
	}

	public Vector2 GetCenter() {
		// Midpoint of the two corners: min (0,0) and max (4,2) give (2,1).
		return new Vector2((this.m_vMax.x + this.m_vMin.x) / 2f, (this.m_vMax.y + this.m_vMin.y) / 2f);
	}

	/// <summary>
	/// Each coordinate is truncated to int first, so 1.9 counts as 1; the max sides are tested with
	/// a strict greater-than and the min sides inclusively.
	/// </summary>
	public bool Overlaps(AARect other) {
		int minX = (int)this.m_vMin.x;
		int maxX = (int)this.m_vMax.x;
		int otherMinX = (int)other.m_vMin.x;
		int otherMaxX = (int)other.m_vMax.x;
		int minY = (int)this.m_vMin.y;
		int maxY = (int)this.m_vMax.y;
		int otherMinY = (int)other.m_vMin.y;
		int otherMaxY = (int)other.m_vMax.y;
		return maxX > otherMinX && minX <= otherMaxX && maxY > otherMinY && minY <= otherMaxY;
	}

	public float GetWidth() {
		return this.m_vMax.x - this.m_vMin.x;
	}

	public float GetHeight() {
		return this.m_vMax.y - this.m_vMin.y;
	}
}
