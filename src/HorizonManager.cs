/*
 * Builds a scrolling, layered backdrop from an XML resource and, optionally, a rotating sun. Load
 * reads each layer's binary file name, base position, scale and scroll factors, and passes them to
 * Parse, which turns that file into a child layer object with one mesh-bearing child per stored
 * submesh. Each frame Update moves every layer to its base position plus the shared offset from
 * SetOffset times that layer's scroll factors, so layers with smaller factors move less. The sun
 * is either the four sprites from CreateSun or an assigned m_sun object, both turned by UpdateSun.
 */
using UnityEngine;
using System;
using System.IO;

public class HorizonManager : MonoBehaviour
{
	/// <summary>
	/// Both renderer fields and m_mesh are overwritten for every submesh Parse builds, so after
	/// loading they refer only to the last one.
	/// </summary>
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	public Mesh m_mesh;

	public int m_nLayerCount;
	public GameObject[] m_aLayers;
	/// <summary>
	/// Per-layer multipliers applied to m_oOffset in Update; indexed the same as m_aLayers and
	/// m_aLayerPos.
	/// </summary>
	public Vector2[] m_aScrollFactors;
	public Vector3[] m_aLayerPos;
	public Vector2 m_oOffset;

	bool m_bHasSun;
	UIDisplayObject[] m_oSunSprites;
	/// <summary>
	/// Sun rotation in degrees, accumulated by UpdateSun and reset to zero by CreateSun.
	/// </summary>
	float m_angle;
	Vector2	m_position;
	Vector2	m_scale;

	public GameObject m_sun;

	public void Load(string horizonFile)
	{
		TextAsset bytes = Resources.Load(horizonFile, typeof(TextAsset)) as TextAsset;
		// A missing resource returns before any field is touched, so earlier layers and sun state
		// stay as they were.
		if(bytes == null)
			return;
		
		m_bHasSun = false;
		XMLNode xml = XMLParser.Parse(bytes.text);
		// Selects every layer element under the first layers element; its count sizes all three
		// per-layer arrays.
		XMLNodeList layerNodes = xml.GetNodeList("layers>0>layer");
		m_nLayerCount = layerNodes.Count;
		m_aLayers = new GameObject[m_nLayerCount];
		m_aScrollFactors = new Vector2[m_nLayerCount];
		m_aLayerPos = new Vector3[m_nLayerCount];

		int i = 0;
		foreach(XMLNode node in layerNodes)
		{
			string file= node.GetValue("@obj");
			// Invariant culture makes "1.5" parse as one and a half whatever the device locale.
			float x = Convert.ToSingle(node.GetValue ("@x"), System.Globalization.CultureInfo.InvariantCulture);
			float y = Convert.ToSingle(node.GetValue ("@y"), System.Globalization.CultureInfo.InvariantCulture);
			float z = Convert.ToSingle(node.GetValue ("@z"), System.Globalization.CultureInfo.InvariantCulture);
			float scale = Convert.ToSingle(node.GetValue ("@scale"), System.Globalization.CultureInfo.InvariantCulture);
			float factorX = Convert.ToSingle(node.GetValue ("@scrollx"), System.Globalization.CultureInfo.InvariantCulture);
			float factorY = Convert.ToSingle(node.GetValue ("@scrolly"), System.Globalization.CultureInfo.InvariantCulture);
			
			Parse(i, file, x, y, z, scale, factorX, factorY);
			i++;
		}

		// Mirrors the root on both axes, so every layer and submesh below it is flipped too.
		transform.localScale = new Vector3(-1, -1, 1);//adapt to the opengl/whatever orientation
		m_oOffset = new Vector2(0, 0);

		if(xml.GetNode("sun>0")!=null)
		{
			XMLNode node= xml.GetNode("sun>0");
			float z = Convert.ToSingle(node.GetValue ("@z"), System.Globalization.CultureInfo.InvariantCulture);
			CreateSun(z);
		}
	}

	void Update()
	{
		for(int i = 0; i < m_nLayerCount; i++)
		{
			m_aLayers[i].transform.localPosition = new Vector3(
				m_aLayerPos[i].x + m_oOffset.x * m_aScrollFactors[i].x,
				m_aLayerPos[i].y + m_oOffset.y * m_aScrollFactors[i].y,
				m_aLayerPos[i].z);
		}

		// Seconds are turned into whole milliseconds by truncation, e.g. 0.0167 s becomes 16 ms.
		if(m_bHasSun || m_sun!=null)
			UpdateSun((int)(Time.deltaTime*1000.0f));
	}

	/// <summary>
	/// Binary layout read here: a mesh count, then per submesh a z-order float, a count plus x,y
	/// position floats, a count plus u,v floats, a count plus r,g,b,a floats, an index count plus
	/// 16-bit indices, a character count plus the texture name, and three tint floats.
	/// </summary>
	public void Parse(int nLayer, string file, float fX, float fY, float fZ, float fScale, float fFactorX, float fFactorY)
	{
		m_aScrollFactors[nLayer] = new Vector2(fFactorX, fFactorY);
		m_aLayerPos[nLayer] = new Vector3(fX, fY, fZ);

		TextAsset bytes = Resources.Load(file) as TextAsset;
		System.IO.Stream byteStream = new MemoryStream(bytes.bytes);
		System.IO.BinaryReader ms = new BinaryReader(byteStream);

		int numMeshes = ms.ReadInt32();
		GameObject go = new GameObject("layer");
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(fX, fY, fZ);
		go.transform.localScale = new Vector3(fScale, fScale, 1);
		// Stored before the submeshes are read so Update can move the whole layer through this one
		// object.
		m_aLayers[nLayer] = go;

		for(int i = 0; i < numMeshes; i++)
		{
			float zs = ms.ReadSingle();// in file: num meshes, zorder, pairs of floats, pairs of floats, pairs of bytes, pais of ?, texture name, numbers, bitmap name
		
			int numVerticesX2 = 0;
			
			
			
			numVerticesX2 = ms.ReadInt32();
			
			
			int numIndexes = numVerticesX2;
			Vector3[] vertices = new Vector3[numVerticesX2/2];
			// Each coordinate is rounded to the nearest even number: 5.3 halves to 2.65, rounds to
			// 3 and doubles to 6; -1.2 halves to -0.6, floors to -1 with remainder 0.4, so stays
			// -1 and gives -2.
			for(int i2 = 0; i2 < numVerticesX2; i2++)
			{
				float f = ms.ReadSingle();
				float f2 = f / 2.0f;
				int i3 = (int) Mathf.Floor(f2);
				float f3 = f2 - (float)i3;
				if(f3 < 0.5f)//round
				{
					f2 = (float) i3;
				}
				else
				{
					f2 = (float) (i3 + 1);
				}
				f = f2 * 2.0f;
				if((i2 & 1)==0)
				{
					vertices[i2/2].x = f;
				}
				else
				{
					vertices[i2/2].y = f;
				}
				vertices[i2/2].z = 0;
			}
			numVerticesX2 = ms.ReadInt32();
			Vector2[] uv = new Vector2[numVerticesX2/2];
			for(int i2 = 0; i2 < numVerticesX2; i2++)
			{
				float f = ms.ReadSingle();
				if((i2 & 1)==0)
				{
					uv[i2/2].x = f;
				}
				else
				{
					// V is flipped so the file's top-down texture coordinates match the mesh's
					// bottom-up convention.
					uv[i2/2].y = 1.0f - f;
				}
			}	
			numVerticesX2 = ms.ReadInt32();
			// Kept so the material choice below can tell whether this submesh carries vertex
			// colours at all.
			int cv = numVerticesX2;
			Color[] colors = new Color[numVerticesX2/4];
			for(int i2 = 0; i2 < numVerticesX2; i2++)
			{
				float f = ms.ReadSingle();
				if((i2&3)==0)
				{
					colors[i2/4].r = f;
				} 
				else if((i2&3)==1)
				{
					colors[i2/4].g = f;
				}
				else if((i2&3)==2)
				{
					colors[i2/4].b = f;
				}
				else if((i2&3)==3)
				{				
					colors[i2/4].a = f;
				}
			}

			int numIndices = ms.ReadInt32();
			int[] indixes;
			if(numIndices >0)
			{
				indixes = new int[numIndices];
				for(int i2 = 0; i2 < numIndices; i2++)
				{
					indixes[i2] = ms.ReadInt16();
				}
			}
			else
			{
				// With no stored indices the vertices are used in order: the position float count
				// halved is the vertex count, so 12 floats give indices 0 to 5.
				indixes = new int[numIndexes/2];
				for(int index = 0; index < numIndexes/2; index++)
				{
					indixes[index] =index; 
				}
			}

			numVerticesX2 = ms.ReadInt32();
			String textureName= String.Empty;
			if(numVerticesX2 >0)
			{
				char[] chars = new char[numVerticesX2];
				for(int i2 = 0 ; i2 < numVerticesX2; i2++)
				{
					// Characters are decoded with the reader's default UTF-8 encoding, so a count
					// of 7 reads 7 characters, not necessarily 7 bytes.
					chars[i2] = ms.ReadChar();
				}
				textureName = new string(chars);
			} 
			else 
			{
			}

			float ff1 = ms.ReadSingle();
			float ff2 = ms.ReadSingle();
			float ff3 = ms.ReadSingle();
			Color col = new UnityEngine.Color();
			// Each tint component is halved, so a stored 1.0 becomes 0.5.
			col.r = ff1 * 0.5f;
			col.g = ff2 * 0.5f;
			col.b = ff3 * 0.5f;
			col.a = 1.0f;

			bool same = false;
			
			if(!same)
			{	
				GameObject gs = new GameObject("submesh");
				gs.transform.parent = go.transform;
				meshFilter = (MeshFilter) gs.gameObject.AddComponent(typeof(MeshFilter));
				meshRenderer = (MeshRenderer) gs.gameObject.AddComponent(typeof(MeshRenderer));
		
				string textureFileName = "levels/shared/Horizon/" + textureName;
				
				Material s ;
				// Without vertex colours the submesh gets a textured material tinted by col; with
				// them it gets a vertex-coloured material with a fixed mid-grey colour and no
				// texture is loaded.
				if(cv == 0)
				{
					s = new Material(Shader.Find("2D Art for iPhone"));
				    s.mainTexture = Resources.Load(textureFileName, typeof(Texture)) as Texture;
				    s.color = col;
				}
				else
				{
					s = new Material(Shader.Find("Transparent/Vertex Colored"));
				    s.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
				}
				
				meshRenderer.sharedMaterial =s;
				meshFilter.sharedMesh = new Mesh();
				m_mesh = meshFilter.sharedMesh;

				m_mesh.Clear();
				m_mesh.vertices = vertices;
				m_mesh.uv = uv;
				m_mesh.colors = colors;
				m_mesh.triangles = indixes;
				
				if(textureName == "SN_Moon")
				{
					// Two named textures get fixed offsets and scales; every other submesh sits at
					// the layer origin. The z-order is divided by 100, so 250 places the submesh
					// at z 2.5.
					gs.transform.localPosition = new Vector3(190, 115, zs/100.0f);
					gs.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
				}
				else if(textureName == "BL_Clouds")
				{
					gs.transform.localPosition = new Vector3(0.0f, -10, zs/100.0f);
					gs.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
				}
				else
				{
					gs.transform.localPosition = new Vector3(0.0f, 0.0f, zs/100.0f);
					gs.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				}
			}
		}
		ms.Close();
		byteStream.Close();
	}
	public void SetOffset(Vector2 offset)
	{
		// Horizontal input is quartered while vertical passes unchanged: an offset of (8,4)
		// becomes (2,4), and a layer with scroll factors (0.5,1) then shifts by (1,4).
		m_oOffset.x = offset.x * 0.25f;
		m_oOffset.y = offset.y * 1f;		
	}
	
	public static HorizonManager Create()
	{
		GameObject go = new GameObject("Horizon");
		return (HorizonManager) go.AddComponent(typeof(HorizonManager));
	}

	public void Release()
	{
		// Sun sprites exist only after CreateSun, so they are destroyed only then; destroying this
		// object also removes the child layers.
		if(m_bHasSun)
		{
			for(int i=0; i<4; i++)
				GameObject.Destroy(m_oSunSprites[i].gameObject);
		}
		GameObject.Destroy(this.gameObject);
	}

	public void CreateSun(float fZ)
	{
		m_oSunSprites = new UIDisplayObject[4];
		int xx = (int)(410 * GfxManager.VISUAL_SCALE_MODIFIER_X);
		int yy = (int)(130 * GfxManager.VISUAL_SCALE_MODIFIER_Y);
		// The x position goes through the visual scale modifier and then the interface's own x
		// scaling, while y is only scaled and then negated when applied.
		int x = UserInterface.GetScaledXPos(xx);
		for(int i=0; i<4; i++)
		{
			m_oSunSprites[i] = UIDisplayObject.Create("Sun", 0, 0, fZ, "levels/shared/Horizon/BL_Sun", string.Empty);
			m_oSunSprites[i].SetPosition(x, -(int)yy);
			m_oSunSprites[i].SetScale(1.75f);
			m_oSunSprites[i].SetBottomRightAnchor();
			// Sprite 0 is unflipped and the others are flipped horizontally, vertically and both
			// ways, all at the same position and turned together by UpdateSun.
			switch(i)
			{
			case 1:
				m_oSunSprites[i].SetFlip(true, false);
				break;
			
			case 2:
				m_oSunSprites[i].SetFlip(false, true);
				break;
				
			case 3:
				m_oSunSprites[i].SetFlip(true, true);
				break;
			}
		}
		
		m_angle = 0;
		m_bHasSun = true;
	}
	
	public void UpdateSun(int delta)
	{
		// Turns 15 degrees per second: a 16 ms frame adds 0.24 degrees.
		m_angle += 15 * delta * 0.001f;
		// An assigned m_sun takes precedence and the sprites are left alone; otherwise the sprites
		// must exist, which Update ensures by calling here only when m_bHasSun is set or m_sun is
		// assigned.
		if(m_sun==null)
		{
			for(int i=0; i<4; i++)
			{
				m_oSunSprites[i].SetAngle(m_angle);
			}
		}
		else
		{
			m_sun.transform.localEulerAngles = new Vector3(0, 0, m_angle);
		}
	}
}
