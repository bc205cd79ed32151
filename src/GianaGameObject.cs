/*
 * Registers this object with the current level in Start, as a LevelObject and/or an Enemy,
 * depending on two flags. OnKilledByHero unlocks the configured achievement unless it is NONE.
 */
using UnityEngine;

public class GianaGameObject : MonoBehaviour {
    public bool m_AddAsEnemy = false;
    public bool m_AddAsGameObject = true;
    public AchievementsManager.AchievementId m_killedAchievementId;

    private void Start() {
        if (m_AddAsGameObject) {
            Game.GetGame().GetCurrentLevel().AddGameObject(GetComponent<LevelObject>());
        }
        if (m_AddAsEnemy) {
            Game.GetGame().GetCurrentLevel().AddEnemy(GetComponent<Enemy>());
        }
    }

    public void OnKilledByHero() {
        if (m_killedAchievementId != AchievementsManager.AchievementId.NONE) {
            Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(m_killedAchievementId);
        }
    }
}
