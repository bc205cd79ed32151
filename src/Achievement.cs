/// <summary>
/// Holds an achievement's title, its AchievementsManager id and an unlocked flag. SetStatus writes
/// the flag in either direction, whereas Unlock can only set it; AndroidAchievementId is a plain
/// property that the class itself never reads.
/// </summary>
public class Achievement
{
    private bool m_unlocked;
    private string m_title;

    public AchievementsManager.AchievementId m_id;

    public Achievement(string _entry, string _id, AchievementsManager.AchievementId _acmid)
    {
        m_id = _acmid;
        m_title = _entry;
    }
    public string AndroidAchievementId { get; set; }

    public void SetStatus(bool status)
    {
        m_unlocked = status;
    }

    public void Unlock()
    {
        if (m_unlocked)
        {
            return;
        }
        
        m_unlocked = true;
    }

    public AchievementsManager.AchievementId GetAchievementId()
    {
        return m_id;
    }

    public bool IsUnlocked()
    {
        return m_unlocked;
    }

    public string GetTitle()
    {
        return m_title;
    }

    public string GetDescription()
    {
        return "";
    }
}
