/*
 * Renders a string as a mesh with a GlFont's material. Create builds the GameObject, and Init must
 * follow to attach the mesh components, material and an empty mesh. SetText then rebuilds the
 * geometry from the font. Positions are given in pixels with y pointing down, and are converted to
 * local units by the font's pixel scale.
 */
using UnityEngine;

public class GlFontString : MonoBehaviour
{
	private GlFont m_font;
	private MeshFilter m_meshFilter;
	private MeshRenderer m_meshRenderer;
	private Mesh m_mesh;
	
	public string m_text;
	
	private Vector2[] m_uvs;
	private Vector3[] m_vertices;
	
	private int m_vertexSize;
	
	private Vector3 m_position;
	
	private Vector2 m_oPixelPosition;

	public static GlFontString Create()
	{
		GameObject gameObject = new GameObject("FontString");
		
		GlFontString oRet = (GlFontString)gameObject.AddComponent(typeof(GlFontString));
		
		return oRet;
	}
	
	/// <summary>
	/// Must run before SetText, SetPosition, SetColor or OnDestroy, since they use the font,
	/// renderer and mesh set here.
	/// </summary>
	public void Init(GlFont oFont)
	{
		m_font = oFont;
		m_vertexSize = 0;
		
		m_meshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		m_meshRenderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
	
		m_meshRenderer.material = oFont.m_material;
		
		m_meshFilter.sharedMesh = new Mesh();
		
		m_mesh = m_meshFilter.sharedMesh;
	}
	
	/// <summary>
	/// Reading renderer.material gives this renderer its own material copy, so that copy is
	/// destroyed here together with the mesh created in Init.
	/// </summary>
	void OnDestroy()
	{
		Destroy(m_meshRenderer.material);
		Destroy(m_mesh);
	}
	
	public virtual void Release()
	{
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Keeps the pixel position so GetOriginalPosition can return it, then places the string at the
	/// default depth of -1.8.
	/// </summary>
	public void SetOriginalPosition(Vector2 position)
	{
		m_oPixelPosition = position;
		this.SetPosition(m_oPixelPosition);
	}
	
	public void SetPosition(Vector2 position)
	{
		this.SetPosition(position, -1.8f);
	}
	
	/// <summary>
	/// For example, (10, 100) becomes y = -100 + 384 = 284, then both axes are multiplied by
	/// m_fPixelScale; zorder is used as z unchanged.
	/// </summary>
	public void SetPosition(Vector2 position, float zorder)
	{
		position.y = -position.y;
		position.y += 384;
		
		m_position.x = position.x * m_font.m_fPixelScale;
		m_position.y = position.y * m_font.m_fPixelScale;
		m_position.z = zorder;
		
		transform.localPosition = m_position;
	}
	
	public Vector2 GetOriginalPosition()
	{
		return m_oPixelPosition;
	}
	
	public int GetHeight()
	{
		return m_font.GetHeight();
	}
	
	public void SetText(string text)
	{
		m_text = text;
		
		// Six vertices per character; an empty string gives zero-length arrays and an empty mesh.
		m_vertexSize = m_text.Length*6;
		m_uvs = new Vector2[m_vertexSize];
		m_vertices = new Vector3[m_vertexSize];

		m_font.SaveString(m_text, m_vertices, m_uvs);
		
		
		// Clearing first stops the old triangle indices from pointing past a shorter new vertex
		// array.
		m_mesh.Clear();
		m_mesh.vertices = m_vertices;
		m_mesh.uv = m_uvs;
		
		// Each triangle takes three consecutive vertices and none are shared, so the indices are
		// simply 0 to n-1.
		int[] newTri = new int[m_vertexSize];
		
		for(int i = 0; i< m_vertexSize; ++i)
		{
			newTri[i] = i;
		}
		
		m_mesh.triangles = newTri;
	}
	
	public void SetVisible(bool bVisible)
	{
		m_meshRenderer.enabled = bVisible;
	}
	
	public void SetColor(float fR, float fG, float fB, float fA)
	{
		Color tint = new Color(fR, fG, fB, fA);
		m_meshRenderer.material.SetColor("_Color", tint);
	}
}
