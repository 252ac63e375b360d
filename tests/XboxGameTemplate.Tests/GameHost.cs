// Runs the game as Program starts it, on its own thread under the test's display, and stands in
// for the pad and the keyboard: Harmony patches GamePad.GetState and Keyboard.GetState to return
// the state a test sets.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using HarmonyLib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XboxGameTemplate;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("XboxGameTemplate.Tests.StartFirstQuitLast", "XboxGameTemplate.Tests")]
[assembly: TestCaseOrderer("XboxGameTemplate.Tests.StartFirstQuitLast", "XboxGameTemplate.Tests")]

namespace XboxGameTemplate.Tests
{
    /// <summary>
    /// One game serves every test: the start tests run first, while the splash is up, and the quit
    /// tests last, since Yes closes the game. Tests in a class run in the order of their names.
    /// </summary>
    public class StartFirstQuitLast : ITestCollectionOrderer, ITestCaseOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName.EndsWith(".StartTests") ? 0 : c.DisplayName.EndsWith(".QuitTests") ? 2 : 1).ThenBy(c => c.DisplayName);
        }

        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }

    public static class GameHost
    {
        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "xgt-tests-" + Environment.ProcessId);
        static GamePadState pad;
        static KeyboardState keys;
        static int frames;
        static int draws;
        static readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();
        static Exception crash;
        static readonly object startLock = new object();
        static readonly ConcurrentDictionary<string, bool> drawn = new ConcurrentDictionary<string, bool>();
        public static Thread GameThread;

        public static MenuScreen Menu { get { return Field<MenuScreen>(Game1.game, "myMenuScreen"); } }
        public static GameRoom Room { get { return Field<GameRoom>(Game1.game, "MyGameRoom"); } }

        /// <summary>Starts the game once for the whole run and waits until its menu is loaded.</summary>
        public static void Start()
        {
            lock (startLock)
            {
                if (Game1.game != null) return;
                Directory.CreateDirectory(SaveFolder);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
                var harmony = new Harmony("xgt.tests");
                harmony.Patch(typeof(GamePad).GetMethod("GetState", new[] { typeof(PlayerIndex) }), new HarmonyMethod(typeof(GameHost), nameof(PadPrefix)));
                harmony.Patch(typeof(Keyboard).GetMethod("GetState", Type.EmptyTypes), new HarmonyMethod(typeof(GameHost), nameof(KeysPrefix)));
                harmony.Patch(typeof(Keyboard).GetMethod("GetState", new[] { typeof(PlayerIndex) }), new HarmonyMethod(typeof(GameHost), nameof(KeysPrefix)));
                harmony.Patch(typeof(Game1).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance), postfix: new HarmonyMethod(typeof(GameHost), nameof(UpdatePostfix)));
                harmony.Patch(typeof(Game1).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance), postfix: new HarmonyMethod(typeof(GameHost), nameof(DrawnFramePostfix)));
                harmony.Patch(typeof(SpriteBatch).GetMethod("DrawString", new[] { typeof(SpriteFont), typeof(string), typeof(Vector2), typeof(Color) }), new HarmonyMethod(typeof(GameHost), nameof(DrawStringPrefix)));
                harmony.Patch(typeof(SpriteBatch).GetMethod("Draw", new[] { typeof(Texture2D), typeof(Vector2), typeof(Color) }), new HarmonyMethod(typeof(GameHost), nameof(DrawPrefix)));
                var thread = GameThread = new Thread(() =>
                {
                    try { typeof(Game1).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }); }
                    catch (Exception e) { crash = e; }
                });
                thread.IsBackground = true;
                thread.Start();
                Until(() => Game1.game != null && Field<bool>(Game1.game, "menuLoaded"), 120);
                Focus();
            }
        }

        /// <summary>Gives the game window the focus, as a window manager would.</summary>
        public static void Focus()
        {
            var p = Process.Start(new ProcessStartInfo("xdotool", "search --sync --onlyvisible --pid " + Environment.ProcessId + " --name . windowfocus --sync") { UseShellExecute = false });
            p.WaitForExit(10000);
            Until(() => Game1.game.IsActive, 10);
        }

        static bool PadPrefix(PlayerIndex playerIndex, ref GamePadState __result)
        {
            __result = playerIndex == PlayerIndex.One ? pad : new GamePadState();
            return false;
        }

        static bool KeysPrefix(ref KeyboardState __result)
        {
            __result = keys;
            return false;
        }

        static volatile List<(string name, Vector2 at)> drawing;
        static volatile Action everyUpdate;

        static void DrawStringPrefix(string text, Vector2 position)
        {
            drawn[text] = true;
            var d = drawing;
            if (d != null) lock (d) d.Add((text, position));
        }

        static void DrawPrefix(Texture2D texture, Vector2 position)
        {
            if (texture.Name != null) drawn[texture.Name] = true;
            var d = drawing;
            if (d != null) lock (d) d.Add((texture.Name, position));
        }

        /// <summary>The textures (by asset name) and strings drawn while the action runs, in order, with where.</summary>
        public static List<(string name, Vector2 at)> Drawing(Action during)
        {
            var d = new List<(string, Vector2)>();
            drawing = d;
            try { during(); } finally { drawing = null; }
            lock (d) return d.ToList();
        }

        /// <summary>Samples the game after every update while the action runs (a loaded machine runs several between two draws).</summary>
        public static List<T> EveryUpdate<T>(Func<T> sample, Action during)
        {
            var samples = new List<T>();
            everyUpdate = () => { lock (samples) samples.Add(sample()); };
            try { during(); } finally { everyUpdate = null; }
            lock (samples) return samples.ToList();
        }

        /// <summary>
        /// The strings and asset names of the textures drawn over the next few drawn frames. It
        /// counts draws, not updates: after a slow update the game catches up with several updates
        /// and one draw.
        /// </summary>
        public static ICollection<string> Drawn(int frameCount = 3)
        {
            DrawFrames(1);
            drawn.Clear();
            DrawFrames(frameCount);
            return drawn.Keys;
        }

        static void DrawnFramePostfix()
        {
            Interlocked.Increment(ref draws);
        }

        /// <summary>Waits until the game has drawn this many more frames.</summary>
        public static void DrawFrames(int count)
        {
            int end = Volatile.Read(ref draws) + count;
            Until(() => Volatile.Read(ref draws) >= end, 30);
        }

        static void UpdatePostfix()
        {
            while (work.TryDequeue(out Action a)) a();
            everyUpdate?.Invoke();
            Interlocked.Increment(ref frames);
        }

        /// <summary>Waits until the condition holds, checked between frames.</summary>
        public static void Until(Func<bool> condition, double seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (crash != null) throw new Exception("The game stopped", crash);
                if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException("Gave up waiting after " + seconds + " s");
                Thread.Sleep(5);
            }
        }

        public static void Frames(int count)
        {
            int end = Volatile.Read(ref frames) + count;
            Until(() => Volatile.Read(ref frames) >= end, 30);
        }

        /// <summary>Runs the action on the game's thread between two frames and returns its result.</summary>
        public static T OnGame<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEventSlim();
            work.Enqueue(() => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            Until(() => done.IsSet, 30);
            if (error != null) throw new Exception("On the game's thread", error);
            return result;
        }

        public static void OnGame(Action action)
        {
            OnGame(() => { action(); return 0; });
        }

        /// <summary>Holds the pad buttons for a few frames, then lets go.</summary>
        public static void Press(params Buttons[] buttons)
        {
            Hold(buttons);
            Frames(3);
            Hold();
            Frames(3);
        }

        public static void Hold(params Buttons[] buttons)
        {
            pad = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
        }

        public static void Press(Keys key)
        {
            HoldKeys(key);
            Frames(3);
            HoldKeys();
            Frames(3);
        }

        public static void HoldKeys(params Keys[] held)
        {
            keys = new KeyboardState(held);
        }

        /// <summary>A field of the object (or, given a type, a static field), declared by it or a base.</summary>
        static FieldInfo FieldOf(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                if (f != null) return f;
            }
            throw new MissingFieldException(type.Name, name);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)FieldOf(target, name).GetValue(target is Type ? null : target);
        }

        public static void SetField(object target, string name, object value)
        {
            FieldOf(target, name).SetValue(target is Type ? null : target, value);
        }

        /// <summary>Runs the test outside trial, as only a test's own call may set it, and puts trial back.</summary>
        public static void OutsideTrial(Action test)
        {
            Guide.IsTrialMode = false;
            try { test(); }
            finally { Guide.IsTrialMode = true; }
        }

        /// <summary>
        /// Brings the game to the home menu from wherever an earlier test left it: S on the splash,
        /// Back to Menu from a level, B from a submenu.
        /// </summary>
        public static void ToHomeMenu()
        {
            Start();
            if (Field<bool>(Menu, "SplashScreen"))
                Press(Keys.S);
            if (Menu.LoadLevel)
            {
                if (!Menu.pauseGame) Press(Buttons.Start);
                Until(() => Menu.pauseGame);
                SetField(Menu, "CurrentIndex", 1);
                Press(Buttons.A);
            }
            else if (!Menu.homeMenu)
                Press(Buttons.B);
            Until(() => Menu.homeMenu && !Menu.LoadLevel && !Menu.pauseGame && !Menu.Reset);
            Frames(15);
        }

        /// <summary>Start on the home menu, then waits for the world map's fade-in to end.</summary>
        public static void ToWorldMap()
        {
            ToHomeMenu();
            SetField(Menu, "CurrentIndex", 0);
            Press(Buttons.A);
            Until(() => Menu.LoadLevel && Room.CurrentGameMode == GameRoom.GameMode.InMap && !Room.CanDrawTransition);
        }

        internal static ALevel LevelAt(int zone, int level)
        {
            return Field<System.Collections.Generic.List<Zone>>(typeof(GameRoom), "ZoneList")[zone].LevelList[level];
        }

        /// <summary>
        /// Puts the level's player, and the camera and its view with it, at a point; then lets the
        /// game run. The view moves at once, as only platforms in it are solid.
        /// </summary>
        internal static void PutPlayer(ALevel level, float x, float y, int frameCount = 3)
        {
            OnGame(() => { level.PlayerList[0].Position = new Vector2(x, y); level.PlayerList[0].Velocity = Vector2.Zero; level.gameCamera.SetPosition(new Vector2(x, y), true); level.gameCamera.Update(0); });
            Frames(frameCount);
        }

        public static Achievement Badge(string name)
        {
            return AchievementRoom.AchievementList.First(a => a.Name == name);
        }

        /// <summary>Locks every badge as on a first start, so a test sees its own unlocks.</summary>
        public static void LockBadges()
        {
            OnGame(() => AchievementRoom.AchievementList.ForEach(a => { a.UnLocked = false; a.IsChecked = false; }));
        }

        /// <summary>
        /// Puts the map marker on the level, starts it with Enter, skips the story if it shows
        /// and waits for the countdown to end; returns the running level.
        /// </summary>
        internal static ALevel PlayLevel(int zone, int level)
        {
            ToWorldMap();
            OnGame(() => { Room.CurrentPlayerZone = zone; Room.CurrentPlayerLevel = level; });
            Press(Keys.Enter);
            Until(() => Room.CurrentGameMode == GameRoom.GameMode.InGame && !Field<bool>(Room, "CanDrawSplashScreen"));
            ALevel playing = LevelAt(zone, level);
            if (Field<bool>(playing, "ShowIntro")) Press(Keys.Back);
            Until(() => Field<bool>(playing, "CanStartGame"), 20);
            return playing;
        }
    }
}
