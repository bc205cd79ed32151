/*
 * Holds one player profile's progress: lives, blue diamond count, score, punk flag, a status for
 * each level keyed by ids like "3-7", unlocked classic levels, cheats, and the respawn state of a
 * level in progress (current level, entry id, checkpoints, red diamonds). Init or Read fills it,
 * level play changes it through the setters, SetLevelFinished records a finished level and unlocks
 * the next one, and Write and Read move it to and from PlayerPrefs as comma-separated strings.
 * LastPlayedId has no field and lives only in PlayerPrefs, so every instance shares it. Red
 * diamonds move from a pending list to a persisted list only through PersistCollectedRedDiamonds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//this class contains info and parameters about the profile played by the game.
public class GameProgress
{
    /// <summary>
    /// Ordered from worst to best; Write stores the integer value and Read casts it back, so
    /// reordering or inserting members would change how saved progress reads.
    /// </summary>
    public enum LevelStatus
    {
        LEVEL_LOCKED = 0,
        LEVEL_UNLOCKED,
        LEVEL_COMPLETED,
        LEVEL_PERFECT
    }
    /// <summary>
    /// Flags kept in m_cheats; a cheat with no entry counts as off in IsCheatEnabled.
    /// </summary>
    public enum Cheat
    {
        CHEAT_ALL_LEVELS_AVAILABLE = 0,
        CHEAT_DONT_LOSE_LIFES
    }

    private int m_numLives;
    private bool m_isPunk;
    private uint m_numDiamonds;
    private int m_score;

    // all levels and their status
    private Dictionary<string, LevelStatus> m_levelProgress = new Dictionary<string, LevelStatus>();
    private Dictionary<Cheat, bool> m_cheats = new Dictionary<Cheat, bool>();

    /// <summary>
    /// Stored under the PlayerPrefs key "gs_lastplayed"; an empty string means nothing has been
    /// stored yet.
    /// </summary>
    public static string LastPlayedId
    {
        get
        {
            return PlayerPrefs.GetString("gs_lastplayed", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("gs_lastplayed", value);
        }
    }

    /// <summary>
    /// True only when the stored id matches the map level's id exactly.
    /// </summary>
    public static bool IsLastPlayed(LevelGroup.MapObjLevel l)
    {
        return PlayerPrefs.GetString("gs_lastplayed", string.Empty) == l.id;
    }
    /// <summary>
    /// Names of unlocked classic levels in unlock order, kept free of duplicates by
    /// UnlockRetroLevel and handed out as the same list by GetUnlockedRetroLevels.
    /// </summary>
    public List<string> m_retroLevels = new List<string>();

    // temporary state variables
    private bool m_profileEmpty;
    private uint m_timeLeft;
    private AchievementsManager m_achievementsManager;

    // more temporary state variables - these are variables that are used for respawning inside a level and
    // are being reset between levels (on new level start)
    private LevelStatus m_lastLevelStatus;
    /// <summary>
    /// An empty name means no level is in progress; Write and Read use this to decide whether
    /// respawn data is stored at all.
    /// </summary>
    private string m_currentLevel;
    private string m_currentLevelId;
    private int m_respawnEntryId;
    /// <summary>
    /// Ids may repeat, since SetCheckpointActivated adds without checking.
    /// </summary>
    private List<int> m_activatedCheckpoints = new List<int>();
    // this holds not yet saved progress about red diamonds in a currently played level, if the player retrys the level
    // on death, these are persisted into m_persistedRedDiamonds
    private List<Rect> m_collectedRedDiamonds = new List<Rect>();
    // this holds all collected red diamonds
    private List<Rect> m_persistedRedDiamonds = new List<Rect>();
    
    /// <summary>
    /// Sets up a fresh profile: 5 lives, no diamonds or score, only "1-1" unlocked and "1-2"
    /// locked, every classic level registered and achievements loaded. Other levels are registered
    /// later through AddLevel.
    /// </summary>
    public void Init()
    {
        m_currentLevel = string.Empty;
        m_numLives = 5;
        m_isPunk = false;
        m_numDiamonds = 0;
        m_score = 0;
        m_profileEmpty = false;
        m_timeLeft = 0;
        m_lastLevelStatus = LevelStatus.LEVEL_LOCKED;  

        // setup cheats
        SetCheat(Cheat.CHEAT_ALL_LEVELS_AVAILABLE, false);

        // setup the level statuses
        if (Game.GetGame().isOtherWorld == false)
        {
            m_levelProgress["1-1"] = LevelStatus.LEVEL_UNLOCKED;
            m_levelProgress["1-2"] = LevelStatus.LEVEL_LOCKED;
        }
        else
        {
            m_levelProgress["1-1"] = LevelStatus.LEVEL_UNLOCKED;
            m_levelProgress["1-2"] = LevelStatus.LEVEL_LOCKED;
        }

        // unlock classic mode levels
        m_retroLevels.Clear();

        // Nine zero-padded names, then the loop adds classicmode10 through classicmode32 (i stops
        // before 33), then the boss level: 33 entries in all.
        UnlockRetroLevel("classicmode01");
        UnlockRetroLevel("classicmode02");
        UnlockRetroLevel("classicmode03");
        UnlockRetroLevel("classicmode04");
        UnlockRetroLevel("classicmode05");
        UnlockRetroLevel("classicmode06");
        UnlockRetroLevel("classicmode07");
        UnlockRetroLevel("classicmode08");
        UnlockRetroLevel("classicmode09");

        for (int i = 10; i < 33; i++)
        {
            string id = "classicmode" + i;
            UnlockRetroLevel(id);
        }

        UnlockRetroLevel("classicmode_boss");
        
        // Must run before Write, ResetProgress or UpdateBlueDiamondCount, which use the manager
        // without a null check.
        LoadAchievements();
    }

    /// <summary>
    /// Creates a new manager on every call and runs ResetAchievements before Read, so state held by
    /// the previous manager is not carried over.
    /// </summary>
    public void LoadAchievements()
    {
        m_achievementsManager = new AchievementsManager();
        m_achievementsManager.ResetAchievements();
        m_achievementsManager.Read();
    }

    /// <summary>
    /// Registers a level only if it is unknown, so existing progress is never overwritten; "1-1"
    /// and "11-1" start unlocked, every other new level locked. SetLevelStatus ignores unregistered
    /// ids, so a level must be added here, by Read or by SetConvertedLevelStatus first.
    /// </summary>
    public void AddLevel(string levelId)
    {
        if (m_levelProgress.ContainsKey(levelId) == false)
        {
            if (levelId == "1-1" || levelId == "11-1")
            {
                m_levelProgress[levelId] = LevelStatus.LEVEL_UNLOCKED;
            }
            else
            {
                m_levelProgress[levelId] = LevelStatus.LEVEL_LOCKED;
            }
        }
    }
    /// <summary>
    /// Returns the profile to its starting values and saves at once through Game.SaveProfileData.
    /// Unlike Init it empties the classic level list without refilling it, sets m_profileEmpty, and
    /// resets achievements on the existing manager, so LoadAchievements must have run before.
    /// </summary>
    public void ResetProgress()
    {
        if (Game.GetGame().isOtherWorld == false)
        {
            m_levelProgress["1-1"] = LevelStatus.LEVEL_UNLOCKED;
            m_levelProgress["1-2"] = LevelStatus.LEVEL_LOCKED;
            LastPlayedId = "1-1";
        }
        else
        {
            m_levelProgress["1-1"] = LevelStatus.LEVEL_UNLOCKED;
            m_levelProgress["1-2"] = LevelStatus.LEVEL_LOCKED;
            LastPlayedId = "1-1";
        }

        // reset also runtime state stuff
        m_activatedCheckpoints.Clear();
        m_collectedRedDiamonds.Clear();
        m_persistedRedDiamonds.Clear();

        m_numLives = 5;
        m_isPunk = false;
        m_numDiamonds = 0;
        m_score = 0;
        m_achievementsManager.ResetAchievements();
        
        m_profileEmpty = true;

        m_retroLevels.Clear();

        Game.GetGame().SaveProfileData();
    }

    /// <summary>
    /// Resets only the first two level entries and the last played id, then saves; lives, score,
    /// other levels and respawn state are left as they are.
    /// </summary>
    public void ResetFirstLevel()
    {
        {
            if (Game.GetGame().isOtherWorld == false)
            {
                m_levelProgress["1-1"] = LevelStatus.LEVEL_UNLOCKED;
                m_levelProgress["1-2"] = LevelStatus.LEVEL_LOCKED;
            }
            else
            {
                m_levelProgress["1-1"] = LevelStatus.LEVEL_UNLOCKED;
                m_levelProgress["1-2"] = LevelStatus.LEVEL_LOCKED;
            }
            LastPlayedId = "1-1";

            Game.GetGame().SaveProfileData();
        }
    }

    //query for the requested level status.
    public LevelStatus CheckLevelStatus(string levelId)
    {
        // With the all-levels cheat on, every id reads as COMPLETED, including unknown ids and
        // levels stored as PERFECT; otherwise an unknown id reads as LOCKED.
        if (IsCheatEnabled(Cheat.CHEAT_ALL_LEVELS_AVAILABLE))
        {
            return LevelStatus.LEVEL_COMPLETED;
        }
        else if (m_levelProgress.ContainsKey(levelId) == true)
        {
            return m_levelProgress[levelId];
        }

        return LevelStatus.LEVEL_LOCKED;
    }

    //set the level status to the new value
    public void SetLevelStatus(string levelId, LevelStatus newStatus)
    {
        // Ids not yet in m_levelProgress are ignored entirely, including the unlock rules below.
        if (m_levelProgress.ContainsKey(levelId) == true)
        {
            m_levelProgress[levelId] = newStatus;

            // The group is the number before the dash, e.g. "8-9" gives 8.
            int groupId = GetLevelGroupFromId(levelId);
            // Group 8 skips the all-perfect rule below: finishing "8-9" as COMPLETED or PERFECT
            // sets "8-10" to PERFECT when it was LOCKED or UNLOCKED and leaves a COMPLETED one
            // alone. Any other group 8 level changes only its own entry.
            if (groupId == 8)
            {
                // hack the man cave: to access level 9-1 one has to complete 8-9 perfectly
                if (levelId == "8-9")
                {
                    if (newStatus == LevelStatus.LEVEL_COMPLETED || newStatus == LevelStatus.LEVEL_PERFECT)
                    {
                        // Requires "8-10" to be registered, since the dictionary indexer is read
                        // here.
                        if (((int)m_levelProgress["8-10"] == (int)LevelStatus.LEVEL_LOCKED) || m_levelProgress["8-10"] == LevelStatus.LEVEL_UNLOCKED)
                        {
                            m_levelProgress["8-10"] = LevelStatus.LEVEL_PERFECT;
                        }
                    }
                }
            }
            else if (newStatus == LevelStatus.LEVEL_PERFECT)
            {
                // if perfect, check whether all previous levels have been completed perfectly
                // if so, unlock the hiddens level of the current group
                bool allPerfect = true;

                string hint;
                // Checks levels 1 to 9 of the group through CheckLevelStatus, so with the
                // all-levels cheat on each check sees COMPLETED and nothing is unlocked. Example:
                // setting "3-9" PERFECT while "3-1" to "3-8" are already PERFECT leaves allPerfect
                // true.
                for (int i = 1; i < 10; i++)
                {
                    hint = groupId + "-" + i;
                    if (CheckLevelStatus(hint) != LevelStatus.LEVEL_PERFECT)
                    {
                        allPerfect = false;
                        break;
                    }
                }

                if (allPerfect)
                {
                    hint = groupId + "-10";

                    // avoid missing level exceptions
                    if (m_levelProgress.ContainsKey(hint) == true)
                    {
                        // Only a LOCKED hidden level is raised to UNLOCKED, so a completed one is
                        // never downgraded, and making "3-10" itself perfect skips this step. In
                        // the example, "3-10" goes from LOCKED to UNLOCKED.
                        if (((int)m_levelProgress[hint] == (int)LevelStatus.LEVEL_LOCKED) && (levelId != hint))
                        {
                            m_levelProgress[hint] = LevelStatus.LEVEL_UNLOCKED;
                        }
                    }
                }
            }
        }
    }

    //for the score mechanisms
    public int GetScore()
    {
        return m_score;
    }

    /// <summary>
    /// Also submits the new score to the leaderboard through GameServices; UpdateScore only changes
    /// the local value.
    /// </summary>
    public void SetScore(int score)
    {
        m_score = score;
        Game.GetGame().GetGS().PostScore(m_score);
    }

    public void UpdateScore(int points)
    {
        m_score = m_score + points;
    }

    public uint GetBlueDiamondsCount()
    {
        return m_numDiamonds;
    }

    public void SetBlueDiamondsCount(uint diamondsCount)
    {
        m_numDiamonds = diamondsCount;
    }

    /// <summary>
    /// The 100 check runs once per call, so each call grants at most one life: 95 plus 10 gives
    /// 105, plays the 1up sound, adds a life and leaves 5. The achievements total always grows by
    /// the full howMany.
    /// </summary>
    public void UpdateBlueDiamondCount(uint howMany)
    {
        m_numDiamonds = m_numDiamonds + howMany;
        if (m_numDiamonds >= 100)
        {
            Managers.AudioPlayer.PlaySound("1up");

            m_numLives++;
            m_numDiamonds = m_numDiamonds - 100;
        }

        GetAchievementsManager().IncreaseTotalDiamondCount(howMany);
    }

    public int GetLives()
    {
        return m_numLives;
    }

    /// <summary>
    /// With the no-lose-lives cheat on, the count is frozen in both directions, so gains through
    /// this method are blocked too; SetLives ignores the cheat.
    /// </summary>
    public void UpdateLives(int count)
    {
        if (IsCheatEnabled(Cheat.CHEAT_DONT_LOSE_LIFES) == false)
        {
            m_numLives = m_numLives + count;
        }
    }

    public void SetLives(int count)
    {
        m_numLives = count;
    }

    //persistence of red diamonds collected during the session
    public void CollectRedDiamond(Rect pos)
    {
        // Pending only; duplicates are allowed here and are merged away by
        // PersistCollectedRedDiamonds, while ResetCollectedDiamonds discards them.
        m_collectedRedDiamonds.Add(pos);
    }

    /// <summary>
    /// Moves each pending diamond into the persisted list unless an equal Rect is already there,
    /// then empties the pending list, so a diamond picked up again on a retry is stored once.
    /// </summary>
    public void PersistCollectedRedDiamonds()
    {
        for (int i = 0; i < m_collectedRedDiamonds.Count; i++)
        {
            bool found = false;
            for (int j = 0; j < m_persistedRedDiamonds.Count; j++)
            {
                if (m_collectedRedDiamonds[i] == m_persistedRedDiamonds[j])
                {
                    found = true;
                    break;
                }
            }

            if (found == false)
            {
                m_persistedRedDiamonds.Add(m_collectedRedDiamonds[i]);
            }
        }

        m_collectedRedDiamonds.Clear();
    }

    public List<Rect> GetCollectedRedDiamonds()
    {
        // Returns the persisted list itself, not a copy and not the pending list, so diamonds
        // picked up since the last PersistCollectedRedDiamonds call are absent and callers share
        // the stored list.
        return m_persistedRedDiamonds;
    }

    public void ResetRedDiamondsState()
    {
        m_collectedRedDiamonds.Clear();
        m_persistedRedDiamonds.Clear();
    }

    //am I punk?
    public bool IsPunk()
    {
        return m_isPunk;
    }

    public void SetPunk(bool isPunk)
    {
        m_isPunk = isPunk;
    }

    //set the last player status
    public void SetLastLevelStatus(LevelStatus status)
    {
        m_lastLevelStatus = status;
    }

    public LevelStatus GetLastLevelStatus()
    {
        return m_lastLevelStatus;
    }

    public void SetCurrentLevel(string levelName, string levelId)
    {
        m_currentLevel = levelName;
        m_currentLevelId = levelId;
    }
    public string GetCurrentLevelName()
    {
        return m_currentLevel;
    }
    public string GetCurrentLevelId()
    {
        return m_currentLevelId;
    }

    //get and set the entrance ids
    public void SetRespawnEntryId(int id)
    {
        m_respawnEntryId = id;
    }
    public int GetRespawnEntryId()
    {
        return m_respawnEntryId;
    }

    public void SetCheat(Cheat cheat, bool status)
    {
        m_cheats[cheat] = status;
    }

    public bool IsCheatEnabled(Cheat cheat)
    {
        // Missing entries read as off; Init registers only the all-levels cheat.
        if (m_cheats.ContainsKey(cheat) == true)
        {
            return m_cheats[cheat];
        }
        else
        {
            return false;
        }
    }

    public void SetProfileEmpty(bool status)
    {
        m_profileEmpty = status;
    }

    public bool IsProfileEmpty()
    {
        return m_profileEmpty;
    }

    //get and set checkpoint activation
    public void SetCheckpointActivated(int id)
    {
        m_activatedCheckpoints.Add(id);
    }

    public bool IsCheckpointActivated(int id)
    {
        return m_activatedCheckpoints.Contains(id);
    }

    //reset the progress and the checkpoints info
    public void ResetForNewLevel()
    {
        // Keeps the current level name, id and respawn entry id; only checkpoints and both red
        // diamond lists are dropped.
        m_activatedCheckpoints.Clear();
        m_collectedRedDiamonds.Clear();
        m_persistedRedDiamonds.Clear();
    }

    //reset for other levels
    public void OnGameOver()
    {
        // Level statuses, score and the punk flag survive a game over.
        SetBlueDiamondsCount(0);
        SetLives(5);

        ResetForNewLevel();
    }

    //reset the red diamonds
    public void ResetCollectedDiamonds()
    {
        // Only the pending list; diamonds persisted by earlier attempts stay.
        m_collectedRedDiamonds.Clear();
    }

    public void SetTimeLeft(uint time)
    {
        m_timeLeft = time;
    }

    public uint GetTimeLeft()
    {
        return m_timeLeft;
    }

    //mark the level as finished
    public void SetLevelFinished(Game.GameTaskParam param, bool unlockSuccessiveLevel)
    {
        // When a sub-level ends with a finish, the result is recorded for the parent level id
        // using the parent's saved status, not the sub-level's own outcome. Whatever the outcome,
        // the parent bookkeeping on Game is cleared and the parent id is kept in
        // m_lastParentLevelId.
        Game game = Game.GetGame();
        if (game.GetCurrentLevel().IsSubLevel())
        {
            if ((param == Game.GameTaskParam.LEVEL_FINISHED) || (param == Game.GameTaskParam.LEVEL_FINISHED_PERFECT))
            {
                // restore original level info
                m_currentLevelId = game.m_parentLevelId;
                param = game.m_parentLevelStatus;
            }

            game.m_lastParentLevelId = game.m_parentLevelId;
            game.m_parentLevelName = string.Empty;
            game.m_parentLevelId = string.Empty;
            game.m_parentLevelRedDiamondsCollected = 0;
            game.m_parentLevelRedDiamondCount = 0;
            game.m_parentLevelStatus = Game.GameTaskParam.LEVEL_NOT_FINISHED;
        }

        // A plain finish never downgrades a PERFECT level; a perfect finish always sets PERFECT;
        // every other param leaves level status unchanged.
        switch (param)
        {
            case Game.GameTaskParam.LEVEL_FINISHED:
                if (CheckLevelStatus(m_currentLevelId) != LevelStatus.LEVEL_PERFECT)
                {
                    SetLevelStatus(m_currentLevelId, LevelStatus.LEVEL_COMPLETED);
                }
                if (unlockSuccessiveLevel)
                {
                    UnlockSuccessiveLevel(m_currentLevelId);
                }
                break;

            case Game.GameTaskParam.LEVEL_FINISHED_PERFECT:
                SetLevelStatus(m_currentLevelId, LevelStatus.LEVEL_PERFECT);
                if (unlockSuccessiveLevel)
                {
                    UnlockSuccessiveLevel(m_currentLevelId);
                }
                break;

            default:
                break;
        }

        // reset the used progress vars
        SetLastLevelStatus((param == Game.GameTaskParam.LEVEL_FINISHED_PERFECT) ? LevelStatus.LEVEL_PERFECT : LevelStatus.LEVEL_COMPLETED);
        // Clearing the name ends the in-progress state, so Write stops storing respawn data for
        // this level.
        SetCurrentLevel(string.Empty, string.Empty);
        SetRespawnEntryId(0);
    }

    public void UnlockSuccessiveLevel(string finishedLevelId)
    {
        // The follow-up level comes from WorldMap.GetLevelUnlockedBy; it is unlocked, and becomes
        // the last played id, only if still LOCKED, so replaying a finished level changes nothing.
        string unlockedLevelId = WorldMap.GetLevelUnlockedBy(finishedLevelId);
        if (unlockedLevelId != string.Empty)
        {
            if ((int)CheckLevelStatus(unlockedLevelId) == (int)LevelStatus.LEVEL_LOCKED)
            {
                SetLevelStatus(unlockedLevelId, LevelStatus.LEVEL_UNLOCKED);
                LastPlayedId = unlockedLevelId;
            }
        }
        else
        {
            // With no follow-up level and a last played id ending in "10", the last played id
            // moves to the first level of the next world, e.g. "4-10" becomes "5-1". This reads
            // LastPlayedId, not finishedLevelId.
            if (unlockedLevelId == string.Empty && LastPlayedId.Split('-')[1] == "10")
            {
                // unlock a new world
                LastPlayedId = (Convert.ToInt16((LastPlayedId.Split('-')[0])) + 1) + "-1";
            }
        }
    }

    // check if the given levelID or world is available (this only works for world since it looks for 1-X level IDs)
    public bool LevelAvailable(string levelId)
    {
        // Only the world number matters: "3-7" and "3-1" give the same answer from the profile's
        // level pack status.
        int world = GetLevelGroupFromId(levelId);
        return Game.GetGame().GetCurrentProfile().GetLevelPackStatus(world);
    }

    //reset the respawn state
    public void ResetRespawnState()
    {
        // Unlike ResetForNewLevel alone, this also forgets which level was in progress, so a later
        // Write stores no respawn data.
        m_currentLevel = string.Empty;
        m_currentLevelId = string.Empty;
        m_respawnEntryId = 0;

        ResetForNewLevel();
    }

    //store the classic level unlocked info
    public void UnlockRetroLevel(string levelName)
    {
        // Linear scan keeps the list free of duplicates; a name already present returns early.
        for (int i = 0; i < m_retroLevels.Count; i++)
        {
            if (m_retroLevels[i] == levelName)
            {
                return;
            }
        }

        m_retroLevels.Add(levelName);
    }

    public List<string> GetUnlockedRetroLevels()
    {
        return m_retroLevels;
    }

    public AchievementsManager GetAchievementsManager()
    {
        return m_achievementsManager;
    }

    #region save-load

    //save and load the profile (rather the state of game progress) preferences
    public void Write()
    {
        PlayerPrefs.SetInt("NumLives", m_numLives);

        int isPunk = 0;
        if (m_isPunk == true)
        {
            isPunk = 1;
        }
        PlayerPrefs.SetInt("IsPunk", isPunk);

        // The unsigned count is cast to int for storage and cast back in Read.
        PlayerPrefs.SetInt("NumDiamands", (int)m_numDiamonds);
        PlayerPrefs.SetInt("Score", m_score);

        // The achievements manager must exist, so Init or LoadAchievements has to run before the
        // first Write.
        m_achievementsManager.Write();

        // save all the level progress
        string hint = string.Empty;
        // Produces "id,status," pairs in the dictionary's enumeration order, e.g. "1-1,1,1-2,0,",
        // with statuses as enum integers.
        foreach (KeyValuePair<string, LevelStatus> levelProgress in m_levelProgress)
        {
            hint = hint + levelProgress.Key + "," + (int)levelProgress.Value + ",";
        }
        PlayerPrefs.SetString("LevelProgress", hint);

        // save current level progress
        PlayerPrefs.SetString("CurrentLevel", m_currentLevel);
        // Respawn keys are written only while a level is in progress; otherwise the old values
        // stay in PlayerPrefs, but Read ignores them because it checks the same empty name.
        if (m_currentLevel != string.Empty)
        {
            PlayerPrefs.SetString("CurrentLevelId", m_currentLevelId);
            PlayerPrefs.SetInt("RespawnEntryId", m_respawnEntryId);

            // save activated checkpoints
            string activCheckpoints = string.Empty;
            // Each id is followed by a comma, with one more between entries, so ids 3 and 7 give
            // "3,,7,"; Read skips the empty pieces.
            for (int i = 0; i < m_activatedCheckpoints.Count; i++)
            {
                activCheckpoints = activCheckpoints + m_activatedCheckpoints[i] + ",";
                if (i < (m_activatedCheckpoints.Count - 1))
                {
                    activCheckpoints = activCheckpoints + ",";
                }
            }
            PlayerPrefs.SetString("ActivatedCheckpoints", activCheckpoints);

            // save persisted red diamonds
            string collectedRedDiamonds = string.Empty;
            // Each rectangle becomes four integers (x, y, width, height) with fractions truncated
            // and commas only between entries, so two diamonds give eight numbers.
            for (int i = 0; i < m_persistedRedDiamonds.Count; i++)
            {
                collectedRedDiamonds = collectedRedDiamonds + (int)m_persistedRedDiamonds[i].x + "," + (int)m_persistedRedDiamonds[i].y + "," +
                                       (int)m_persistedRedDiamonds[i].width + "," + (int)m_persistedRedDiamonds[i].height;
                if (i < (m_persistedRedDiamonds.Count - 1))
                {
                    collectedRedDiamonds = collectedRedDiamonds + ",";
                }
            }
            PlayerPrefs.SetString("PersistedRedDiamonds", collectedRedDiamonds);
        }
    }
    public void Read()
    {
        // Missing keys fall back to 5 lives, no punk flag, a zero diamond count and a zero score.
        m_numLives = PlayerPrefs.GetInt("NumLives", 5);

        m_isPunk = false;
        if (PlayerPrefs.GetInt("IsPunk") == 1)
        {
            m_isPunk = true;
        }

        m_numDiamonds = (uint)PlayerPrefs.GetInt("NumDiamands");
        m_score = PlayerPrefs.GetInt("Score", 0);

        // restore level progress
        string hint = PlayerPrefs.GetString("LevelProgress");
        // The trailing comma leaves an empty last piece that the integer division drops:
        // "1-1,1,1-2,0," yields 5 pieces and 2 pairs. The dictionary is cleared first, so an empty
        // or missing string (one piece, no pairs) leaves no levels registered.
        string[] hint_a = hint.Split(',');
        m_levelProgress.Clear();
        for (int i = 0; i < (hint_a.Length / 2); i++)
        {
            m_levelProgress[hint_a[i * 2 + 0]] = (LevelStatus)(System.Convert.ToInt32(hint_a[i * 2 + 1]));
        }

        // restore current level progress
        m_currentLevel = PlayerPrefs.GetString("CurrentLevel");
        // Respawn data is read only when a current level name was saved, matching Write.
        if (m_currentLevel != string.Empty)
        {
            m_currentLevelId = PlayerPrefs.GetString("CurrentLevelId");
            m_respawnEntryId = PlayerPrefs.GetInt("RespawnEntryId");

            // restore activated checkpoints
            string activCheckpoints = PlayerPrefs.GetString("ActivatedCheckpoints");
            m_activatedCheckpoints.Clear();
            if (activCheckpoints != string.Empty)
            {
                hint_a = activCheckpoints.Split(',');
                for (int i = 0; i < hint_a.Length; i++)
                {
                    if (hint_a[i] != string.Empty)
                    {
                        m_activatedCheckpoints.Add(System.Convert.ToInt32(hint_a[i]));
                    }
                }
            }

            // restore persisted red diamonds
            string persistedRedDiamonds = PlayerPrefs.GetString("PersistedRedDiamonds");
            m_persistedRedDiamonds.Clear();
            if (persistedRedDiamonds != string.Empty)
            {
                hint_a = persistedRedDiamonds.Split(',');
                // Pieces are taken in groups of four, the same layout Write uses for each
                // rectangle.
                for (int i = 0; i < hint_a.Length / 4; i++)
                {
                    m_persistedRedDiamonds.Add(new Rect(Convert.ToInt32(hint_a[i * 4 + 0]), Convert.ToInt32(hint_a[i * 4 + 1]), 
                                                        Convert.ToInt32(hint_a[i * 4 + 2]), Convert.ToInt32(hint_a[i * 4 + 3]))); 
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Returns the number before the first dash, e.g. "11-1" gives 11; Convert.ToInt32 throws
    /// FormatException if that part is not numeric.
    /// </summary>
    public int GetLevelGroupFromId(string levelId)
    {
        string[] levelId_a = levelId.Split('-');
        return Convert.ToInt32(levelId_a[0]);
    }

    /// <summary>
    /// Adds or overwrites directly, without the registration check or the unlock rules of
    /// SetLevelStatus.
    /// </summary>
    public void SetConvertedLevelStatus(string levelid, LevelStatus l)
    {
        if (m_levelProgress.ContainsKey(levelid))
        {
            m_levelProgress[levelid] = l;
        }
        else
        {
            m_levelProgress.Add(levelid, l);
        }
    }
}
