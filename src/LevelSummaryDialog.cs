/*
 * Runs the end-of-level summary as a three-state machine. It shows score, time left and lives,
 * waits one second, and then counts the leftover time down, adding 5 points for each unit counted.
 * At the end it writes the new score to the game progress and submits it as a high score when the
 * profile allows. A go-on press or the space key during counting finishes the count at once and
 * leaves for the map in the same press. During the first second such a press is ignored. The
 * upgrade buttons finish the count and go to the upgrade screen.
 */
using System;
using UnityEngine;

public class LevelSummaryDialog : UIDialog
{
    enum SummaryState
    {
        SUMMARY_WAITING = 0,
        SUMMARY_COUNTING,
        SUMMARY_FINISHED
    }

    private enum eButtons
    {
        BUTTON_NONE = 0,
        BUTTON_GO_ON = 1,
        BUTTON_FULL_VERSION = 2,
        BUTTON_LEVEL_PACK = 3
    }

    // Attributes
    private LevelSummaryScreen m_parentScreen;
    /// <summary>
    /// Set when leaving for the map, so later go-on presses do nothing.
    /// </summary>
    private bool m_goingToMap;
    private SummaryState m_summaryState;

    GlFontString m_pointsString;
    GlFontString m_livesString;
    GlFontString m_timeLeftString;

    /// <summary>
    /// m_timeLeft is counted down to zero. m_baseTime and m_baseScore keep the values read in Init,
    /// so the shown score is always the base score plus 5 times the time counted so far.
    /// </summary>
    private int m_timeLeft;
    private int m_baseTime;
    private int m_baseScore;

    /// <summary>
    /// Time.time in milliseconds when waiting began; the waiting state ends one second later.
    /// </summary>
    private int m_waitingStart;

    // Operations
    public LevelSummaryDialog()
    {
    }
    
    public static LevelSummaryDialog Create()
    {
        GameObject newGOBranch = new GameObject("LevelSummaryDialog");
        return ((LevelSummaryDialog)newGOBranch.AddComponent(typeof(LevelSummaryDialog)));
    }
    
    public override void Init(UIScreen oScreen)
    {
        base.Init(oScreen);

        m_parentScreen = (LevelSummaryScreen)oScreen;
        m_summaryState = SummaryState.SUMMARY_WAITING;
        m_goingToMap = false;
        m_timeLeft = 0;
        m_baseTime = 0;
        m_baseScore = 0;

        // Score
        GlFont scoreFont = GlFont.Create("score_font");
        scoreFont.Init("score_font");
        scoreFont.transform.parent = transform;

        m_baseScore = Game.GetGame().GetGameProgress().GetScore();
        m_pointsString = GlFontString.Create();
        m_pointsString.Init(scoreFont);
        m_pointsString.SetText(Convert.ToString(m_baseScore));
        m_pointsString.transform.parent = transform;
        
        // Time left
        m_timeLeft = (int)Game.GetGame().GetGameProgress().GetTimeLeft();
        m_baseTime = m_timeLeft;
        m_timeLeftString = GlFontString.Create();
        m_timeLeftString.Init(scoreFont);
        m_timeLeftString.SetText(Convert.ToString(m_timeLeft));
        m_timeLeftString.transform.parent = transform;

        // Number of lives
        m_livesString = GlFontString.Create();
        m_livesString.Init(scoreFont);
        m_livesString.SetText(Convert.ToString(Game.GetGame().GetGameProgress().GetLives()));
        m_livesString.transform.parent = transform;

        // Buttons
        OLD_UIButton goOnButton = CreateButton((int)eButtons.BUTTON_GO_ON, "go_on", "go_on_active");
        goOnButton.SetSound("bubble_burst_soft");

        // Positions
        m_pointsString.SetPosition(new Vector2((int)(185 * GfxManager.VISUAL_SCALE_MODIFIER_X), (int)(100 * GfxManager.VISUAL_SCALE_MODIFIER_Y)));
        m_timeLeftString.SetPosition(new Vector2((int)(180 * GfxManager.VISUAL_SCALE_MODIFIER_X), (int)(180 * GfxManager.VISUAL_SCALE_MODIFIER_Y)));
        m_livesString.SetPosition(new Vector2((int)(256 * GfxManager.VISUAL_SCALE_MODIFIER_X), (int)(248 * GfxManager.VISUAL_SCALE_MODIFIER_Y)));

        // The bubble and its text stay visible only after a perfect level.
        if (Game.GetGame().GetGameProgress().GetLastLevelStatus() != GameProgress.LevelStatus.LEVEL_PERFECT)
        {
            GetDisplayObject("bubble").SetUIVisible(false);
            GetTextDisplay("bubble_text").SetUIVisible(false);
        }

        m_waitingStart = (int)(Time.time * 1000);
    }

    public override void OnTouchRelease(int sender)
    {
        eButtons eSender = (eButtons)sender;
        switch (eSender)
        {
            case eButtons.BUTTON_GO_ON:
                if (!m_goingToMap)
                {
                    // A press during counting jumps the count to its end, and the next check then
                    // lets the same press leave for the map. During waiting neither check matches,
                    // so the press is ignored.
                    if (m_summaryState == SummaryState.SUMMARY_COUNTING)
                    {
                        CountRemainingTime();
                        m_summaryState = SummaryState.SUMMARY_FINISHED;
                    }
                    if (m_summaryState == SummaryState.SUMMARY_FINISHED)
                    {
                        m_goingToMap = true;
                        m_parentScreen.GoToMap();
                    }
                }
                break;
            case eButtons.BUTTON_FULL_VERSION:
            case eButtons.BUTTON_LEVEL_PACK:
                // If the count is still waiting or running, it is finished first so that the bonus
                // score is stored before leaving.
                if (m_summaryState != SummaryState.SUMMARY_FINISHED)
                {
                    CountRemainingTime();
                    m_summaryState = SummaryState.SUMMARY_FINISHED;
                }
                m_parentScreen.GoToUpgrade();
                break;
        }
    }

    public override void UpdateTimed(int deltat)
    {
        base.UpdateTimed(deltat);

        switch (m_summaryState)
        {
            case SummaryState.SUMMARY_WAITING:
                // Waiting lasts just over 1000 ms of Time.time, measured from Init.
                int delta = (int)(Time.time * 1000) - m_waitingStart;
                if (delta > 1000)
                {
                    m_summaryState = SummaryState.SUMMARY_COUNTING;
                }
                break;
            case SummaryState.SUMMARY_COUNTING:
                // The step grows with the size of the time left: the next power of ten times the
                // frame time in seconds, with the frame time capped at 30 ms and the step never
                // below 1. Example: 250 left gives next 1000, so a 30 ms frame takes 30. With 8
                // left, next is 10, which gives 0.3, raised to 1.
                int next = GetNextPowerOf10(m_timeLeft);

                deltat = Math.Min(30, deltat);
                int timePassed = (int)(next * deltat * 0.001f);
                timePassed = Math.Max(1, timePassed);

                m_timeLeft -= timePassed;

                // The bonus is recomputed from m_baseTime on every frame rather than added to.
                // Example: a base time of 100 with 40 left gives (100 - 40) * 5 = 300.
                int deltaScore = (m_baseTime - m_timeLeft) * 5;

                m_pointsString.SetText(Convert.ToString(m_baseScore + deltaScore));
                m_timeLeftString.SetText(Convert.ToString(m_timeLeft));

                // The counting sound plays on every frame of the count.
                Managers.AudioPlayer.PlaySound("point_count");

                // Once the count reaches or passes zero, the display is clamped to 0. The final
                // score, including the last step's bonus, is stored and submitted, and this
                // happens once, because the state then leaves counting.
                if (m_timeLeft <= 0)
                {
                    m_timeLeft = 0;
                    m_summaryState = SummaryState.SUMMARY_FINISHED;

                    m_timeLeftString.SetText(Convert.ToString(m_timeLeft));
                    Game.GetGame().GetGameProgress().SetScore(m_baseScore + deltaScore);

                    if (Game.GetGame().GetCurrentProfile().PlayerWantsGameServices)
                    {
                        OpenFeintController.SubmitHighscore((int)Game.GetGame().GetGameProgress().GetScore());
                    }
                }
                break;
            case SummaryState.SUMMARY_FINISHED:
                break;
        }
    }

    /// <summary>
    /// Runs the same countdown at once, treating each step as if it lasted 33 ms, then shows,
    /// stores and submits the final score. With no time left the loop does not run, and the stored
    /// score is m_baseScore.
    /// </summary>
    private void CountRemainingTime()
    {
        int deltaScore = 0;
        while (m_timeLeft > 0)
        {
            int next = GetNextPowerOf10(m_timeLeft);
            int timePassed = (int)(next * 0.033f);
            timePassed = Math.Max(1, timePassed);

            m_timeLeft -= timePassed;
            deltaScore = (m_baseTime - m_timeLeft) * 5;
        }
        m_timeLeft = 0;

        m_pointsString.SetText(Convert.ToString(m_baseScore + deltaScore));
        m_timeLeftString.SetText(Convert.ToString(0));
        Game.GetGame().GetGameProgress().SetScore(m_baseScore + deltaScore);
        if (Game.GetGame().GetCurrentProfile().PlayerWantsGameServices)
        {
            OpenFeintController.SubmitHighscore((int)Game.GetGame().GetGameProgress().GetScore());
        }
    }

    /// <summary>
    /// Returns the smallest power of ten not below val, starting from 1. Examples: 250 gives 1000,
    /// 100 gives 100, and 0 or a negative value gives 1.
    /// </summary>
    private int GetNextPowerOf10(int val)
    {
        int blah = 1;
        for (; blah < val; blah *= 10);
        return blah;
    }

    /// <summary>
    /// Unity can call OnGUI several times in the frame where space is released, and each of those
    /// calls sees GetKeyUp. m_goingToMap is what keeps this from leaving twice.
    /// </summary>
    void OnGUI()
    {
        if (Input.GetKeyUp("space"))
        {
            OnTouchRelease((int)eButtons.BUTTON_GO_ON);
        }
    }
}
