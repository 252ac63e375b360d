// Runs the game as Program starts it, on its own thread under the test's display, and stands in
// for the pad and the keyboard: Harmony patches GamePad.GetState and Keyboard.GetState to return
// the state a test sets.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using HarmonyLib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XboxGameTemplate;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XboxGameTemplate.Tests
{
    public static class GameHost
    {
        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "xgt-tests-" + Environment.ProcessId);
        static GamePadState pad;
        static KeyboardState keys;
        static int frames;
        static readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();
        static Exception crash;
        static readonly object startLock = new object();

        public static Game1 Game { get { return Game1.game; } }
        public static MenuScreen Menu { get { return Field<MenuScreen>(Game, "myMenuScreen"); } }
        public static GameRoom Room { get { return Field<GameRoom>(Game, "MyGameRoom"); } }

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
                var thread = new Thread(() =>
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
            var p = Process.Start(new ProcessStartInfo("xdotool", "search --sync --onlyvisible --pid " + Environment.ProcessId + " windowfocus --sync") { UseShellExecute = false });
            p.WaitForExit(10000);
            Until(() => Game.IsActive, 10);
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

        static void UpdatePostfix()
        {
            while (work.TryDequeue(out Action a)) a();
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
            var done = new ManualResetEventSlim();
            work.Enqueue(() => { try { result = func(); } finally { done.Set(); } });
            Until(() => done.IsSet, 30);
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

        public static T Field<T>(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            FieldInfo f = null;
            for (Type t = type; f == null && t != null; t = t.BaseType)
                f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            if (f == null) throw new MissingFieldException(type.Name, name);
            return (T)f.GetValue(target is Type ? null : target);
        }

        public static void SetField(object target, string name, object value)
        {
            Type type = target as Type ?? target.GetType();
            FieldInfo f = null;
            for (Type t = type; f == null && t != null; t = t.BaseType)
                f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            f.SetValue(target is Type ? null : target, value);
        }

        /// <summary>From the splash, S claims the game and the storage device is chosen.</summary>
        public static void ToHomeMenu()
        {
            Start();
            if (!Menu.homeMenu && Field<bool>(Menu, "SplashScreen"))
                Press(Keys.S);
            Until(() => Menu.homeMenu);
            Frames(15);
        }
    }
}
