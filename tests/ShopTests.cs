/*
 * Checks purchases, achievements, game service sign-in, outside links and the BLE plugin messages,
 * mostly by reading what the game writes to the console. Log swaps Console.Out for a StringWriter
 * around an action, so every text assertion depends on output captured while the lines run. Raise
 * reads a private static delegate field by reflection and invokes it, which lets a test deliver a
 * store or sign-in success that menu input alone does not produce here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Prime31;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class ShopTests : GameTest
    {
        // What the game logs while the lines run.
        static string Log(Action act)
        {
            TextWriter old = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            // finally puts the old writer back even if the action throws, so console output from
            // later tests is not swallowed.
            try { act(); } finally { Console.SetOut(old); }
            return log.ToString();
        }

        /// <summary>
        /// Running the script lines inside the captured region returns only their output.
        /// </summary>
        static string Log(params string[] lines) => Log(() => Run(lines));

        // Raises a stand-in's event from the test alone (a paid store or a signed-in user).
        static void Raise(Type type, string name, params object[] args)
        {
            ((Delegate)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).DynamicInvoke(args);
        }

        [Fact]
        public void ShopAnswersUnpaidAndOnlyAPaidStoreUnlocksThePack()
        {
            Profile profile = TheGame.GetCurrentProfile();
            GameObject button = Menu.m_shopbuttons[0];
            // Without a paid store, the purchase fails and the restore finds no purchases, so
            // these lines change nothing but the log.
            string log = Log("send Menu ChangeToShop", "send Menu BuyLevelPack m_shopbuttons0", "send Menu RestorePurchases");
            Assert.Equal(MenuState.SHOP, Menu.CurrentState);
            Assert.Contains("Buying lvlpack_1", log);
            Assert.Contains("purchase of lvlpack_1 failed", log);
            Assert.Contains("queryInventory(lvlpack_1): no purchases", log);   // the restore asks the store again
            Assert.Contains("purchaseFailed: lvlpack_1", Log(() => InappScreen.Create().Buy()));
            Assert.False(profile.IsLevelPackUnlocked(1) || profile.GetPlayerPack());
            Assert.Equal(0, PlayerPrefs.GetInt("LevelPack1", 0));
            Assert.True(button.GetComponent<ShopButton>().m_lock.activeSelf);

            // Only this raised success reaches the unlock: the pack flag, the LevelPack1 pref and
            // the shop button's lock all change after one frame.
            Raise(typeof(GoogleIABManager), "purchaseSucceededEvent", new GooglePurchase { productId = "lvlpack_1" });
            Wait(1);
            Assert.True(profile.IsLevelPackUnlocked(1));
            Assert.Equal(1, PlayerPrefs.GetInt("LevelPack1", 0));
            Assert.False(button.GetComponent<ShopButton>().m_lock.activeSelf);
        }

        [Fact]
        public void AStoreInventoryOwningAPackUnlocksItForGood()
        {
            // The inventory result is raised before StartAgain, so the unlock must be saved, not
            // just held in memory, to survive the restart.
            Raise(typeof(GoogleIABManager), "queryInventorySucceededEvent",
                new List<GooglePurchase> { new GooglePurchase { productId = "lvlpack_1" } }, new List<GoogleSkuInfo>());
            StartAgain();
            Assert.True(TheGame.GetCurrentProfile().IsLevelPackUnlocked(1));
        }

        [Fact]
        public void AchievementsUnlockOncePostAreSavedAndServicesReportNoUser()
        {
            Assert.False(Menu.m_achievementbutton.activeSelf);
            Assert.True(Menu.m_gameservicebutton.activeSelf);
            // The achievements button stays hidden until a user signs in; GameServicesWanted reads
            // 0 despite a fallback of 1, so a 0 has been stored.
            Assert.Equal(0, PlayerPrefs.GetInt("GameServicesWanted", 1));

            AchievementsManager achievements = TheGame.GetGameProgress().GetAchievementsManager();
            string log = Log("send Menu OpenAchievements", "send Menu OpenHighscore", "send Menu TryGoogleLogin", "wait 2");
            string unlocks = Log(() =>
            {
                achievements.UnlockAchievement(AchievementsManager.AchievementId.ACM_PUNKER);
                achievements.UnlockAchievement(AchievementsManager.AchievementId.ACM_PUNKER);
                OpenFeintController.ViewDashboard();
            });
            TheGame.SaveProfileData();
            // Splitting on the unlock text gives two parts only when it appears exactly once, so
            // the second unlock of ACM_PUNKER must not be reported again.
            Assert.Equal(2, unlocks.Split("PlayGameServices.unlockAchievement(ACM_PUNKER)").Length);
            Assert.Contains("OpenFeint.OpenDashboard()", unlocks);
            Assert.Contains("PlayGameServices.showAchievements()", log);
            Assert.Contains("PlayGameServices.showLeaderboard(", log);
            Assert.Contains("PlayGameServices.authenticate", log);
            Assert.Contains("authentication failed", log);
            Assert.False(Menu.m_achievementbutton.activeSelf);
            Assert.Equal(1u, TheGame.GetCurrentProfile().GetUnlockedAchievementsNumber());
            Assert.Contains("ACM_PUNKER,", SavedFile);

            StartAgain();
            achievements = TheGame.GetGameProgress().GetAchievementsManager();
            Assert.Equal(1u, achievements.GetUnlockedAchievementCount());
            // A sign-in success raised after the restart is what shows the achievements button,
            // which the earlier failed authentication left hidden.
            Raise(typeof(GPGManager), "authenticationSucceededEvent", "signed in");
            Assert.True(Menu.m_achievementbutton.activeSelf);
        }

        [Fact]
        public void OutsideLinksOpenTheirUrlAndBleMessagesRaiseTheirEvents()
        {
            string log = Log("send Game OpenBrowserMoreApps", "send Menu VisitQuattsWebsite");
            Assert.Contains("Application.OpenURL: http://www.ralletec.de/bmmoreapps.html", log);
            Assert.Contains("Application.OpenURL: http://www.studio.example/quatts/", log);

            new GameObject("Ble").AddComponent<Ble_Plugin>();
            BleDevice found = null;
            var reasons = new List<string>();
            Ble_Plugin.BleDeviceFound onFound = d => found = d;
            Ble_Plugin.BleDeviceScan onScan = r => reasons.Add("scan " + r);
            Ble_Plugin.BleDeviceDisconnect onDisconnect = (r, d) => reasons.Add("disconnect " + r);
            Ble_Plugin.BleValueChange onValue = v => reasons.Add(v);
            Ble_Plugin.BleDeviceFoundEvent += onFound;
            Ble_Plugin.BleDeviceScanEvent += onScan;
            Ble_Plugin.BleDeviceDisconnectEvent += onDisconnect;
            Ble_Plugin.BleValueChangeEvent += onValue;
            // The found message carries a name, a second field and an address separated by commas;
            // only the name and the address are checked.
            Run("send Ble ReportMacadressFound Scale,78b2,AA:BB:CC", "send Ble ReportScan 3", "send Ble ReportDisconnect 2",
                "send Ble LogAndroid steps=12", "wait 100");
            // Handlers are removed before the assertions so the static events do not keep this
            // test's lambdas for later tests.
            Ble_Plugin.BleDeviceFoundEvent -= onFound;
            Ble_Plugin.BleDeviceScanEvent -= onScan;
            Ble_Plugin.BleDeviceDisconnectEvent -= onDisconnect;
            Ble_Plugin.BleValueChangeEvent -= onValue;
            Assert.Equal("AA:BB:CC", found.Adress);
            Assert.Equal("Scale", found.Name);
            // The expected order puts the value change before the disconnect even though it was
            // sent later, and the logged steps=12 arrives upper-cased as STEPS=12.
            Assert.Equal(new[] { "scan 3", "STEPS=12", "disconnect 2" }, reasons);
        }
    }
}
