/*
 * Drives enemies, hazards and gadgets in level grass03 by scripted key input and checks the effect
 * on the hero, lives, score and kill count. Start enters at a checkpoint entry and requires play
 * state; Nearest picks the closest object of a type by x; WaitFor polls with a frame limit; Kills
 * reads the saved kill count.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    // Jobs 9 and 10 in level grass03 (2-1): its checkpoints 0-4 are the entries used here.
    public class EnemyTests : GameTest
    {
        static GianaLevel Level => TheGame.GetCurrentLevel();
        static Giana Hero => Level.m_giana;

        static void Start(int entry)
        {
            TheGame.StartLevel("grass03", "2-1", entry, false);
            Wait(180);
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, TheGame.GetState());
        }

        /// <summary>
        /// Null entries are dropped and the rest ordered by distance in x; with none of the type it
        /// returns null, which is how the fire at 2560 is shown to be gone.
        /// </summary>
        static T Nearest<T>(float x) where T : LevelObject =>
            Level.GetGameObjects().OfType<T>().Where(o => o != null).OrderBy(o => Math.Abs(o.GetPosition().x - x)).FirstOrDefault();

        /// <summary>
        /// Stops as soon as done() holds, then checks it once more and fails with Program.Dump() as
        /// the message; with 400 frames, a condition met at frame 120 ends the wait there.
        /// </summary>
        static void WaitFor(Func<bool> done, int frames)
        {
            for (int i = 0; i < frames && !done(); i++) Wait(1);
            Assert.True(done(), Example.Program.Dump());
        }

        /// <summary>
        /// Write must run first: the count is read from the saved PlayerPrefs, defaulting to 0, not
        /// from memory.
        /// </summary>
        static int Kills()
        {
            TheGame.GetGameProgress().GetAchievementsManager().Write();
            return PlayerPrefs.GetInt("KillCount", 0);
        }

        // Jumps onto the vending machine right of the entry, walks off its right side onto the gadget.
        static void TakeGadget()
        {
            Run("keydown RightArrow", "wait 40", "keydown Return", "wait 30", "keyup Return", "keyup RightArrow", "wait 40");
            Assert.NotNull(Nearest<Gadget>(Hero.GetPosition().x));
            Run("keydown RightArrow");
            WaitFor(() => Hero.IsFalling(), 30);
            Run("keyup RightArrow", "wait 40");
        }

        [Fact]
        public void VendingMachineGivesTheGumAndTheBubbleLiftsHer()
        {
            Start(0);
            TakeGadget();
            Assert.True(Hero.HasBubbleGum());
            Run("key C", "wait 20");
            Assert.Equal(BubbleState.BUBBLE_READY, Hero.m_bubbleState);
            // Smaller y is higher: after 40 frames of flight she must be more than 20 units above
            // where she stood.
            float ground = Hero.GetPosition().y;
            Run("keydown Return", "wait 40");
            Assert.Equal(BubbleState.BUBBLE_FLYING, Hero.m_bubbleState);
            Assert.True(Hero.GetPosition().y < ground - 20);
            Run("keyup Return", "key LeftControl", "wait 60");
            Assert.Equal(BubbleState.BUBBLE_INACTIVE, Hero.m_bubbleState);
            Assert.False(Hero.HasBubbleGum());
        }

        [Fact]
        public void SodaJetPushesAWormBackAndPutsOutTheFire()
        {
            Start(2);
            TakeGadget();
            Assert.True(Hero.HasSoda());
            Worm worm = Nearest<Worm>(2880);
            // The jet fired with X must put out the fire near 2560 within 60 frames, and the
            // worm's x must then grow over the next 60.
            Run("key X", "wait 60");
            Assert.Null(Nearest<Fire>(2560));
            float x = worm.GetPosition().x;
            Wait(60);
            Assert.True(worm.GetPosition().x > x, "the jet pushes the worm back");
            Assert.True(Hero.IsAlive());
        }

        [Fact]
        public void AWormWalksTurnsAtTheWallAndDiesUnderAStomp()
        {
            Start(1);
            Worm worm = Nearest<Worm>(1500);
            float x = worm.GetPosition().x;
            Wait(30);
            Assert.True(worm.GetPosition().x < x);
            // The worm first walks left; up to 400 frames are allowed for it to reach the wall and
            // face right before the stomp.
            WaitFor(() => worm.GetDirection() == Character.CharacterDirection.DIR_RIGHT, 400);
            Run("keydown RightArrow", "wait 16", "keyup RightArrow", "wait 40");
            Assert.False(worm.IsAlive());
            Assert.True(Hero.IsAlive());
            Assert.Equal(1, Kills());
            Assert.Equal(100, TheGame.GetGameProgress().GetScore());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TouchingAWormCostsPunkOrALife(bool punk)
        {
            TheGame.GetGameProgress().SetPunk(punk);
            Start(1);
            Run("keydown RightArrow", "wait 20", "keyup RightArrow");
            // A punk hero only loses punk and lives on; a plain hero dies. Lives start at 5, and
            // 200 frames later they read 5 with punk and 4 without.
            WaitFor(() => punk ? !Hero.IsPunk() : !Hero.IsAlive(), 200);
            Assert.Equal(punk, Hero.IsAlive());
            Wait(200);
            Assert.Equal(punk ? 5 : 4, TheGame.GetGameProgress().GetLives());
            Assert.Equal(0, Kills());
        }

        [Fact]
        public void APunkShotKillsAWormAndCounts()
        {
            TheGame.GetGameProgress().SetPunk(true);
            Start(1);
            Worm worm = Nearest<Worm>(1500);
            // Waits up to 600 frames for the worm to face right past x 1400 before the hero steps
            // in and fires from the ground.
            WaitFor(() => worm.GetDirection() == Character.CharacterDirection.DIR_RIGHT && worm.GetPosition().x > 1400, 600);
            Run("keydown RightArrow", "wait 20", "keyup RightArrow");
            WaitFor(() => Hero.GetState() == Character.CharacterState.STATE_GROUND, 60);
            Run("key LeftControl", "wait 40");
            Assert.False(worm.IsColliding(), Example.Program.Dump());
            Assert.True(Hero.IsPunk());
            Assert.Equal(1, Kills());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        public void SpikesAndFireKillHer(int entry)
        {
            Start(entry);
            // Entry 0 runs left into the spikes; entry 2 takes the gadget and runs right into the
            // fire.
            if (entry == 0) Run("keydown LeftArrow");
            else { TakeGadget(); Run("keydown RightArrow"); }
            WaitFor(() => !Hero.IsAlive(), 120);
            Run("keyup LeftArrow", "keyup RightArrow");
            // The life is not taken at death: lives still read 5 and drop to 4 only within the
            // next 200 frames.
            Assert.Equal(5, TheGame.GetGameProgress().GetLives());
            Wait(200);
            Assert.Equal(4, TheGame.GetGameProgress().GetLives());
        }

        [Fact]
        public void WaterDrownsHerAndAWorm()
        {
            Start(3);
            Worm worm = Nearest<Worm>(3072);
            WaitFor(() => !Hero.IsAlive(), 60);
            // She must die within 60 frames with y between 700 and 708; a worm drowning counts no
            // kill.
            Assert.InRange(Hero.GetPosition().y, 700f, 708f);
            WaitFor(() => !worm.IsColliding(), 200);
            Assert.Equal(0, Kills());
        }

        [Fact]
        public void EveryEnemyHazardAndGadgetKindIsSpawnedAndRuns()
        {
            Start(4);
            var kinds = new[] { typeof(Worm), typeof(Piranha), typeof(Fire), typeof(Spike), typeof(VendingMachine), typeof(Creeper),
                typeof(Rock), typeof(BouncingBall), typeof(Ghost), typeof(RotatingGhost), typeof(ChasingGhost), typeof(Bee),
                typeof(KillerBee), typeof(KillerOwl), typeof(KillerEye), typeof(DeathStar) };
            foreach (Type kind in kinds)
                Assert.Contains(Level.GetGameObjects(), o => o != null && o.GetType() == kind);
            Assert.Equal(672f, Nearest<Rock>(4352).GetPosition().y);   // fallen from 480
            // Enemies right of x 4000, other than Ghost, must each have moved after 90 frames,
            // while the bullet kinds seen in any frame are gathered.
            var movers = Level.GetGameObjects().Where(o => o is Enemy && o.GetPosition().x > 4000 && o.GetType() != typeof(Ghost)).ToList();
            var start = movers.Select(o => o.GetPosition()).ToList();
            var bullets = new System.Collections.Generic.HashSet<Type>();
            for (int i = 0; i < 90; i++)
            {
                Wait(1);
                foreach (var b in UnityEngine.Object.FindObjectsOfType(typeof(Bullet))) bullets.Add(b.GetType());
            }
            for (int i = 0; i < movers.Count; i++)
                Assert.True(movers[i].GetPosition() != start[i], movers[i].GetType().Name + " moves");
            // Asserts that all three bullet types are among those seen, and that the engine
            // recorded no exception.
            Assert.Subset(bullets, new System.Collections.Generic.HashSet<Type> { typeof(KillerBeeBullet), typeof(KillerOwlBullet), typeof(KillerEyeBullet) });
            Assert.Null(Engine.LastException);
        }
    }
}
