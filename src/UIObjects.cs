/*
 * Two UIObject widgets: a button that swaps between an inactive and an active display object of
 * its dialog, and a text label drawn through a child GlFontString. Each one is made by Create,
 * which attaches the component to a new GameObject, and then needs Init before any touch or
 * visibility call. The button turns touch callbacks into an active or inactive look. On release it
 * holds that look for a delay before passing the release to UIObject, and ignores further input
 * until then. While hidden, the button drops every touch callback and every visual update.
 */
using System;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////////////////////

public class OLD_UIButton : UIObject
{
  public enum eButtonFlags
  {
    FLAG_NONE                   = 0,
    FLAG_DISABLED               = ( 1 << 0 ),
    /// <summary>
    /// When set, the inactive image stays visible the whole time and only the active image is shown
    /// or hidden over it.
    /// </summary>
    FLAG_DONT_HIDE_INACTIVE_IMAGE = (1 << 1 ),
  }

  //////////////////////////////////////////////////////////////////////////

  private const Int32 TOUCH_REGION_MODIFIER_X = 7;
  /// <summary>
  /// Only the horizontal extent of the touch region is padded; its vertical extent matches the
  /// inactive display object exactly.
  /// </summary>
  private const Int32 TOUCH_REGION_MODIFIER_Y = 0;

  //////////////////////////////////////////////////////////////////////////

  protected Int32 m_releaseDelay;
  /// <summary>
  /// Zero means no release is pending. Any other value marks the start of a pending release, and
  /// while it is set OnTouch, OnEnter, OnMove, OnExit and OnRelease do nothing until UpdateTimed
  /// clears it.
  /// </summary>
  protected Int32 m_releaseTimer;
  protected String m_inactiveDisplayObjectName;
  protected String m_activeDisplayObjectName;
  protected String m_releaseSound;
  protected Boolean m_active;
  protected Boolean m_hidden;

  //////////////////////////////////////////////////////////////////////////

  public OLD_UIButton()
  {
  }

  public static OLD_UIButton Create( String name )
  {
    GameObject oGameObject = new GameObject( name );
    // Unity components are attached with AddComponent rather than constructed, so Create is how a
    // working instance is obtained; Init must follow before use.
    return oGameObject.AddComponent( typeof( OLD_UIButton ) ) as OLD_UIButton;
  }
  
  public void Init( UIDialog oDialog, Int32 id, Int32 flags, String inactiveDisplayObjectName, String activeDisplayObjectName )
  {
    // The base three-argument Init runs first, then the button's own state is reset: a 500 ms
    // release delay, no release sound, inactive and shown.
    Init( oDialog, id, flags );

    m_inactiveDisplayObjectName = inactiveDisplayObjectName;
    m_activeDisplayObjectName = activeDisplayObjectName;
    m_releaseDelay = 500;
    m_releaseTimer = 0;
    m_releaseSound = String.Empty;
    m_active = false;
    m_hidden = false;

    // buttons are derived of the inactive display object
    UIDisplayObject oDO = oDialog.GetDisplayObject( inactiveDisplayObjectName );
    
    // dumb cheat: the touch region is slightly larger than the texture region to provide enough of a touch target on the skinny buttons
    m_nTouchX = oDO.m_nX - TOUCH_REGION_MODIFIER_X;
    m_nTouchY = oDO.m_nY;
    // The touch region is padded by TOUCH_REGION_MODIFIER_X on each side; a display object at x
    // 100 with width 40 gets a touch region starting at x 93 with width 54.
    m_nTouchWidth = oDO.m_nWidth + ( 2 * TOUCH_REGION_MODIFIER_X );
    m_nTouchHeight = oDO.m_nHeight;
  }

  public override void IncomingTouchEvent( TouchEvent touchEvent, Vector2 position, Vector2 lastPosition )
  {
    if ( m_hidden )
    {
      return;
    }

    base.IncomingTouchEvent( touchEvent, position, lastPosition );
  }

  public override void OnTouch()
  {
    if ( m_hidden )
    {
      return;
    }

    // A touch that arrives while a release is pending is ignored, so the button cannot re-activate
    // until the delayed release has finished.
    if ( m_releaseTimer == 0 )
    {
      base.OnTouch();

      SetActive( true );
    }
  }

  public override void OnRelease()
  {
    if ( m_hidden )
    {
      return;
    }

    // A release counts only if the button is currently active, that is after a touch, enter or
    // move. The base OnRelease is not called here but deferred to UpdateTimed.
    if ( m_active && m_releaseTimer == 0 )
    {
      if ( m_releaseSound != String.Empty )
      {
        Managers.AudioPlayer.PlaySound( m_releaseSound );
      }

      // Storing a nonzero time here both starts the release delay and blocks further input.
      m_releaseTimer = ( Int32 )Util.GetSystemTime();
    }
  }

  public override void OnExit()
  {
    if ( m_hidden )
    {
      return;
    }

    // Exit only deactivates an active button, and never while a release is pending, so the pressed
    // image stays up through the delay.
    if ( m_active && m_releaseTimer == 0 )
    {
      base.OnExit();

      SetActive( false );
    }
  }

  public override void OnEnter()
  {
    if ( m_hidden )
    {
      return;
    }

    if ( m_releaseTimer == 0 )
    {
      base.OnEnter();

      SetActive( true );
    }
  }

  public override void OnMove()
  {
    if ( m_hidden )
    {
      return;
    }

    if ( m_releaseTimer == 0 )
    {
      base.OnMove();

      SetActive( true );
    }
  }

  protected override void UpdateTimed( Int32 delta )
  {
    if ( m_hidden )
    {
      return;
    }

    if ( m_releaseTimer != 0 )
    {
      // Once m_releaseDelay milliseconds have passed since the stored start (500 by default), the
      // pending release is completed.
      if ( ( ( Int32 ) ( Time.time * 1000 ) - m_releaseTimer ) >= m_releaseDelay )
      {
        m_releaseTimer = 0;

        SetActive( false );

        // The timer is cleared and the image swapped before the base release runs, so the button
        // is already idle and accepting touches when the base handler is reached.
        base.OnRelease();
      }
    }
  }

  //////////////////////////////////////////////////////////////////////////

  public void SetDelay( Int32 delayMs )
  {
    m_releaseDelay = delayMs;
  }

  public void SetSound( String name )
  {
    m_releaseSound = name;
  }
  
  protected virtual void SetActive( Boolean active )
  {
    if ( m_hidden )
    {
      return;
    }

    // The state is stored even without a dialog, so a later Show can re-apply it.
    m_active = active;

    if ( m_oDialog != null )
    {
      if ( active )
      {
        // Without FLAG_DONT_HIDE_INACTIVE_IMAGE the two images are mutually exclusive; with it,
        // only the active image is toggled.
        if ( ( m_flags & ( Int32 ) eButtonFlags.FLAG_DONT_HIDE_INACTIVE_IMAGE  ) == 0 )
        {
          m_oDialog.GetDisplayObject( m_inactiveDisplayObjectName ).SetUIVisible( false );
        }
        m_oDialog.GetDisplayObject( m_activeDisplayObjectName ).SetUIVisible( true );
      }
      else
      {
        m_oDialog.GetDisplayObject( m_activeDisplayObjectName ).SetUIVisible( false );

        if ( ( m_flags & ( Int32 ) eButtonFlags.FLAG_DONT_HIDE_INACTIVE_IMAGE ) == 0 )
        {
          m_oDialog.GetDisplayObject( m_inactiveDisplayObjectName ).SetUIVisible( true );
        }
      }
    }
  }

  private void ClearActive()
  {
    SetActive( false );
  }

  public void Show()
  {
    m_hidden = false;
    // m_hidden is cleared first because SetActive returns early while hidden; re-applying m_active
    // then restores the image that matches the stored state.
    SetActive( m_active );
  }

  public virtual void Hide()
  {
    m_hidden = true;
    // Both images are hidden directly, since SetActive would return early now that m_hidden is
    // set.
    m_oDialog.GetDisplayObject( m_activeDisplayObjectName ).SetUIVisible( false );
    m_oDialog.GetDisplayObject( m_inactiveDisplayObjectName ).SetUIVisible( false );
  }
}
//////////////////////////////////////////////////////////////////////////

public class OLD_UILabel : UIObject
{
  //////////////////////////////////////////////////////////////////////////
  private Rect m_displayRect;
  private int m_maxWidth;
  private GlFont m_oFont;
  private GlFontString m_oFontString;
  /// <summary>
  /// Last text passed to SetText; CalculateDisplayRect measures this value.
  /// </summary>
  private string m_text;
 
  //////////////////////////////////////////////////////////////////////////
  
  public OLD_UILabel()
  {
  }

  public static OLD_UILabel Create( String name )
  {
    GameObject oGameObject = new GameObject( name );
    return oGameObject.AddComponent( typeof( OLD_UILabel ) ) as OLD_UILabel;
  }

  //////////////////////////////////////////////////////////////////////////

  public void Init( UIDialog oDialog, GlFont oFont, Int32 nX, Int32 nY, String text, Int32 maxWidth )
  {
    Init( oDialog, -1, -1 );

    // The inherited touch X and Y fields serve as the label's drawing origin, read back by
    // GetPosition, so they are set before the font string is positioned.
    m_nTouchX = nX;
    m_nTouchY = nY;
    m_oFont = oFont;

    m_oFontString = GlFontString.Create();
    // Parented under the label's transform, the font string moves with the label.
    m_oFontString.transform.parent = transform;
    m_oFontString.Init( m_oFont );
    m_oFontString.SetPosition( GetPosition() );
    
    m_maxWidth = maxWidth;

    // SetText writes to m_oFontString, so it has to come after the font string is created and
    // initialised.
    SetText( text );
  }

  private void CalculateDisplayRect()
  {
    m_displayRect.x = 0;
    m_displayRect.y = 0;
    // The rect is anchored at zero, with its width from the font's measurement of the text and the
    // height of 'A' standing in for the line height.
    m_displayRect.width = m_oFont.GetStringWidth( m_text );
    m_displayRect.height = ( float )m_oFont.GetCharHeight( 'A' );
  }

  private Rect GetDisplayRect()
  {
    return m_displayRect;
  }

  private Vector2 GetPosition()
  {
    return new Vector2( m_nTouchX, m_nTouchY );
  }

  public void SetText( String text )
  {
    m_text = text;

    if ( m_maxWidth > 0 )
    {

    }
    else
    {
      m_oFontString.SetText( text );
    }
  }

  public void SetVisible( bool bVisible )
  {
    // Visibility is passed to the child font string only; the label component itself is
    // unaffected.
    m_oFontString.SetVisible( bVisible );
  }
}
