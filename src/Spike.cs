using UnityEngine;

/// <summary>
/// Hazard that starts on one of eight shiny animations and hits the hero on contact.
/// </summary>
public class Spike : LevelObject
{
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // The integer Random.Range excludes its upper bound, so this picks "shiny1" to "shiny8".
        int num = Random.Range(1, 9);
        string anim = "shiny" + num;
        StartAnimation(anim);
        _UpdatePosition();
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
    }

    protected override void UpdateTimed(int delta)
    {
    }

    public override void CollisionWithHero()
    {
        // Contact sends the die message with the collision param (3).
        Game.GetGame().GetCurrentLevel().m_giana.SendMessage((int)Character.MessageType.MESSAGE_DIE, (int)Character.MessageParam.PARAM_DIE_COLLISION);
    }
}
