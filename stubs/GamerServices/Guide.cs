// Stand-in for the Xbox LIVE Guide (Microsoft.Xna.Framework.GamerServices), which MonoGame does
// not have. It is not a sign-in or billing service: the game is never bought here, so it stays in
// trial, and the marketplace sells nothing. The message box is real: SDL, which MonoGame loads,
// shows it and returns the player's answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    /// <summary>Lets the game run the Guide; it has nothing to update here.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        /// <summary>
        /// Unpaid: true from the start. Only a test's own call sets it otherwise; nothing in the
        /// game, its start or its settings does.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        static volatile bool isVisible;

        /// <summary>True while a Guide screen (the message box) is open.</summary>
        public static bool IsVisible { get { return isVisible; } }

        /// <summary>The marketplace sells nothing here: the game stays as it is.</summary>
        public static void ShowMarketplace(PlayerIndex player) { }

        /// <summary>No sign-in service here: nothing is shown.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly) { }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            if (isVisible) throw new InvalidOperationException("The Guide is already visible.");
            isVisible = true;
            string[] labels = buttons.ToArray();
            Task<int?> task = Task.Factory.StartNew(s =>
            {
                try { return Show(title, text, labels, focusButton, icon); }
                finally { isVisible = false; }
            }, state, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            if (callback != null) task.ContinueWith(t => callback(t));
            return task;
        }

        /// <summary>The index of the chosen button, or null when the box was closed unanswered.</summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        static int? Show(string title, string text, string[] labels, int focusButton, MessageBoxIcon icon)
        {
            var handles = new List<IntPtr>();
            IntPtr Utf8(string s) { IntPtr p = Marshal.StringToCoTaskMemUTF8(s); handles.Add(p); return p; }
            var data = new SDL_MessageBoxButtonData[labels.Length];
            for (int i = 0; i < labels.Length; i++)
                data[i] = new SDL_MessageBoxButtonData { flags = i == focusButton ? 1u : 0u, buttonid = i, text = Utf8(labels[i]) };
            GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                var box = new SDL_MessageBoxData
                {
                    flags = icon == MessageBoxIcon.Error ? 0x10u : icon == MessageBoxIcon.None ? 0x40u : 0x20u,
                    title = Utf8(title),
                    message = Utf8(text),
                    numbuttons = labels.Length,
                    buttons = pinned.AddrOfPinnedObject()
                };
                if (SDL_ShowMessageBox(ref box, out int chosen) != 0 || chosen < 0) return null;
                return chosen;
            }
            finally
            {
                pinned.Free();
                handles.ForEach(Marshal.FreeCoTaskMem);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        struct SDL_MessageBoxButtonData { public uint flags; public int buttonid; public IntPtr text; }

        [StructLayout(LayoutKind.Sequential)]
        struct SDL_MessageBoxData
        {
            public uint flags; public IntPtr window; public IntPtr title; public IntPtr message;
            public int numbuttons; public IntPtr buttons; public IntPtr colorScheme;
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_ShowMessageBox(ref SDL_MessageBoxData data, out int buttonid);
    }
}
