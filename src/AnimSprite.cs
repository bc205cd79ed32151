/*
 * Plays multi-part sprite animations described by an XML asset, drawing on the shared templates
 * cached by AnimSpriteManager. On Start, Parse fetches or builds the cached entry for the
 * definition's name and clones its part sprites as children of this object. It also copies the
 * per-animation names, frame counts, display rects and part counts. PlayAnim shows and starts the
 * parts the chosen animation uses, hides the rest, and hooks part 0's callbacks to the listener
 * and the optional self-destruction. Position is stored in pixels and converted with GfxManager's
 * pixel scale once started. Colour and alpha changes are flagged and pushed to each part's
 * renderer material in Update.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class AnimSprite : MonoBehaviour 
{
		
	const int  m_nMaxParts = 22;
	

    //constructor, destructor
    public AnimSprite()
	{
        m_oPixelPos = new Vector3 ( 0, 0, 0 );
		m_oInitAnim = string.Empty;
		m_alpha = 1.0f;
		// Grey is the default tint and matches ResetColor, but Parse replaces it with the
		// material's _Color when the material has that property.
		m_Color = Color.grey;
		
		var listtemp = new List<string>();
		listtemp.Add("dragon");
		listtemp.Add("creeper");
		listtemp.Add("exitflag");
		listtemp.Add("levelmarker");
		listtemp.Add("teleporter");
		listtemp.Add("fire_small");
		listtemp.Add("fire_big");
		
		m_exceptions = listtemp;
        }
    /// <summary>
    /// Destroys only materials this component produced: the one Parse created when none was
    /// assigned, and the per-renderer instances gathered by _UpdateColorValue.
    /// </summary>
    void OnDestroy() 
	{ 
	    if (m_newMaterial != null) { Destroy(m_newMaterial); }
	    foreach (Material partMaterial in m_partMaterials) { Destroy(partMaterial); }
    }
	//---------------------------------
	public TextAsset m_xmlDefinition;
	public Material m_Material;
	/// <summary>
	/// Set only when Parse had to create the material itself, so an assigned m_Material is never
	/// destroyed here.
	/// </summary>
	private Material m_newMaterial;
	/// <summary>
	/// Each material instance touched by _UpdateColorValue, listed once.
	/// </summary>
	private List<Material> m_partMaterials = new List<Material>();
	public Shader m_Shader;
	
	[HideInInspector]
	public string[] m_animList;
	/// <summary>
	/// Index into m_animList; Update compares it with m_lastAnim, so assigning it from outside
	/// triggers PlayAnim on the next frame.
	/// </summary>
	[HideInInspector]
	public int m_animIndex;
	/// <summary>
	/// These arrays run in parallel, one entry per animation, copied from the cached LoadedSprite
	/// in Parse.
	/// </summary>
	int[] m_animMaxFrames;
	Rect[] m_animDisplayRects;
	int m_lastAnim;
	
	Sprite[] m_oSprite;
    int m_nSpriteCount;
    /// <summary>
    /// Number of leading part sprites each animation uses; parts at or above this index are hidden
    /// while it plays.
    /// </summary>
    int[] m_aSpritesPerAnim;
    private float m_fPixelScale;


    public AnimationListener m_animListener;
    bool m_bStarted;
    /// <summary>
    /// Position in pixel units; x and y are multiplied by m_fPixelScale when applied, and z is used
    /// as is.
    /// </summary>
    Vector3 m_oPixelPos;

    [HideInInspector]
    public string m_oInitAnim;
    
    /// <summary>
    /// Passed to the loader, where it changes how the XML pixel coordinates are scaled into UVs.
    /// </summary>
    public bool m_hiresexception;
    Rect m_displayRect;
    /// <summary>
    /// Once PlayAnim succeeds for the first time, the display rect is fixed to that animation's
    /// rect, and later plays leave it unchanged.
    /// </summary>
    bool m_displayRectSet;
    bool m_removeAtEnd;
    float m_alpha;
    private Color m_Color;
    private List<string> m_exceptions;
    private bool m_dirtyAlpha;
    private bool m_dirtyColor;

    /// <summary>
    /// m_lastAnim is synced before parsing so Update does not replay the inspector index at once.
    /// m_bStarted is set before the deferred PlayAnim, because PlayAnim called before Start only
    /// stores the name.
    /// </summary>
    public void Start() {
		m_exceptions.Add("giana_normal");
		m_exceptions.Add("giana_punk");
		m_exceptions.Add("giana_transition");
		m_exceptions.Add("gianashot");
		
        m_fPixelScale = GfxManager.m_pixelScale;
        
        m_lastAnim = m_animIndex;
        
        Parse();
        transform.localPosition = new Vector3( m_oPixelPos.x * m_fPixelScale, m_oPixelPos.y * m_fPixelScale, m_oPixelPos.z );
        m_bStarted = true;
		
		
        if( m_oInitAnim != string.Empty ) {
            PlayAnim( m_oInitAnim );
        }
    }

    public void Update()
    {
        if( m_lastAnim != m_animIndex )
        {
            PlayAnim( m_animIndex );
            m_lastAnim = m_animIndex;
        }
        
        // A pending alpha overwrites the colour's own alpha. If only the colour changed, its alpha
        // is used. For example, SetAlpha(0.5) followed in a later frame by SetColor(Color.white)
        // ends with alpha 1.
        if( m_dirtyAlpha || m_dirtyColor )
        {
            if ( m_dirtyAlpha ) {
                m_Color.a = m_alpha;
            }
            _UpdateColorValue(m_Color);
            m_dirtyAlpha = m_dirtyColor = false;
        }
    }

    //----------	
    
    public void Parse() 
	{
		// Looks up the cache first and loads on a miss, passing the assigned material's texture or
		// null so the loader finds the texture itself. It then builds child parts from the entry.
		// On any failure it returns early with m_nSpriteCount at 0, and PlayAnim then finds
		// nothing.
		AnimSpriteManager.LoadedSprite oLoadedSprite = new AnimSpriteManager.LoadedSprite();
        if ( m_xmlDefinition == null ) {
            Debug.Log( " Xml missing " + gameObject.name );
            return;
        }   
        
        
        bool bRes = AnimSpriteManager.GetLoadedSprite( m_xmlDefinition.name, ref oLoadedSprite  );
		// The flag is set before loading because the loader bakes it into the UVs. An entry
		// already cached keeps whatever flag its first load used.
		if (m_exceptions.Contains(m_xmlDefinition.name.ToLower()))
		{
			m_hiresexception = true;
		}
		
        if( !bRes ) {
            if (m_Material != null)
			{
				AnimSpriteManager.LoadAnimSprite( m_xmlDefinition, m_Material.mainTexture, m_hiresexception );
			}
			else
			{
				AnimSpriteManager.LoadAnimSprite( m_xmlDefinition, null, m_hiresexception);	
			}
            
            bRes = AnimSpriteManager.GetLoadedSprite( m_xmlDefinition.name, ref oLoadedSprite  );
            
            if ( !bRes ) {
                Debug.Log( "Sprite NOT loaded: " + m_xmlDefinition.name );
                return;
            }            
        }
		Material oMaterial;
        m_nSpriteCount = oLoadedSprite.m_nSpriteCount;
        m_oSprite = new Sprite[m_nSpriteCount];
        
        //normal shader is too heavy
        Shader finalShader = m_Shader;
        if(finalShader == null)
        {
			finalShader = Shader.Find( "2D Art for iPhone" );
        }
		
        
		// The assigned material is used and modified directly: its _Emission is set to white, and
		// its _Color becomes the starting tint.
		if (m_Material != null)
		{
			oMaterial = m_Material;
			if (oMaterial.HasProperty("_Color"))
			{
				m_Color = oMaterial.GetColor("_Color");
			    oMaterial.SetColor("_Emission", Color.white);
			}
			
		}
		else
        {
			// The texture path comes from the loader, which prefixes it with the low- or
			// high-resolution folder. A failed load zeroes the sprite count and discards the new
			// material.
			oMaterial = new Material(finalShader);
			
			string textureName = oLoadedSprite.m_textureName;
			oMaterial.mainTexture = Resources.Load( textureName, typeof( Texture ) ) as Texture;
	        if ( oMaterial.mainTexture == null ) {
	            Debug.Log( "Could not load Texture:  " + textureName );
	            m_nSpriteCount = 0;
	            Destroy(oMaterial);
	            return;
	        }
			
			m_Material = oMaterial;
			m_newMaterial = oMaterial;
			
			if (oMaterial.HasProperty("_Color"))
			{
				m_Color = oMaterial.GetColor("_Color");
			    oMaterial.SetColor("_Emission", Color.white);
			}
			

		}
        
        // Each clone copies the template's animations, is rebound to this component's material,
        // and sits at the local origin under this transform.
        for ( int i = 0; i < m_nSpriteCount; i++ )
        {
            m_oSprite[i] = Sprite.Create( oLoadedSprite.m_oSprite[i].name, new Vector3(0, 0, 0) );
            m_oSprite[i].Copy(oLoadedSprite.m_oSprite[i]);
            m_oSprite[i].Setup(0, 0, new Vector2( 0, 0), new Vector2( 0, 0 ), m_Material );    
            m_oSprite[i].transform.parent = this.transform;
            m_oSprite[i].transform.localPosition = new Vector3( 0, 0, 0);
        }
        
        // The metadata goes into new arrays, so later edits here do not touch the cached entry.
        int nAnims = oLoadedSprite.m_animList.Length;
        m_animList = new string[nAnims];
        m_animMaxFrames = new int[nAnims];
        m_animDisplayRects = new Rect[nAnims];
        m_aSpritesPerAnim = new int[nAnims];

        for ( int i = 0; i < nAnims; i++ )
       {
            m_animList[i] = oLoadedSprite.m_animList[i];
            m_animMaxFrames[i] = oLoadedSprite.m_animMaxFrames[i];
            m_animDisplayRects[i] = oLoadedSprite.m_animDisplayRects[i];
            m_aSpritesPerAnim[i] = oLoadedSprite.m_aSpritesPerAnim[i];
        }
        
        if ( nAnims > 0 )
        {
            m_displayRect = m_animDisplayRects[0];
        }
    }

    /// <summary>
    /// Finds the animation's index by a linear search of the names. Parts below m_aSpritesPerAnim
    /// for that index are shown and started, and the rest are hidden. For example, with 3 parts and
    /// an animation using 2, parts 0 and 1 play and part 2 hides. Only part 0 carries the
    /// completion and frame callbacks. Returns false for an unknown name, or when there are no
    /// parts.
    /// </summary>
    public bool PlayAnim( string animName ) 
	{  
        if(!m_bStarted)
        {
            m_oInitAnim = animName;
            return false;
        }
  
		bool bFound = false;
		int nCounter = 0;
        if (m_nSpriteCount > 0)
        {
            foreach (string curName in m_animList)
            {
                if (curName == animName)
                {
                    bFound = true;
                    break;
                }
                nCounter++;
            }
        }

		if(!bFound) {
			return false;
		}

		for ( int i = 0; i < m_nSpriteCount; i++ )
		{
			if( i >= m_aSpritesPerAnim[nCounter] ) {
				m_oSprite[i].Hide( true );
                continue;
            }

            m_oSprite[i].Hide( false );				  
            m_oSprite[i].PlayAnim( animName );
		}
        
        if ( m_nSpriteCount > 0 )
        {
            if (m_animListener != null)
            {
                m_animListener.AnimationStartFrame(new Vector2(0, 0), new Vector2(0, 0), 0.0f);
            }
            
            if (!m_displayRectSet)
            {
                m_displayRect = m_animDisplayRects[nCounter];
                m_displayRectSet = true;
            }
            
            m_oSprite[0].SetAnimCompleteDelegate( AnimCompleteDelegate );
            m_oSprite[0].SetAnimFrameDelegate( AnimFrameDelegate );
        
        }
        m_animIndex = nCounter;
        return true;
    }
    
    /// <summary>
    /// Affects only the parts of the animation at m_animIndex; parts beyond its count stay as they
    /// are.
    /// </summary>
    public void Hide(bool hide) {
        if (m_nSpriteCount == 0) {
            return;
        }
        
        for ( int i = 0; i < m_aSpritesPerAnim[m_animIndex]; i++ )
        {
            m_oSprite[i].Hide( hide );          
        }
    }
    
    /// <summary>
    /// Runs when part 0 finishes a non-looping animation. With m_removeAtEnd set, the whole
    /// GameObject is destroyed after the listener is told.
    /// </summary>
    void AnimCompleteDelegate( SpriteBase sprite  ) {
        if (m_animListener != null)
        {
            m_animListener.AnimationEnd();
        }
        
        if( m_removeAtEnd ) {
            Destroy( gameObject );
        }
    }
    
    
     void AnimFrameDelegate( SpriteBase sprite, int frame  ) {
        if (m_animListener != null)
        {
            // Frame 0 comes round again when a looping animation restarts.
            if (frame == 0)
                m_animListener.AnimationRestart();
            m_animListener.AnimationNextFrame(0);
        }
    }
    
    /// <summary>
    /// The index is not range-checked, and m_animList exists only after a successful Parse.
    /// </summary>
    public bool PlayAnim( int animIndex )
    {
        return PlayAnim( m_animList[animIndex] );
    }
    
    public string GetCurrentAnimationName() {
        return m_oSprite[0].GetCurAnim().name;
    }
    
    /// <summary>
    /// nUserData1 holds the frame's position in the XML animation, not the tick. A 100 ms frame
    /// spans 6 ticks, and all 6 report the same number.
    /// </summary>
    public int GetCurrentFrameNumber()
    {
        if (m_nSpriteCount > 0)
        {
            return m_oSprite[0].GetCurAnim().GetCurrentFrame().nUserData1;
        }
        return 0;
    }
    
    /// <summary>
    /// This is the XML frame count of the current animation, so GetCurrentFrameNumber runs from 0
    /// to this value minus 1.
    /// </summary>
    public int GetMaxFrameNumber()
    {
        return m_animMaxFrames[m_animIndex];
    }
    
    public Rect GetDisplayRect() 
    {
        return m_displayRect;
    }
    
    /// <summary>
    /// Requires a LevelObject on the same GameObject. The rect, relative to the object, is offset
    /// by its position, and each corner is truncated to int.
    /// </summary>
    public AARect GetAbsoluteDisplayRect()
    {
        Vector2 pos = gameObject.GetComponent<LevelObject>().GetPosition();
        
        return new AARect( (int)(m_displayRect.x + pos.x), 
                           (int)(m_displayRect.y + pos.y), 
                           (int)(m_displayRect.x + m_displayRect.width + pos.x), 
                           (int)(m_displayRect.y + m_displayRect.height + pos.y) );
    }
    
    /// <summary>
    /// Adds a bare component with no XML, so its Parse only logs that the XML is missing.
    /// </summary>
    public static AnimSprite Create (string name) 
	{ 
		GameObject temp = new GameObject(name); 
		AnimSprite oSprite = (AnimSprite)temp.AddComponent(typeof( AnimSprite ));
		
        return oSprite;
    }

    public static AnimSprite CreateFromXML( GameObject parent, string name, string xmlFilexw ) 
	{ 
        return CreateFromXML( parent, name, xmlFilexw, false);
    }
    
    /// <summary>
    /// Parsing is deferred to Start, so the flag and definition set here take effect as long as
    /// they are set before the component's first frame.
    /// </summary>
    public static AnimSprite CreateFromXML( GameObject parent, string name, string xmlFilexw, bool hiresexception ) 
	{ 
		GameObject temp = new GameObject(name); 
		AnimSprite oSprite = (AnimSprite)temp.AddComponent(typeof( AnimSprite )); 
		
	    oSprite.m_hiresexception = hiresexception;
		
        oSprite.m_xmlDefinition = Resources.Load( xmlFilexw, typeof(TextAsset) ) as TextAsset;
		
        oSprite.transform.parent = parent.transform;
		
        return oSprite;
    }
    
    public static AnimSprite CreateFromXML( GameObject parent, string name, string xmlFile, bool removeAtEnd, bool hiresexception  ) 
	{ 
		GameObject temp = new GameObject(name); 
		AnimSprite oSprite = (AnimSprite)temp.AddComponent(typeof( AnimSprite )); 
		
        oSprite.SetRemoveAtEnd( removeAtEnd );
	    oSprite.m_hiresexception = hiresexception;
		
        oSprite.m_xmlDefinition = Resources.Load( xmlFile, typeof(TextAsset) ) as TextAsset;
        oSprite.transform.parent = parent.transform;
		
        return oSprite;
    }
     
	/// <summary>
	/// Before Start the value is only stored, and Start applies it; afterwards the transform
	/// updates at once.
	/// </summary>
	public void SetPos( int nX, int nY, int nZ )
	{
        m_oPixelPos.x = nX;
        m_oPixelPos.y = nY;
        m_oPixelPos.z = nZ;
        
        if( m_bStarted ) {
            transform.localPosition = new Vector3( nX * m_fPixelScale, nY * m_fPixelScale, (float)nZ );
        }
    }
    
	/// <summary>
	/// The fractional parts of the coordinates are truncated by the int casts.
	/// </summary>
	public void SetPos( Vector3 oPos )
    {
        SetPos( (int)oPos.x, (int)oPos.y, (int)oPos.z );
    }   
    
    public Vector3 GetPos() {
        return m_oPixelPos;        
    }
    
    public void SetOffset(Vector3 offset)
    {
        for ( int i = 0; i < m_nSpriteCount; i++ )
        {
            m_oSprite[i].SetOffset(offset);
        }
    }
    
    public void SetRemoveAtEnd(bool removeAtEnd)
    {
        m_removeAtEnd = removeAtEnd;
    }
    
    /// <summary>
    /// Only a real change sets the flag; the new value reaches the materials in the next Update.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        if (m_alpha != alpha)
        {
            m_alpha = alpha;
            m_dirtyAlpha = true;
        }
    }
    
    public void SetColor(Color color)
    {
        if (m_Color != color) 
        {
            m_Color = color;
            m_dirtyColor = true;
        }
    }
	
	public void SetScale(float fScale)
	{
		transform.localScale = new Vector3(fScale,fScale,fScale);
		
	}
    
    /// <summary>
    /// Resets to grey, not to the material's original _Color read in Parse.
    /// </summary>
    public void ResetColor()
    {
        Color newColor = Color.grey;
        SetColor(newColor);
    }
    
    /// <summary>
    /// Renderer.material gives each renderer its own material instance; these instances are
    /// recorded so OnDestroy can destroy them.
    /// </summary>
    private void _UpdateColorValue(Color newColor)
    {
        for(int i = 0; i < this.m_nSpriteCount; ++i)
        {
            Material partMaterial = this.m_oSprite[i].gameObject.GetComponent<Renderer>().material;
            partMaterial.color = newColor;
            if (!m_partMaterials.Contains(partMaterial)) { m_partMaterials.Add(partMaterial); }
        }
    }
}
