/*
 * A game-over dialog with no behaviour of its own; the owning screen loads its layout and handles
 * timing and touches.
 */
using UnityEngine;

public class GameOverDialog : UIDialog
{
    // Operations
    public GameOverDialog()
    {
    }
    
    public static GameOverDialog Create()
    {
        GameObject newGOBranch = new GameObject("GameOverDialog");
        return ((GameOverDialog)newGOBranch.AddComponent(typeof(GameOverDialog)));
    }

    public override void Init(UIScreen oScreen)
    {
        base.Init(oScreen);
    }
}
