/*
 * Parses animation XML into shared template sprites and caches them by the TextAsset's name for
 * AnimSprite instances to copy. Frame definitions list texture parts, each with a rect, flip,
 * priority and offset. Animations list frames by id with an offset, scale, rotation and duration
 * in milliseconds. The loader creates one hidden template sprite per part slot, up to the largest
 * part count of any frame definition. For every animation, each template gets a UV animation whose
 * frames repeat once per 60 Hz tick. Start must run first, because it sets the parent object and
 * pixel scale used by loading; Cleanup destroys every template and empties the cache.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AnimSpriteManager : MonoBehaviour 
{	
	/// <summary>
	/// Room for texture parts per frame definition; each frame's part array has this size.
	/// </summary>
	const int  m_nMaxParts = 22;
	
	/// <summary>
	/// Copied from GfxManager in Start and used to turn the doubled pixel offsets into world units.
	/// </summary>
	static float m_fPixelScale;
	/// <summary>
	/// Keyed by TextAsset name, not by resource path.
	/// </summary>
	private static Dictionary< string, LoadedSprite> m_oSpriteDictionary = new Dictionary<string,LoadedSprite>();
	public static Material m_Material = null;
    public static Shader m_Shader = null;

    public AnimSpriteManager()
	{
    }
	
	static GameObject m_oInstance;
	public void Start() {
		m_oInstance = gameObject;
		m_fPixelScale = GfxManager.m_pixelScale;
    }
	
    /// <summary>
    /// Copying the struct copies only the array references, so every copy shares the same arrays
    /// and template sprites.
    /// </summary>
    public struct LoadedSprite
    {
        public Sprite[] m_oSprite;
        public int m_nSpriteCount;
        public string[] m_animList;
        public int[] m_animMaxFrames;
        public Rect[] m_animDisplayRects;
        public int[] m_aSpritesPerAnim;
        public string m_textureName;
    }
    
    /// <summary>
    /// One parsed frame definition; only the first m_nParts entries of m_aParts are filled.
    /// </summary>
    private struct AnimFrame
    {
        public int m_nFrameId;
        public int m_nParts;
        public AnimPart[] m_aParts;
    }
    
    /// <summary>
    /// All coordinates are the XML values doubled. The third and fourth rect values are read back
    /// through xMax/yMax and used as the part's width and height.
    /// </summary>
    private struct AnimPart
    {
        public Rect frameRect;
        public int flip;
        public int priority;
        public int offsetx;
        public int offsety;
    }
    
    /// <summary>
    /// Returns a copy of the cached struct; on a miss oSprite is left unchanged.
    /// </summary>
    public static bool GetLoadedSprite( string name, ref LoadedSprite oSprite  )
    {
        if( m_oSpriteDictionary.ContainsKey( name ) ) {
            oSprite = m_oSpriteDictionary[ name ];
			
            return true;
        }
        
        return false;
    }    
    
    /// <summary>
    /// The cache check uses the loaded asset's name, while the load itself goes through the path
    /// overload, which loads the asset again.
    /// </summary>
    public static void PreLoadAnimSprite( string xmlFile, bool hiresexception ) 
    {       
        TextAsset xmldoc = Resources.Load( xmlFile, typeof(TextAsset) ) as TextAsset;
        LoadedSprite oSprite = new LoadedSprite();
        bool bLoaded = AnimSpriteManager.GetLoadedSprite( xmldoc.name, ref oSprite );
        if ( !bLoaded ) {
            LoadAnimSprite( xmlFile, hiresexception );
        } 
    }
    
    public static void PreLoadAnimSprite( string xmlFile ) 
    {
        PreLoadAnimSprite(xmlFile, false);
    }
    

    /// <summary>
    /// Passing a texture here makes the loader use it instead of the path named in the XML.
    /// </summary>
    public static void PreLoadAnimSprite( string xmlFile, string textureName, bool hiresexception ) 
    {       
        TextAsset xmldoc = Resources.Load( xmlFile, typeof(TextAsset) ) as TextAsset;
        LoadedSprite oSprite = new LoadedSprite();
        bool bLoaded = AnimSpriteManager.GetLoadedSprite( xmldoc.name, ref oSprite );
        if ( !bLoaded ) {
            Texture texture = Resources.Load( textureName, typeof( Texture ) ) as Texture;
            LoadAnimSprite( xmldoc, texture, hiresexception );
        } 
    }
    
    public static void PreLoadAnimSprite( string xmlFile, string textureName ) 
    {
        PreLoadAnimSprite(xmlFile, textureName, false);
    }

    public static void LoadAnimSprite( string xmlFile, string textureName  ) 
    {
		
        TextAsset xmldoc = Resources.Load( xmlFile, typeof(TextAsset) ) as TextAsset;
        Texture texture = Resources.Load( textureName, typeof( Texture ) ) as Texture;

        LoadAnimSprite( xmldoc, texture, false );        
    }
    
    public static void LoadAnimSprite( string xmlFile ) 
    {
        TextAsset xmldoc = Resources.Load( xmlFile, typeof(TextAsset) ) as TextAsset;

        LoadAnimSprite( xmldoc, null, false );        
    }
    
    public static void LoadAnimSprite( string xmlFile, bool hiresexception) 
    {
        TextAsset xmldoc = Resources.Load( xmlFile, typeof(TextAsset) ) as TextAsset;

        LoadAnimSprite( xmldoc, null, hiresexception );     
    }
    
    /// <summary>
    /// Parses all frame definitions first, so that animations can look up parts by frame id. It
    /// then creates the template sprites, builds one UV animation per template for each animation,
    /// and finally stores the entry.
    /// </summary>
    public static void LoadAnimSprite( TextAsset xmlDefinition, Texture oTexture, bool f_hiresexception ) 
    {      

        XMLNode oXmlRoot = XMLParser.Parse( xmlDefinition.text );
        
        LoadedSprite oLoadedSprite = new LoadedSprite();
        oLoadedSprite.m_nSpriteCount = 0;
        
        int animFrameCounter = 0;
        
		string folder;
		
		// The texture path is the resolution folder plus the frames node's texture attribute; the
		// same path is what AnimSprite loads when it has no material.
		if (Game.GetGame().IsLowRes())
		{	
			folder =  "gameobjects_small/";	
		}
		else
		{
			folder =  "gameobjects/";
		}
			
		oLoadedSprite.m_textureName = folder + oXmlRoot.GetValue( "animationData>0>frames>0>@texture");
		
		
		
        Material oMaterial = new Material(Game.GetGame().GlobalMaterial);

        // On failure nothing is cached, so GetLoadedSprite keeps returning false for this name.
        if ( oTexture == null ){
            oTexture = Resources.Load( oLoadedSprite.m_textureName, typeof( Texture ) ) as Texture;
            if ( oTexture == null ) {
                Debug.Log( "Could not load Texture:  " + oLoadedSprite.m_textureName );
                Destroy( oMaterial );
                return;
            }
        }
        
        oMaterial.mainTexture = oTexture;                
        int nTextureWith = oTexture.width;
        int nTextureHeight = oTexture.height;

        XMLNodeList oAnimFrameList = oXmlRoot.GetNodeList( "animationData>0>frames>0>frame" );
        
        int animFrameCount = oAnimFrameList.Count;
        AnimFrame[] animFrames = new AnimFrame[animFrameCount];
        
        foreach( XMLNode _oAnimFrameNode in oAnimFrameList ) {

            // This id is what the animation frames refer to.
            animFrames[animFrameCounter].m_nFrameId = System.Convert.ToInt32( _oAnimFrameNode.GetValue( "@id" ) );
            string[] vals;
            int partCounter = 0;
            animFrames[animFrameCounter].m_aParts = new AnimPart[m_nMaxParts];
            
            if( _oAnimFrameNode.GetNodeList( "texturePart" ) != null ) {
                XMLNodeList oPartList = _oAnimFrameNode.GetNodeList( "texturePart" );                       

                foreach( XMLNode _oAnimPartNode in oPartList ) {

                    string tempstr = _oAnimPartNode.GetValue( "@rect" );
                    vals = tempstr.Split(' ');
                    // The XML rect "10 20 16 16" becomes position (20, 40) and size 32 by 32.
                    animFrames[animFrameCounter].m_aParts[partCounter].frameRect.x = System.Convert.ToInt32(vals[0]) *2;
                    animFrames[animFrameCounter].m_aParts[partCounter].frameRect.y = System.Convert.ToInt32(vals[1]) *2; 
                    animFrames[animFrameCounter].m_aParts[partCounter].frameRect.xMax = System.Convert.ToInt32(vals[2]) *2;
                    animFrames[animFrameCounter].m_aParts[partCounter].frameRect.yMax = System.Convert.ToInt32(vals[3]) *2;
                    animFrames[animFrameCounter].m_aParts[partCounter].flip = System.Convert.ToInt32(_oAnimPartNode.GetValue( "@flip" ));
                    animFrames[animFrameCounter].m_aParts[partCounter].priority = System.Convert.ToInt32(_oAnimPartNode.GetValue( "@priority" ));

                    tempstr = _oAnimPartNode.GetValue( "@offset" );
                    vals = tempstr.Split(' ');
                    animFrames[animFrameCounter].m_aParts[partCounter].offsetx = System.Convert.ToInt32(vals[0]) *2;
                    animFrames[animFrameCounter].m_aParts[partCounter].offsety = System.Convert.ToInt32(vals[1]) *2;
                    
                    partCounter++;
                }
            }
            
            animFrames[animFrameCounter].m_nParts = partCounter;
            
            // The template count is the largest part count over all frame definitions: frames with
            // 1, 3 and 2 parts give 3 sprites.
            if( partCounter > oLoadedSprite.m_nSpriteCount ) {
                oLoadedSprite.m_nSpriteCount = partCounter;
            }
            animFrameCounter++;
        }
       
        oLoadedSprite.m_oSprite = new Sprite[oLoadedSprite.m_nSpriteCount];

        // Templates are named after the definition plus an index, hidden, and parented to the
        // manager's object; AnimSprite copies them rather than showing them.
        for( int i = 0; i < oLoadedSprite.m_nSpriteCount; i++ )
        {
            oLoadedSprite.m_oSprite[i] = Sprite.Create( xmlDefinition.name + i.ToString(), new Vector3(0, 0, 0 ) );
            oLoadedSprite.m_oSprite[i].Setup( 0, 0, new Vector2( 0, 0 ), new Vector2( 0, 0 ), oMaterial );
            oLoadedSprite.m_oSprite[i].SetAnchor( SpriteRoot.ANCHOR_METHOD.TEXTURE_OFFSET );          
            oLoadedSprite.m_oSprite[i].transform.parent = m_oInstance.transform;
            oLoadedSprite.m_oSprite[i].transform.localPosition = new Vector3( 0, 0, 0);
            oLoadedSprite.m_oSprite[i].autoResize = true;
            oLoadedSprite.m_oSprite[i].Hide(true);
        }
            
        XMLNodeList oAnimList = oXmlRoot.GetNodeList( "animationData>0>animation" );
        int nAnimations = oAnimList.Count;
        oLoadedSprite.m_animList = new string[nAnimations];        
        oLoadedSprite.m_animMaxFrames = new int[nAnimations];        
        oLoadedSprite.m_animDisplayRects = new Rect[nAnimations];        
        oLoadedSprite.m_aSpritesPerAnim = new int[nAnimations];        
        
        int anim2DCounter = 0;
        
        foreach( XMLNode _oAnimNode in oXmlRoot.GetNodeList( "animationData>0>animation" ) ) {

            string name = _oAnimNode.GetValue( "@name" );
            int mode = System.Convert.ToInt32( _oAnimNode.GetValue( "@mode" ) );
            
            XMLNodeList oAnimPartList = _oAnimNode.GetNodeList( "frame" );

            int nFrames = oAnimPartList.Count;
            oLoadedSprite.m_animList[anim2DCounter] = name;
            oLoadedSprite.m_animMaxFrames[anim2DCounter] = nFrames;
            oLoadedSprite.m_animDisplayRects[anim2DCounter] = new Rect(2048, 2048, -2048, -2048);
            
            
            int maxParts = 0;
            // Each template sprite gets its own UV animation for this XML animation. maxParts ends
            // as the number of part slots any frame of the animation really uses.
            for( int spriteIndex = 0; spriteIndex < oLoadedSprite.m_nSpriteCount; spriteIndex++ )
            {
                
                UVAnimation_Multi multiAnim = new UVAnimation_Multi(); 

                UVAnimation_Auto autoAnim = new UVAnimation_Auto();
                
                // Mode 1 loops without end (-1); any other mode plays once.
                if( mode == 1 ) {
                    multiAnim.loopCycles = -1; 
                } else {
                    multiAnim.loopCycles = 0;
                }

                multiAnim.framerate = 60; 
                List<SPRITE_FRAME> frameList = new List<SPRITE_FRAME>();
                
                
                int frameId = 0;

                AnimFrame curAnimFrame = new AnimFrame();
                
                foreach( XMLNode _oFrameNode in oAnimPartList ) {

                    int frameDefId = System.Convert.ToInt32( _oFrameNode.GetValue( "@id" ) );
                    string tempstr = _oFrameNode.GetValue( "@offset" );
                    string[] vals = tempstr.Split(' ');

                    int offsetX = System.Convert.ToInt32( vals[0] ) *2;
                    int offsetY  = System.Convert.ToInt32( vals[1] ) *2;
                       
                    tempstr = _oFrameNode.GetValue( "@scale" );
                    vals = tempstr.Split(' ');
                    float scaleX = System.Convert.ToSingle( vals[0], System.Globalization.CultureInfo.InvariantCulture );
                    float scaleY  = System.Convert.ToSingle( vals[1], System.Globalization.CultureInfo.InvariantCulture );
                    float rotation = System.Convert.ToSingle( _oFrameNode.GetValue( "@rotate" ), System.Globalization.CultureInfo.InvariantCulture );
                    float duration = System.Convert.ToInt32( _oFrameNode.GetValue( "@duration" ) );
                            
                    // The duration in milliseconds is rounded to 60 Hz ticks with a minimum of 1.
                    // For example, 100 ms becomes 6 ticks, and 0 ms becomes 1.
                    int ticks = (int)( duration / (1000/multiAnim.framerate) + 0.5f );
                    if( ticks == 0 ) {
                        ticks = 1;
                    }
                    int partIndex = 0;
                    // The part data is cleared before the id lookup so an earlier frame's parts
                    // are not carried over.
                    curAnimFrame.m_aParts = null;
                    curAnimFrame.m_nParts = 0;
                    for (int i = 0; i < animFrames.Length; i++) {
                        if (animFrames[i].m_nFrameId == frameDefId) {
                            curAnimFrame = animFrames[i];
                            break;
                        }
                    }
       
                    // A template beyond this frame's part count shows the frame's part 0. Such a
                    // slot still counts toward maxParts only as index 0.
                    if( spriteIndex < curAnimFrame.m_nParts ) {
                        partIndex = spriteIndex;                        
                    } else {
                       partIndex = 0;
                    }
                    
                    if( partIndex+1 > maxParts ) {
                        maxParts = partIndex+1;
                    }

                    SPRITE_FRAME curFrame = new SPRITE_FRAME( 0.0f );
                    // Records the frame's position in the XML list, which
                    // AnimSprite.GetCurrentFrameNumber reads back.
                    curFrame.nUserData1 = frameId;
                    
                    int x = curAnimFrame.m_aParts[partIndex].offsetx;
                    int y = curAnimFrame.m_aParts[partIndex].offsety;
                    int xMax = x + (int)curAnimFrame.m_aParts[partIndex].frameRect.xMax;
                    int yMax = y + (int)curAnimFrame.m_aParts[partIndex].frameRect.yMax;
                    
                    if ( x < oLoadedSprite.m_animDisplayRects[anim2DCounter].x  ) oLoadedSprite.m_animDisplayRects[anim2DCounter].x = x;
                    if ( y < oLoadedSprite.m_animDisplayRects[anim2DCounter].y  ) oLoadedSprite.m_animDisplayRects[anim2DCounter].y = y;
                    if ( xMax > oLoadedSprite.m_animDisplayRects[anim2DCounter].xMax ) oLoadedSprite.m_animDisplayRects[anim2DCounter].xMax = xMax;
                    if ( yMax > oLoadedSprite.m_animDisplayRects[anim2DCounter].yMax ) oLoadedSprite.m_animDisplayRects[anim2DCounter].yMax = yMax;
                    
                    Vector2 oPos;
                    Vector2 oSize;
                    // Turns the doubled pixel position and size into fractions of the loaded
                    // texture's dimensions.
                    oPos.x = curAnimFrame.m_aParts[partIndex].frameRect.x/(float)nTextureWith;
                    oPos.y = curAnimFrame.m_aParts[partIndex].frameRect.y/(float)nTextureHeight;
                    oSize.x = curAnimFrame.m_aParts[partIndex].frameRect.xMax/(float)nTextureWith;
                    oSize.y = curAnimFrame.m_aParts[partIndex].frameRect.yMax/(float)nTextureHeight;

                    // The fractions are scaled by 1/2 in low-res with the exception, 1 in low-res
                    // or in hi-res with the exception, and 2 otherwise. v is taken as 1 minus the
                    // value, flipping the top-based XML y.
                    if (Game.GetGame().IsLowRes())
                    {
                        if (f_hiresexception)
                        {
                            curFrame.uvs.x = oPos.x/2;
                            curFrame.uvs.y = 1 - (oPos.y + oSize.y)/2;
                            curFrame.uvs.xMax = (oPos.x + oSize.x)/2;
                            curFrame.uvs.yMax = 1 - oPos.y/2;	
                        }
                        else
                        {
                            curFrame.uvs.x = oPos.x;
                            curFrame.uvs.y = 1 - (oPos.y + oSize.y);
                            curFrame.uvs.xMax = (oPos.x + oSize.x);
                            curFrame.uvs.yMax = 1 - oPos.y;	
                        }
                        
                    }
                    else
                    {
                        if (f_hiresexception)
                        {
                            curFrame.uvs.x = oPos.x;
                            curFrame.uvs.y = 1 - (oPos.y + oSize.y);
                            curFrame.uvs.xMax = (oPos.x + oSize.x);
                            curFrame.uvs.yMax = 1 - oPos.y; 
                        }
                        else
                        {
                            curFrame.uvs.x = oPos.x*2;
                            curFrame.uvs.y = 1 - (oPos.y + oSize.y)*2;
                            curFrame.uvs.xMax = (oPos.x + oSize.x)*2;
                            curFrame.uvs.yMax = 1 - oPos.y*2;
                        }
                    }
                    

                    // halfU and halfV are half a texel; the steps below pull the UV edges inward
                    // by that much.
                    float halfU = 1.0f/(nTextureWith*2);
                    float halfV = 1.0f/(nTextureHeight*2);

                    curFrame.uvs.x += halfU;
                    curFrame.uvs.y += halfV;
                    curFrame.uvs.xMax -= halfU * 2.0f;
                    curFrame.uvs.yMax -= halfV * 2.0f;

                    // Bit 1 of flip swaps the u edges and bit 2 swaps the v edges, so flip 3
                    // mirrors both ways.
                    if( ( curAnimFrame.m_aParts[partIndex].flip & 1 ) != 0 ) {
                        float temp = curFrame.uvs.x;
                        curFrame.uvs.x = curFrame.uvs.xMax;
                        curFrame.uvs.xMax = temp;
                    }

                    if( ( curAnimFrame.m_aParts[partIndex].flip & 2 ) != 0 ) {
                        float temp = curFrame.uvs.y;
                        curFrame.uvs.y = curFrame.uvs.yMax;
                        curFrame.uvs.yMax = temp;
                    }
                    
                    // The part offset plus the frame's own offset, both doubled pixels, times the
                    // pixel scale; y is negated so XML down becomes world down.
                    curFrame.topLeftOffset.x = ( curAnimFrame.m_aParts[partIndex].offsetx + offsetX ) * m_fPixelScale;
                    curFrame.topLeftOffset.y = -( curAnimFrame.m_aParts[partIndex].offsety + offsetY ) * m_fPixelScale;
                    
                    curFrame.bottomRightOffset.x = curAnimFrame.m_aParts[partIndex].frameRect.xMax * m_fPixelScale;
                    curFrame.bottomRightOffset.y = curAnimFrame.m_aParts[partIndex].frameRect.yMax * m_fPixelScale;
                    
                    curFrame.rotation = rotation;
                    curFrame.scaleFactor.x = scaleX;
                    curFrame.scaleFactor.y = scaleY;
                    
                    // One entry per tick, so a 6-tick frame shows for 6 updates at 60 Hz.
                    for( int i = 0; i < ticks; i++ ) {
                        frameList.Add( curFrame );
                    }

                    frameId++;
                }
                
                SPRITE_FRAME[] frameArray = new SPRITE_FRAME[frameList.Count];
                for( int i = 0; i < frameList.Count; i++ ) {
                    frameArray[i] = frameList[i];
                }
                autoAnim.SetAnim( frameArray );          
                
                // The clip carries the XML animation's name, which AnimSprite.PlayAnim(name)
                // forwards to each part.
                multiAnim.clips = new UVAnimation_Auto[1];
                multiAnim.clips[0] = autoAnim;
                multiAnim.name = name;
                
                oLoadedSprite.m_oSprite[spriteIndex].AddAnimation( multiAnim );
            }
            
            oLoadedSprite.m_aSpritesPerAnim[anim2DCounter] = maxParts;
            anim2DCounter++;
        }
        // Storing by name replaces any earlier entry, whose template sprites are destroyed first.
        LoadedSprite oOldSprite;
        if( m_oSpriteDictionary.TryGetValue( xmlDefinition.name, out oOldSprite ) ) {
            for( int i = 0; i < oOldSprite.m_oSprite.Length; i++ ) {
                Destroy( oOldSprite.m_oSprite[i].gameObject );
            }
        }
        m_oSpriteDictionary[xmlDefinition.name] = oLoadedSprite;
    }    
    
    /// <summary>
    /// Later AnimSprite parses miss the cache and load the definitions again.
    /// </summary>
    public static void Cleanup()
    {
        foreach( KeyValuePair<string, LoadedSprite> oPair in m_oSpriteDictionary )
        {
            for( int i = 0; i < oPair.Value.m_oSprite.Length; i++ )
            {
                Destroy( oPair.Value.m_oSprite[i].gameObject );
            }
        }
    
        m_oSpriteDictionary.Clear();
    }
    
}
