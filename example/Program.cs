// The start: `dotnet run --project example -- [script]` builds the scene and runs the script's
// commands (or standard input's): wait N, key CODE, keydown CODE, keyup CODE, touch X Y,
// send OBJECT METHOD [ARG], dump, quit.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds the scene, then feeds each input line to Run until the input ends or a quit is
    /// requested, and quits the engine on the way out. Run turns a command into input-state changes
    /// or messages and advances frames through Wait, which steps the engine once per frame. Dump
    /// reads the game, profile, level and scene objects into a text report.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scene.Build();
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            // The quit check comes first, so a quit from the last command stops reading before
            // another line is consumed.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
                Run(line);
            Engine.Quit();   // the end of the script leaves the program too
            return 0;
        }

        public static void Run(string line)
        {
            // Runs of spaces and tabs count as one separator, so a blank line gives no words and
            // is skipped, as is a line whose first word starts with #.
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            switch (words[0])
            {
                // A missing count throws IndexOutOfRangeException and a non-numeric one
                // FormatException.
                case "wait": Wait(int.Parse(words[1])); break;
                case "key":
                    // Press and release each get a frame of their own, so one frame sees the key
                    // held and the next sees it released; key costs two frames in all.
                    Input.SetKey(Key(words[1]), true); Wait(1);
                    Input.SetKey(Key(words[1]), false); Wait(1);
                    break;
                case "keydown": Input.SetKey(Key(words[1]), true); Wait(1); break;
                case "keyup": Input.SetKey(Key(words[1]), false); Wait(1); break;
                case "touch":
                    var point = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                    // The touch is a press of mouse button 0 at the given point, with z 0, held
                    // for one frame and released the next.
                    Input.SetMouse(point, 0, true); Wait(1);
                    Input.SetMouse(point, 0, false); Wait(1);
                    break;
                case "send":
                    GameObject target = GameObject.Find(words[1]);
                    if (target == null) { Console.WriteLine("send: no object " + words[1]); break; }
                    // The optional fourth word is passed as the GameObject of that name when one
                    // is found, else as the plain string; send Menu ChangeToPause x passes the
                    // string x unless an object named x exists.
                    object arg = words.Length > 3 ? (object)GameObject.Find(words[3]) ?? words[3] : null;
                    if (arg == null) target.SendMessage(words[2]);
                    else target.SendMessage(words[2], arg);
                    Wait(1);
                    break;
                case "dump": Console.Write(Dump()); break;
                case "quit": Engine.Quit(); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }

        public static void Wait(int frames)
        {
            // A quit requested during a step ends the wait at once.
            for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Step();
        }

        /// <summary>
        /// Case-insensitive, so space and Space both give KeyCode.Space; an unknown name throws
        /// ArgumentException.
        /// </summary>
        static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        public static string Dump()
        {
            var game = Game.GetGame();
            // There is no null check here, so a profile must be loaded before Dump is called.
            var progress = game.GetCurrentProfile().GetGameProgress();
            var level = game.GetCurrentLevel();
            var gui = UserInterface.GetGui();
            var text = new System.Text.StringBuilder();
            text.AppendLine("state: " + game.GetState());
            text.AppendLine("screen: " + (gui != null ? gui.GetCurrentScreenId().ToString() : "-"));
            text.AppendLine("menu: " + (game.GetMenu() != null ? game.GetMenu().CurrentState.ToString() : "-"));
            text.AppendLine("map level: " + WorldMap.ActualLevelId + " " + WorldMap.ActualLevelName);
            text.AppendLine("level: " + game.GetCurrentLevelName() + " " + game.GetCurrentLevelId()
                + (level != null && level.m_giana != null ? " hero " + level.m_giana.GetPosition() : ""));
            text.AppendLine("lives: " + progress.GetLives() + " diamonds: " + progress.GetBlueDiamondsCount()
                + (level != null ? " red: " + level.GetRedDiamondsCollected() + "/" + level.GetRedDiamondCount() : "")
                + " score: " + progress.GetScore());
            if (level != null && level.m_giana != null)
            {
                Giana hero = level.m_giana;
                text.AppendLine("hero: " + hero.m_state + " punk " + hero.IsPunk() + " alive " + hero.IsAlive() + " bubble " + hero.m_bubbleState
                    + " gadgets soda " + hero.HasSoda() + " gum " + hero.HasBubbleGum() + " kills "
                    + typeof(AchievementsManager).GetField("m_killCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(progress.GetAchievementsManager()));
                // Null entries are skipped; an object that is not colliding gets off after its
                // position.
                text.AppendLine("objects:" + string.Concat(level.GetGameObjects().Where(o => o != null)
                    .Select(o => " " + o.GetType().Name + o.GetPosition() + (o.IsColliding() ? "" : " off"))));
            }
            text.AppendLine("loading screen: " + (MenuManager.LoadingScreenShown ? "shown" : "hidden"));
            foreach (var source in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>())
                if (source.isPlaying) text.AppendLine("playing " + source.name + " volume " + source.volume);
            foreach (var line in UnityEngine.Object.FindObjectsOfType(typeof(GlFontString)).Cast<GlFontString>())
                if (line.gameObject.activeInHierarchy && !string.IsNullOrEmpty(line.m_text)) text.AppendLine("text: " + line.m_text);
            foreach (var label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>())
                if (label.enabled && label.gameObject.activeInHierarchy && !string.IsNullOrEmpty(label.text))
                    text.AppendLine("label " + label.name + ": " + label.text);
            return text.ToString();
        }
    }
}
