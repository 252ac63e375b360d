/*
 * Drives the game's quit confirmation through the real message box the Guide opens, steering it
 * from outside with the xdotool command-line tool. QuitBox waits for the Guide to show, then finds
 * the visible window titled "Do you wanna quit", focuses it and reads its size so clicks can be
 * placed relative to its corner. The No test has to run before the Yes test, because Yes ends the
 * game thread for good.
 */
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static XboxGameTemplate.Tests.GameHost;

namespace XboxGameTemplate.Tests
{
    /// <summary>These run last: Yes closes the game.</summary>
    public class QuitTests
    {
        static string Xdotool(params string[] arguments)
        {
            // Standard output is redirected so the window ids, names and geometry that xdotool
            // prints can be read back as text.
            var info = new ProcessStartInfo("xdotool") { UseShellExecute = false, RedirectStandardOutput = true };
            foreach (string a in arguments) info.ArgumentList.Add(a);
            var p = Process.Start(info);
            // The output is read to the end before waiting, so the process is not left blocked on
            // a full pipe.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit(10000);
            return output;
        }

        /// <summary>Focuses the quit box the Guide shows and returns its window and size.</summary>
        static (string window, int width, int height) QuitBox()
        {
            Until(() => Guide.IsVisible);
            string window = null;
            // Until repeats the whole search until the box exists, since the Guide can report
            // visible before its window is mapped.
            Until(() => (window = Xdotool("search", "--onlyvisible", "--class", "").Split('\n', System.StringSplitOptions.RemoveEmptyEntries)
                .FirstOrDefault(w => Xdotool("getwindowname", w).Trim() == "Do you wanna quit")) != null);
            Xdotool("windowfocus", "--sync", window);
            // Only the KEY=value lines are kept, and each value is parsed as an int, which yields
            // the WIDTH and HEIGHT entries.
            var geometry = Xdotool("getwindowgeometry", "--shell", window).Split('\n').Where(l => l.Contains('=')).ToDictionary(l => l.Split('=')[0], l => int.Parse(l.Split('=')[1]));
            return (window, geometry["WIDTH"], geometry["HEIGHT"]);
        }

        [Fact]
        public void BackOnTheHomeMenuAsksAndNoKeepsTheGame()
        {
            ToHomeMenu();
            Press(Buttons.Back);
            var box = QuitBox();
            // No is the right-hand button, at the bottom of the box.
            Xdotool("mousemove", "--window", box.window, (box.width - 69).ToString(), (box.height - 27).ToString(), "click", "1");
            Until(() => !Guide.IsVisible);
            // With no window manager here, the focus goes back to the game by hand.
            Focus();
            Frames(10);
            Assert.False(Menu.exitGame);
            Assert.True(GameThread.IsAlive);
            Assert.True(Menu.homeMenu);
        }

        [Fact]
        public void QuitGameOnThePauseMenuAsksAndYesClosesTheGame()
        {
            PlayLevel(0, 0);
            Press(Buttons.Start);
            SetField(Menu, "CurrentIndex", 2);
            Press(Buttons.A);
            var box = QuitBox();
            // Return answers the focused box with its default button, which is Yes here, so the
            // game then exits.
            Xdotool("key", "--window", box.window, "Return");
            Until(() => !GameThread.IsAlive, 20);
            Assert.True(Menu.exitGame);
        }
    }
}
