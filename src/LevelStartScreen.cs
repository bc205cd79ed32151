/*
 * Shows the level intro and starts the level five seconds after Init or on the first touch,
 * whichever comes first. m_goingToLevel guards both paths, so they call ExitStartScreen only once.
 * Outside the editor the cursor is hidden.
 */
using UnityEngine;

public class LevelStartScreen : UIScreen
{
    // Attributes
    private bool m_goingToLevel;
    private int m_timer;

    // Operations
    public LevelStartScreen()
    {
    }
    
    public static LevelStartScreen Create()
    {
        GameObject newGOBranch = new GameObject("LevelStartScreen");
        return ((LevelStartScreen)newGOBranch.AddComponent(typeof(LevelStartScreen)));
    }

    public override void Init()
    {
        base.Init();

        m_currentDialog = LevelStartDialog.Create();
        m_currentDialog.transform.parent = transform;
        m_currentDialog.Load("interface/level_start_screen/level_start_screen");

        // Init children ..
        m_currentDialog.Init(this);

        m_goingToLevel = false;

        // Set the timer
        m_timer = (int)(Time.time * 1000);

        if (!Application.isEditor)
        {
            Screen.showCursor = false;
        }
    }

    public override void UpdateTimed(int delta, bool updateTouch)
    {
        // Update the ui
        base.UpdateTimed(delta, updateTouch);

        if (!m_goingToLevel && Util.GetSystemTime() - m_timer > 5000)
        {
            Play();
        }
    }

    public void Play()
    {
        m_goingToLevel = true;
        Game.GetGame().ExitStartScreen();
    }

    public override void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition)
    {
        // A touch after the level has already started is ignored.
        if (!m_goingToLevel)
            Play();
    }
}
