/*
 * Lays out a text into rows of GlFontString children and shows only those inside a vertical
 * window. Create and SetText both run DoLayout. DoLayout destroys the old strings, has
 * TextLayouter lay the text out at m_nWidth, and makes one string for each text-draw command. Text
 * shorter than m_nHeight is centred and cannot scroll; longer text scrolls through m_dy within
 * limits. Each Update places strings that overlap the window, offset by m_nX, m_nY and m_dy, and
 * hides the rest.
 */
using UnityEngine;
using System.Collections.Generic;

using System.IO;


public class UITextDisplay : MonoBehaviour
{
	private List<GlFontString> m_strings = new List<GlFontString>();
	
	public int			m_nX;
	public int			m_nY;
	public int			m_nWidth;
	public int			m_nHeight;
	public float		m_fXPos = 0f;
	public float		m_fYPos = 0f;
	public float		m_fZPos = 0f;
	public float		m_fWidth = 0f;
	public float		m_fHeight = 0f;
	
	TextLayouter m_layouter;
	TextLayouter.Layout m_layout;
	
	public int			m_dy;
	public bool			m_textFitsVerticaly;
	bool m_bVisible;
	
	public string		m_tid;
	
	public UITextDisplay()
	{
	}
	
	public void SetUIVisible( bool bVisible )
	{
		m_bVisible = bVisible;
	}
	
	public static UITextDisplay Create( string name, int nX, int nY, float fZ, string tId, int nWidth, int nHeight ) {
		GameObject textDisplayObj = new GameObject(name);
		UITextDisplay textDisplay = (UITextDisplay)textDisplayObj.AddComponent(typeof(UITextDisplay));
		textDisplay.m_nX = nX;
		textDisplay.m_nY = nY;
		textDisplay.m_tid = tId;
		textDisplay.m_nWidth = nWidth;
		textDisplay.m_nHeight = nHeight;
		
		// Init must come first, because it creates the layouter that DoLayout uses.
		textDisplay.Init();
		textDisplay.DoLayout(Texts.GetTexts().Get(textDisplay.m_tid));
		
		return textDisplay;
	}
	
	public void Init()
	{
		m_dy = 0;
		m_textFitsVerticaly = false;
		
		m_layout = new TextLayouter.Layout();
		m_layouter = new TextLayouter();
		m_layouter.SetResourcesPool(this);
		
		m_bVisible = true;
	}
	
	public void DoLayout(string text)
	{
		// Destroying the previous strings stops a new layout from stacking on top of the old one.
		foreach (GlFontString old in m_strings)
		{
			Destroy(old.gameObject);
		}
		m_strings.Clear();
		
		TextLayouter layouter = m_layouter;
		
		m_dy = 0;
		m_textFitsVerticaly = false;
		
		layouter.Init(text);
        m_layout = layouter.DoLayout(m_nWidth, m_layout);
		
		if (m_layout.size.height < m_nHeight)
		{
			m_textFitsVerticaly = true;
			// For example, a height of 200 with text 120 tall centres it with m_dy 40.
			m_dy = (m_nHeight - m_layout.size.height) / 2;
		}
		else
		{
			m_textFitsVerticaly = false;
		}
		
		for (int i = 0; i < m_layout.rows.Count; ++i)
		{
			TextLayouter.Row row = m_layout.rows[i];
			
			for (int j = 0; j < row.items.Count; ++j)
			{
				TextLayouter.Drawable drawable = row.items[j];
				
				// Commands other than text drawing create no object.
				if (drawable.command.type == TextCommandsParser.TextCommandType.COMMAND_DRAW_TEXT)
				{
					GlFontString fs = GlFontString.Create();
					fs.Init(drawable.font);
					fs.transform.parent = this.transform;
					fs.SetText(drawable.command.argument);
					
					fs.SetOriginalPosition(new Vector2(drawable.x, drawable.y));
					
					m_strings.Add(fs);
				}
			}
		}
	}
	
	public void Scroll(int dy)
	{
		if (m_textFitsVerticaly)
		{
			return;
		}
		
		m_dy += dy;
		
		// Keeps m_dy between 0 and half the window minus the layout height. With layout height 500
		// and window 200, m_dy stays within [-400, 0], so the end of the text can rise to
		// mid-window.
		if (m_dy > 0)
		{
			m_dy = 0;
		}
		else
		{
			if (m_dy < (-m_layout.size.height + (m_nHeight) / 2))
			{
				m_dy = -m_layout.size.height + (m_nHeight) / 2;
			}
		}
	}
	
	public void SetText(string text)
	{
		DoLayout(text);
	}
	
	public GlFont GetFont(string fontId)
	{
		// Each call creates a new GlFont as a child of this display.
		GlFont fnt = GlFont.Create(fontId);
		fnt.transform.parent = this.gameObject.transform;
		
		string asset = fontId;
		
		fnt.Init(asset);
		
		return fnt;
	}
	
	public GlFont GetDefaultFont()
	{
		string asset = "medium";
		GlFont font = GlFont.Create(asset);
		
		font.Init("font_medium");
		font.transform.parent = this.gameObject.transform;
		return font;
	}

	public Texture GetImage(string imageName)
	{
		return null;
	}
	
	public string GetTid()
	{
		return m_tid;
	}
	
	void Update()
	{
		// The window in layout coordinates: m_dy -100 with height 200 covers 100 to 300.
		int				firstDrawY = -m_dy;
		int				lastDrawY = firstDrawY + m_nHeight;
		GlFontString	fs = null;
		
		for (int i = 0; i < m_strings.Count; i++)
		{
			fs = m_strings[i];
			
			if (! m_bVisible)
			{
				fs.SetVisible(false);
				continue;
			}
			
			Vector2		pos = fs.GetOriginalPosition();
			int			fsy = (int) pos.y;
			int			fsh = fs.GetHeight();
			
			// Partly visible strings are still shown.
			if (((fsy + fsh) > firstDrawY) && (fsy < lastDrawY))
			{
				pos.x += m_nX;
				// The y position becomes layout y minus m_nY plus m_dy.
				pos.y -= (m_nY - m_dy);
				
				fs.SetPosition(pos);
				fs.SetVisible(true);
			}
			else
			{
				fs.SetVisible(false);
			}
		}
	}
}
