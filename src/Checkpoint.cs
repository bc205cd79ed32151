/*
 * Checkpoint read from level XML whose behaviour applies only to classic respawn points. On load
 * its state is restored from game progress, so an already activated checkpoint shows as used. The
 * first touch records it as the level entry, persists red diamonds, saves the profile and plays
 * the activate animation, whose end moves it to used.
 */
using UnityEngine;

public class Checkpoint : LevelObject
{
	private enum CheckpointState
	{
		UNUSED,
		ACTIVATE,
		USED
	}

	public string m_gianaDirection;

	private int m_id;
	private bool m_classicRespawnPoint;
	private CheckpointState m_checkpointState;
	private Game m_game;

	public override void Parse(XMLNode node)
	{
		base.Parse(node);

		string classicRespawnPoint = ParseXmlProperty(node, "classicrespawnpoint");
		string gianaDirection = ParseXmlProperty(node, "gianadirection");
		string id = ParseXmlProperty(node, "id");
		// Convert.ToInt16 throws for an id that is not numeric or lies outside the Int16 range.
		m_id = System.Convert.ToInt16(id);
		m_classicRespawnPoint = classicRespawnPoint == "true" ? true : false;
		m_gianaDirection = gianaDirection;
		if (gianaDirection != "left" && gianaDirection != "right")
		{
			m_gianaDirection = "right";
		}
		// Reads m_game, which is assigned in Awake, so Awake must have run before Parse.
		if (m_classicRespawnPoint)
		{
			bool checkpointActivated = m_game.GetGameProgress().IsCheckpointActivated(m_id);
			m_checkpointState = checkpointActivated ? CheckpointState.USED : CheckpointState.UNUSED;
			if (m_checkpointState == CheckpointState.USED)
				StartAnimation("used");
			else
				StartAnimation("unused");
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_game = Game.GetGame();
	}

	public int GetId()
	{
		return m_id;
	}

	public override void CollisionWithHero()
	{
		if (!m_classicRespawnPoint)
		{
			return;
		}

		// Only UNUSED reacts; ACTIVATE and USED ignore further touches, so the save happens once
		// per checkpoint.
		if (m_checkpointState == CheckpointState.UNUSED)
		{
			m_checkpointState = CheckpointState.ACTIVATE;
			m_game.SetLevelEntryId(m_id);
			m_game.GetGameProgress().PersistCollectedRedDiamonds();
			m_game.SaveProfileData();
			StartAnimation("activate");
			Managers.AudioPlayer.PlaySound("flower_respawn");
		}
	}

	public override void AnimationEnd()
	{
		// Completes UNUSED → ACTIVATE → USED; the ends of other animations leave the state
		// unchanged.
		if (m_checkpointState == CheckpointState.ACTIVATE)
		{
			m_checkpointState = CheckpointState.USED;
			StartAnimation("used");
		}
	}

	public bool IsClassicRespawnPoint()
	{
		return m_classicRespawnPoint;
	}
}
