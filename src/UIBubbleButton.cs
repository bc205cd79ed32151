/*
 * Makes a dialog button behave as a bubble that swaps between an active and an inactive image and,
 * while a release timer runs, steps through four burst frames before reporting the release. Create
 * adds the component to a new GameObject, and Init must follow to bind the dialog and image names.
 * Each timed update picks a frame from the elapsed time. When the frames run out, it calls the
 * dialog's OnTouchRelease with the button id and hides every bubble image.
 */
using UnityEngine;

public class UIBubbleButton : OLD_UIButton
{
    /**
    //  
    //  @desc Creates a Gameobject with an added UIBubbleButton component
    //
    */
    public static UIBubbleButton Create( string name )
    {
        GameObject oInstance = new GameObject(name);
        return (UIBubbleButton) oInstance.AddComponent( typeof(UIBubbleButton));
    }
    
    /**
    //  
    //  @desc Initializes the button
    //  @param   oDialog - dialog that button is created from
    //  @param   id - the id of the button
    //  @param   flags - flags that are used for display and input
    //  @param   inactiveDisplayObjectName - the display object name for the inactive state
    //  @param   activeDisplayObjectName - the display object name for the active state
    //  @param   inactiveBubbleImageName - the bubble image name for the inactive state
    //  @param   activeBubbleImageName - the bubble image name for the active state
    //
    */
    public void Init( UIDialog oDialog, int id, int flags, string inactiveDisplayObjectName, string activeDisplayObjectName, string inactiveBubbleImageName, string activeBubbleImageName )
    {
        // The base Init runs first. SetActive(false) at the end then hides the active bubble and,
        // unless bit value 2 of the flags is set, shows the inactive one.
        Init(oDialog, id, flags, inactiveDisplayObjectName, activeDisplayObjectName);
        m_inactiveBubbleImageName = inactiveBubbleImageName;
        m_activeBubbleImageName = activeBubbleImageName;
        m_releaseSound = "bubble_burst_soft";
        m_animActive = false;
        
        SetActive(false);
    }
    
    protected override void UpdateTimed( int delta )
    {
        if(m_releaseTimer != 0)
        {
            m_animActive = true;
            // Each frame lasts an eighth of the release delay, so the four frames cover its first
            // half. For example, a delay of 800 gives frames of 100, and 250 elapsed gives value
            // 2, which becomes _anim3 after the increment below.
            int subAnimTime = m_releaseDelay/8;
            
            int value = ((int) Util.GetSystemTime() - m_releaseTimer)/subAnimTime;
                
            if(m_oDialog != null)
            {
                // All four frames are hidden first so only the current one stays visible.
                m_oDialog.GetDisplayObject( m_inactiveBubbleImageName+"_anim1" ).SetUIVisible( false );
                m_oDialog.GetDisplayObject( m_inactiveBubbleImageName+"_anim2" ).SetUIVisible( false );
                m_oDialog.GetDisplayObject( m_inactiveBubbleImageName+"_anim3" ).SetUIVisible( false );
                m_oDialog.GetDisplayObject( m_inactiveBubbleImageName+"_anim4" ).SetUIVisible( false );
            }
            
            // Frame names are numbered 1 to 4, so the zero-based step is shifted by one.
            value++;
            
            if(value <= 4)
            {
                string animName = m_inactiveBubbleImageName+"_anim"+value;
                if(m_oDialog != null)
                {
                    m_oDialog.GetDisplayObject( m_inactiveBubbleImageName ).SetUIVisible( false );
                    m_oDialog.GetDisplayObject( m_activeBubbleImageName ).SetUIVisible( false );
                    m_oDialog.GetDisplayObject( animName ).SetUIVisible( true );
                }
            }
            else
            {
                // Past frame 4 (400 elapsed of an 800 delay), the timer is cleared before the
                // release is reported, so the cleanup below runs in this same update.
                m_releaseTimer = 0;
                m_oDialog.OnTouchRelease(m_id);
            }
                
        }
        base.UpdateTimed( delta );
        
        // m_animActive records that frames were shown, so this reset of every bubble image happens
        // only once after the burst ends.
        if(m_animActive && m_releaseTimer == 0)
        {
            m_animActive = false;
            m_oDialog.GetDisplayObject( m_inactiveBubbleImageName ).SetUIVisible( false );
            m_oDialog.GetDisplayObject( m_activeBubbleImageName ).SetUIVisible( false );
            m_oDialog.GetDisplayObject( m_inactiveBubbleImageName+"_anim1" ).SetUIVisible( false );
            m_oDialog.GetDisplayObject( m_inactiveBubbleImageName+"_anim2" ).SetUIVisible( false );
            m_oDialog.GetDisplayObject( m_inactiveBubbleImageName+"_anim3" ).SetUIVisible( false );
            m_oDialog.GetDisplayObject( m_inactiveBubbleImageName+"_anim4" ).SetUIVisible( false );
        }
    }
    
    protected override void SetActive( bool active )
    {
        base.SetActive( active );
        
        if(m_oDialog != null)
        {
            if(active)
            {
                // When bit value 2 of m_flags is set, both branches leave the inactive image's
                // visibility unchanged.
                if( (m_flags & 2) == 0 )
                    m_oDialog.GetDisplayObject( m_inactiveBubbleImageName ).SetUIVisible( false );
                
                m_oDialog.GetDisplayObject( m_activeBubbleImageName ).SetUIVisible( true );
            }
            else
            {
                m_oDialog.GetDisplayObject( m_activeBubbleImageName ).SetUIVisible( false );
                
                if( (m_flags & 2) == 0 )
                    m_oDialog.GetDisplayObject( m_inactiveBubbleImageName ).SetUIVisible( true );
            }
        }   
    }
    
    public override void Hide()
    {
        base.Hide();
        m_oDialog.GetDisplayObject( m_activeBubbleImageName ).SetUIVisible( false );
        m_oDialog.GetDisplayObject( m_inactiveBubbleImageName ).SetUIVisible( false );
    }
    
    private string m_inactiveBubbleImageName;
    private string m_activeBubbleImageName;
    private bool m_animActive;
}
