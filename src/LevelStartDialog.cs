/*
 * Draws the level intro figures in the score font: the current level id near the top and the
 * player's remaining lives below it. All positions are design pixels multiplied by the GfxManager
 * visual scale factors.
 */
using System;
using UnityEngine;

public class LevelStartDialog : UIDialog
{
    GlFontString m_levelIdString;
    GlFontString m_livesString;

    // Operations
    public LevelStartDialog()
    {
    }
    
    public static LevelStartDialog Create()
    {
        GameObject newGOBranch = new GameObject("LevelStartDialog");
        return ((LevelStartDialog)newGOBranch.AddComponent(typeof(LevelStartDialog)));
    }

    public override void Init(UIScreen oScreen)
    {
        base.Init(oScreen);

        // Level Id
        GlFont scoreFont = GlFont.Create("score_font");
        scoreFont.Init("score_font");
        scoreFont.transform.parent = transform;

        m_levelIdString = GlFontString.Create();
        m_levelIdString.Init(scoreFont);
        m_levelIdString.transform.parent = transform;

        // Ids shorter than three characters move right by 12 scaled pixels for each missing
        // character. Example at scale 1: a one-character id starts at 292 + 2 * 12 = 316, and a
        // three-character id stays at 292.
        int offset = (int)(292 * GfxManager.VISUAL_SCALE_MODIFIER_X);
        if (Game.GetGame().GetCurrentLevelId().Length < 3)
        {
            offset += (int)((3 - Game.GetGame().GetCurrentLevelId().Length) * 12 * GfxManager.VISUAL_SCALE_MODIFIER_X);
        }
        m_levelIdString.SetPosition(new Vector2(offset, 100 * GfxManager.VISUAL_SCALE_MODIFIER_Y));
        m_levelIdString.SetText(Game.GetGame().GetCurrentLevelId());

        // Lives
        m_livesString = GlFontString.Create();
        m_livesString.Init(scoreFont);
        // The lives count uses the same font as the level id, placed lower on the screen.
        m_livesString.SetPosition(new Vector2(320 * GfxManager.VISUAL_SCALE_MODIFIER_X, 242 * GfxManager.VISUAL_SCALE_MODIFIER_Y));
        m_livesString.SetText(Convert.ToString(Game.GetGame().GetGameProgress().GetLives()));
        m_livesString.transform.parent = transform;
    }
}
