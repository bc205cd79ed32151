/*
 * Hosts the level summary. Init creates a LevelSummaryDialog, loads its layout, initialises it
 * with this screen and shows the cursor again. The dialog then calls GoToMap or GoToUpgrade, which
 * pass the move on to the Game object.
 */
using UnityEngine;

public class LevelSummaryScreen : UIScreen
{
    // Operations
    public LevelSummaryScreen()
    {
    }
    
    public static LevelSummaryScreen Create()
    {
        GameObject newGOBranch = new GameObject("LevelSummaryScreen");
        return ((LevelSummaryScreen)newGOBranch.AddComponent(typeof(LevelSummaryScreen)));
    }

    public override void Init()
    {
        base.Init();

        m_currentDialog = LevelSummaryDialog.Create();
        m_currentDialog.transform.parent = transform;
        m_currentDialog.Load("interface/level_summary_screen/level_summary_screen");

        // Init children ..
        m_currentDialog.Init(this);

        Screen.showCursor = true;
    }

    public void GoToMap()
    {
        Game.GetGame().GoToMap();
    }

    public void GoToUpgrade()
    {
        Game.GetGame().GoToUpgrade();
    }
}
