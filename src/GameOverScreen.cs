/*
 * Shows the game-over page after stopping the music, and leaves it either five seconds after Init
 * or on the first touch. Finish picks the next step from the current level name: names containing
 * classicmode queue a return to retro level selection, and all others queue a return to the map.
 * m_finished stops the timer from calling Finish again once it has run.
 */
using System;
using UnityEngine;

public class GameOverScreen : UIScreen
{
    // Attributes
    bool m_finished;
    int m_timer;

    // Operations
    public GameOverScreen()
    {
    }
    
    public static GameOverScreen Create()
    {
        GameObject newGOBranch = new GameObject("GameOverScreen");
        return ((GameOverScreen)newGOBranch.AddComponent(typeof(GameOverScreen)));
    }

    public override void Init()
    {
        base.Init();

        // Stop the music
        Managers.AudioPlayer.StopTrack();

        m_currentDialog = GameOverDialog.Create();
        m_currentDialog.transform.parent = transform;
        m_currentDialog.Load("interface/game_over_screen/game_over_screen");

        // Init children ..
        m_currentDialog.Init(this);

        m_finished = false;

        // Start time in milliseconds of Time.time; UpdateTimed reads the same clock.
        m_timer = (int)(Time.time * 1000);
    }

    public override void UpdateTimed(int delta, bool updateTouch)
    {
        // Update the ui
        base.UpdateTimed(delta, updateTouch);

        // Example: a screen started at 12000 ms finishes on the first update after 17000 ms.
        if (!m_finished && (int)(Time.time * 1000) - m_timer > 5000)
        {
            Finish();
        }
    }

    void Finish()
    {
        m_finished = true;

        if (Game.GetGame().GetCurrentLevelName().Contains("classicmode"))
        {
            GoToRetroLevelSelection();
        }
        else
        {
            GoToMap();
        }
    }

    void GoToMap()
    {
        Game.GetGame().SetGoToMapTask();
    }

    void GoToRetroLevelSelection()
    {
        Game.GetGame().SetGoToRetroLevelSelectionTask();
    }

    public override void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition)
    {
        // A touch finishes at once, without waiting for the timer.
        Finish();
    }
}
