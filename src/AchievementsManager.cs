/*
 * Keeps the profile's achievement records and play counters. GameProgress creates it, resets it
 * and reads it on Init, and writes it with its own preferences. An achievement unlocks once and is
 * then posted to the game services.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsManager
{
    public enum AchievementId
    {
        NONE = 0,
        ACM_ERSTE_SAHNE,
        ACM_REIFFUERDIEINSEL,
        ACM_INSULANER,
        ACM_AUFZUNEUENUFERN,
        ACM_VIERGEWINNT,
        ACM_GIBMIRFUENF,
        ACM_HINTERDEMHORIZONT,
        ACM_ROBINSONCRUSOE,
        ACM_ACHTEWELTWUNDER,
        ACM_CHAMPION,
        ACM_PERFEKTIONIST,
        ACM_ENDGEGNER,
        ACM_OLDSCHOOL,
        ACM_GEHEIMAGENT,
        ACM_FREISCHUSS,
        ACM_BUBBLEHEAD,
        ACM_ERFRISCHT,
        ACM_PUNKER,
        ACM_GUTERFLUG,
        ACM_GEMISCHTESDOPPEL,
        ACM_FLUMMI,
        ACM_COMBOKILLER
    }

    private List<Achievement> m_achievements = new List<Achievement>();
    private bool m_hasBeenGameOver;
    private uint m_totalDiamondCount;
    private uint m_destroyedBlocksCount;
    private uint m_killCount;
    private uint m_jumpCount;

    /// <summary>
    /// One locked record per id (NONE excepted); the id's name serves as title and as the id
    /// posted to the game services. Counters and the game-over flag start again from zero.
    /// </summary>
    public void ResetAchievements()
    {
        m_achievements.Clear();
        foreach (AchievementId id in Enum.GetValues(typeof(AchievementId)))
        {
            if (id == AchievementId.NONE)
                continue;
            Achievement a = new Achievement(id.ToString(), id.ToString(), id);
            a.AndroidAchievementId = id.ToString();
            m_achievements.Add(a);
        }
        m_hasBeenGameOver = false;
        m_totalDiamondCount = 0;
        m_destroyedBlocksCount = 0;
        m_killCount = 0;
        m_jumpCount = 0;
    }

    public void UnlockAchievement(AchievementId id)
    {
        Achievement a = m_achievements.Find(delegate(Achievement x) { return x.GetAchievementId() == id; });
        if (a == null || a.IsUnlocked())
            return;

        a.Unlock();
        Debug.Log("Achievement unlocked: " + a.GetTitle());
        Game.GetGame().GetGS().PostAchievement(a.AndroidAchievementId);
    }

    public uint GetUnlockedAchievementCount()
    {
        uint count = 0;
        foreach (Achievement a in m_achievements)
        {
            if (a.IsUnlocked())
                count++;
        }
        return count;
    }

    public bool HasBeenGameOver()
    {
        return m_hasBeenGameOver;
    }

    public void SetHasBeenGameOver(bool status)
    {
        m_hasBeenGameOver = status;
    }

    public void IncreaseTotalDiamondCount(uint howMany)
    {
        m_totalDiamondCount += howMany;
    }

    public void IncreaseDestroyedBlocksCount()
    {
        m_destroyedBlocksCount++;
    }

    public void IncreaseKillCount()
    {
        m_killCount++;
    }

    public void IncreaseJumpCount()
    {
        m_jumpCount++;
    }

    #region save-load

    /// <summary>
    /// Unlocked achievements are saved by name, e.g. "ACM_PUNKER,ACM_FLUMMI,".
    /// </summary>
    public void Write()
    {
        string unlocked = string.Empty;
        foreach (Achievement a in m_achievements)
        {
            if (a.IsUnlocked())
                unlocked = unlocked + a.GetAchievementId() + ",";
        }
        PlayerPrefs.SetString("Achievements", unlocked);
        PlayerPrefs.SetInt("HasBeenGameOver", m_hasBeenGameOver ? 1 : 0);
        PlayerPrefs.SetInt("TotalDiamondCount", (int)m_totalDiamondCount);
        PlayerPrefs.SetInt("DestroyedBlocksCount", (int)m_destroyedBlocksCount);
        PlayerPrefs.SetInt("KillCount", (int)m_killCount);
        PlayerPrefs.SetInt("JumpCount", (int)m_jumpCount);
    }

    /// <summary>
    /// Restores what Write saved, without posting again; unknown names are skipped.
    /// </summary>
    public void Read()
    {
        string[] unlocked = PlayerPrefs.GetString("Achievements", string.Empty).Split(',');
        foreach (Achievement a in m_achievements)
        {
            a.SetStatus(Array.IndexOf(unlocked, a.GetAchievementId().ToString()) >= 0);
        }
        m_hasBeenGameOver = PlayerPrefs.GetInt("HasBeenGameOver", 0) == 1;
        m_totalDiamondCount = (uint)PlayerPrefs.GetInt("TotalDiamondCount", 0);
        m_destroyedBlocksCount = (uint)PlayerPrefs.GetInt("DestroyedBlocksCount", 0);
        m_killCount = (uint)PlayerPrefs.GetInt("KillCount", 0);
        m_jumpCount = (uint)PlayerPrefs.GetInt("JumpCount", 0);
    }
    #endregion
}
