/*
 * Builds an on-screen image from a texture resource and keeps both its world placement and a
 * screen-pixel hit box. Create loads the texture, derives the pixel size, sets up the Sprite and
 * then places it through SetPosition. The pixel-to-world factor m_fPixelScale, the size fields and
 * m_fXPos/m_fYPos are shared by every later call. m_rect is only rebuilt by SetPosition and
 * SetRealPosition, so calls that scale or re-anchor leave it unchanged.
 */
using UnityEngine;

public class UIDisplayObject : MonoBehaviour {
	
	public bool m_showrect = false;
	public bool m_optionClassic = true;
	public bool showPosition;
	public int m_nX;
	public int m_nY;
	public int m_nWidth;
	public int m_nHeight;
	public float m_fXPos;
	public float m_fYPos;
	public float m_fZPos;
	public float m_fWidth;
	public float m_fHeight;
	public float m_rHeight;
	public float m_rWidth;
	public float m_scale;
	public Rect m_rect;
	public float m_fPixelScale;
	public Material m_material;
	public Sprite m_oSprite;
	
	public UIDisplayObject m_oDisplayObject;
	
	/// <summary>
	/// The scale factor is capped at 0.6 and halved again on low resolution unless fileString
	/// starts with "dpad". For example, a 1000x500 texture with factor 1.0 becomes 600x300, or
	/// 300x150 on low resolution. The material created here belongs to this object and is released
	/// in OnDestroy.
	/// </summary>
	public static UIDisplayObject Create(string name, int nX, int nY, float fZ, string fileString, string altfilestring, float scalefactor)
	{
		GameObject oDisplayObject = new GameObject(name);
		UIDisplayObject oThis = (UIDisplayObject)oDisplayObject.AddComponent(typeof(UIDisplayObject));
		oThis.m_fPixelScale = GfxManager.m_pixelScale;
		
		
		oThis.m_nX = nX;
		oThis.m_nY = nY;
		oThis.m_rHeight=0;
		oThis.m_rWidth=0;
		
		oThis.m_material = new Material(Shader.Find("2D Art for iPhone"));
		oThis.m_material.mainTexture = (Texture)Resources.Load(fileString, typeof(Texture));
		
		// If both paths fail, mainTexture stays null and the width read below throws.
		if(oThis.m_material.mainTexture==null)
		{
			oThis.m_material.mainTexture = (Texture)Resources.Load(altfilestring, typeof(Texture));
		}
		
		int nTextW = oThis.m_material.mainTexture.width;
		int nTextH = oThis.m_material.mainTexture.height;
		
		
		if(scalefactor>0.6f)
		{
			scalefactor=0.6f;
		}
		
		if(Game.GetGame().IsLowRes()==false || fileString.StartsWith("dpad"))
		{
			oThis.m_nWidth = (int)(nTextW*scalefactor);
			oThis.m_nHeight = (int)(nTextH*scalefactor);
		}
		else
		{
			oThis.m_nWidth = (int)(nTextW*scalefactor*0.5f);
			oThis.m_nHeight = (int)(nTextH*scalefactor*0.5f);
		}
		
		
		oThis.m_oSprite = (Sprite)oDisplayObject.AddComponent(typeof(Sprite));
		oThis.m_scale=scalefactor;
		
		oThis.m_fWidth = oThis.m_nWidth * oThis.m_fPixelScale;
		// A height of exactly 768 pixels is drawn one pixel taller.
		if(oThis.m_nHeight == 768)
		{
			oThis.m_fHeight = (oThis.m_nHeight+1) * oThis.m_fPixelScale;
		}
		else
		{
			oThis.m_fHeight = oThis.m_nHeight * oThis.m_fPixelScale;
		}
		
		oThis.m_oSprite.Setup(oThis.m_fWidth,
		                      oThis.m_fHeight,
		                      new Vector2(0, nTextH),
		                      new Vector2(nTextW, nTextH),
		                      oThis.m_material);
		oThis.m_oSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
		
		// For images wider than 1024 pixels, the image moves left by half the overflow. A width of
		// 1200 moves nX left by 88.
		if(oThis.m_nWidth>1024)
		{
			int nOffsetX = (oThis.m_nWidth - 1024)/2;
			nX -= nOffsetX;
		}
		
		// SetPosition reads m_fZPos, so it must be set before that call.
		oThis.m_fZPos = fZ;
		oThis.m_oDisplayObject = oThis;
		oThis.SetPosition(nX, nY);
		
		oThis.m_oSprite.autoResize = true;
		
		return oThis;
	}
	
	public static UIDisplayObject Create(string name, int nX, int nY, float fZ, string fileString, string altfilestring)
	{
		return Create (name, nX, nY, fZ, fileString, altfilestring, 1.0f);
	}
	
	public void OnDestroy() {
		Destroy(m_material); // this is very important for performance
	}
	
	public void SetUIVisible(bool bVisible)
	{
		if(!bVisible)
		{
			m_oSprite.Hide(true);
		}
		else
		{
			m_oSprite.Hide(false);
		}
	}
	
	void Update()
	{
		if(showPosition)
		{
			Debug.Log(Camera.main.WorldToViewportPoint(m_oSprite.transform.position));
			showPosition=false;
		}
	}
	
	/// <summary>
	/// The centre moves by half the size change, so with the middle-centre anchor the right and
	/// bottom edges stay fixed. For a width of 100 at scale 0.5, the centre moves 25 units right.
	/// m_rect is not updated.
	/// </summary>
	public void SetScale(float fScale)
	{
		float fodw = m_fWidth;
		float fodh = m_fHeight;
		
		m_oSprite.transform.localPosition = new Vector3( (m_fXPos + ((fodw  - (fodw * fScale)) / 2.0f)),
		                                                (m_fYPos - ((fodh - (fodh * fScale)) / 2.0f) ),
		                                                 m_fZPos);
		
		m_oSprite.width = fodw * fScale;
		m_oSprite.height = fodh * fScale;
	}
	
	public void SetFlip(bool bHoriz, bool bVert)
	{
		float fHoriz = 1.0f;
		float fVert = 1.0f;

		if(bHoriz)
		{
			fHoriz = -1.0f;
		}
		
		if(bVert)
		{
			fVert = -1.0f;
		}
		
		// Both axes are rewritten on every call, so flipping one axis clears an earlier flip of
		// the other.
		m_oSprite.transform.localScale = new Vector3(fHoriz, fVert, 1.0f);
	}
	
	public void SetAlpha(float fAlpha)
	{
		// RGB is always reset to 0.5, so this call also replaces any earlier tint.
		m_oSprite.gameObject.GetComponent<Renderer>().sharedMaterial.color = new Color(0.5F, 0.5F, 0.5F, fAlpha);
	}
	
	public void SetAngle(float fAngle)
	{
		m_oSprite.transform.localEulerAngles = new Vector3(0.0f, 0.0f, fAngle);
	}

	
	public void SetUVCoords(Rect oUVRect)
	{
		// This updates the stored world size, so later SetPosition and SetScale calls use the new
		// region's size.
		m_fWidth = (oUVRect.width * m_fPixelScale);
		m_fHeight = (oUVRect.height * m_fPixelScale);
		
		m_oSprite.Setup(m_fWidth, m_fHeight, new Vector2(oUVRect.x, oUVRect.y), new Vector2(oUVRect.width, oUVRect.height));
	}
	
	/// <summary>
	/// nX and nY become the left and top edges: each is shifted by one, and Y is raised by 384. For
	/// example, (0,0) with pixel scale 1 and a 100x50 image gives a centre at (51,360). The hit box
	/// is centred on the sprite's screen point and uses the SetRectSize override when it is
	/// non-zero.
	/// </summary>
	public void SetPosition(int nX, int nY)
	{
		nX++;
		nY++;
		nY+=384;
		
		m_fXPos = (nX * m_fPixelScale) + (m_fWidth * 0.5f);
		m_fYPos = (nY * m_fPixelScale) - (m_fHeight * 0.5f);
		
		m_oSprite.transform.localPosition = new Vector3(m_fXPos, m_fYPos, m_fZPos);
		
		Vector2 screenpos=Camera.main.WorldToScreenPoint(m_oSprite.transform.position);
		float xsize =  (m_rWidth!=0?m_rWidth:m_nWidth);
		float ysize =  (m_rHeight!=0?m_rHeight:m_nHeight);
		m_rect = new Rect(screenpos.x-(xsize/2),screenpos.y-(ysize/2),xsize,ysize);		                       
		                       
	}
	
	public void SetRectSize(float x,float y)
	{
		// Values are truncated after scaling. A result of zero falls back to the image size, and
		// the override only takes effect on the next positioning call.
		m_rHeight = (int)(y*m_scale);
		m_rWidth =(int) (x*m_scale);
	}
	public void SetRealPosition(Vector2 nPostion)
	{
		// nPostion is in viewport units, from 0 to 1 across the screen. The world position is set
		// directly rather than the local one.
		Vector3 normpixpos=Camera.main.ViewportToWorldPoint(nPostion);
		
		m_fXPos = normpixpos.x;
		m_fYPos = normpixpos.y;


		m_oSprite.transform.position = new Vector3(normpixpos.x, normpixpos.y, m_fZPos);
		
		float xsize =  (m_rWidth!=0?m_rWidth:m_nWidth);
		float ysize =  (m_rHeight!=0?m_rHeight:m_nHeight);

		Vector2 screenpos=Camera.main.ViewportToScreenPoint(nPostion);
		
		m_rect = new Rect(screenpos.x-(xsize/2),screenpos.y-(ysize/2),xsize,ysize);	
		
	}
	
	

	
	public void SetBottomRightAnchor()
	{
		m_oSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT);
	}
	
	public void SetMiddleLeftAnchor()
	{
		m_oSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT);
	}
	
	public void SetTopLeftAnchor()
	{
		m_oSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
	}
}
