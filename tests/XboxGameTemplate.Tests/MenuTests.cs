/*
 * Tests the home menu and its four sub-screens by pressing keys and buttons and reading the menu's
 * private fields by name. Each test starts from ToHomeMenu and picks an entry by setting
 * CurrentIndex directly, with 1 for Help, 2 for Options, 3 for Credits and 4 for Awardments. The
 * options test writes the options file and calls the private LoadOptions by reflection. It then
 * trims what LoadOptions appended to the awardment list and resets both volumes to 1, so later
 * tests start from the same values.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static XboxGameTemplate.Tests.GameHost;

namespace XboxGameTemplate.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Reads the private CurrentIndex on each access, so it always reflects the last press.
        /// </summary>
        static int Index { get { return Field<int>(Menu, "CurrentIndex"); } }

        [Fact]
        public void AwardmentsShowTheSelectedBadgeAndTheDpadMovesByTheGridRules()
        {
            ToHomeMenu();
            SetField(Menu, "CurrentIndex", 4);
            Press(Buttons.A);
            Until(() => Field<bool>(Menu, "AchievementsMenu"));
            // The selected awardment is a static field of AchievementRoom, so it is set through
            // the type rather than through an instance.
            SetField(typeof(AchievementRoom), "CurrentlySelectedAchievement", 0);
            int Selected() => Field<int>(typeof(AchievementRoom), "CurrentlySelectedAchievement");

            // Traced from 0: Up stays at 0 on the top edge, two Rights give 10 and a third stays
            // at 10, Left returns to 5 and Down gives 6. So a step across moves by 5 and a step
            // down moves by 1.
            Press(Buttons.DPadUp);
            Assert.Equal(0, Selected());
            Press(Buttons.DPadRight);
            Press(Buttons.DPadRight);
            Assert.Equal(10, Selected());
            Press(Buttons.DPadRight);
            Assert.Equal(10, Selected());
            Press(Buttons.DPadLeft);
            Press(Buttons.DPadDown);
            Assert.Equal(6, Selected());
            Assert.Contains("LOCKED", Drawn());

            // The first badge is shown by name; a locked hidden one (Moon Walker, index 7) is not.
            SetField(typeof(AchievementRoom), "CurrentlySelectedAchievement", 0);
            Assert.Contains(AchievementRoom.AchievementList[0].Name, Drawn());
            SetField(typeof(AchievementRoom), "CurrentlySelectedAchievement", 7);
            var shown = Drawn();
            Assert.Contains("HIDDEN", shown);
            Assert.DoesNotContain(AchievementRoom.AchievementList[7].Name, shown);
            Press(Buttons.B);
            Until(() => Menu.homeMenu);
        }

        [Fact]
        public void HelpAndCreditsOpenDrawAndCloseWithBOrBackspace()
        {
            ToHomeMenu();
            SetField(Menu, "CurrentIndex", 1);
            Press(Buttons.A);
            Assert.True(Field<bool>(Menu, "HelpMenu"));
            Assert.Contains("Sprites/Menu/howtoPlay", Drawn());
            Press(Buttons.B);
            Until(() => Menu.homeMenu);
            Frames(15);

            SetField(Menu, "CurrentIndex", 3);
            Press(Buttons.A);
            Assert.True(Field<bool>(Menu, "CreditMenu"));
            Assert.Contains(Drawn(), s => s.StartsWith("Game Art & Game Design:"));
            // Keys.Back, the Backspace key, closes Credits the same way B closes Help.
            Press(Keys.Back);
            Until(() => Menu.homeMenu);
        }

        [Fact]
        public void HomeMenuWrapsOpensEachEntryAndCountsPlayersOneToFour()
        {
            ToHomeMenu();
            SetField(Menu, "CurrentIndex", 0);
            // From 0, Up wraps to the last entry, 4, and Down wraps back to 0.
            Press(Buttons.DPadUp);
            Assert.Equal(4, Index);
            Press(Buttons.DPadDown);
            Assert.Equal(0, Index);

            // Five presses each way against a range of one to four players show that the count
            // stops at 4 and at 1.
            for (int i = 0; i < 5; i++) Press(Buttons.DPadRight);
            Assert.Equal(4, MenuScreen.NumberOfPlayerIndex);
            for (int i = 0; i < 5; i++) Press(Buttons.DPadLeft);
            Assert.Equal(1, MenuScreen.NumberOfPlayerIndex);

            // screens[i - 1] is the flag that entry i opens.
            string[] screens = { "HelpMenu", "OptionMenu", "CreditMenu", "AchievementsMenu" };
            for (int i = 1; i < 5; i++)
            {
                SetField(Menu, "CurrentIndex", i);
                Press(Buttons.A);
                Assert.True(Field<bool>(Menu, screens[i - 1]));
                Assert.False(Menu.homeMenu);
                Press(Buttons.B);
                Until(() => Menu.homeMenu);
                Frames(15);
            }
            Press(Buttons.A);
            Until(() => Menu.LoadLevel && Room.CurrentGameMode == GameRoom.GameMode.InMap);
        }

        [Fact]
        public void OptionsStepVolumesInTenthsApplyThemAndSaveThemWhenLeft()
        {
            ToHomeMenu();
            SetField(Menu, "CurrentIndex", 2);
            Press(Buttons.A);
            Until(() => Field<bool>(Menu, "OptionMenu"));
            // Traced from both volumes at 1.0: Right on music leaves 1.0 and three Lefts give 0.7;
            // Down then moves to effects, and one Left gives 0.9.
            Press(Buttons.DPadRight);
            for (int i = 0; i < 3; i++) Press(Buttons.DPadLeft);
            Press(Buttons.DPadDown);
            Press(Buttons.DPadLeft);
            Assert.Equal(0.7f, MenuScreen.MusicVolume, 3);
            Assert.Equal(0.9f, MenuScreen.EffectsVolume, 3);
            Assert.Equal(0.7f, MediaPlayer.Volume, 3);
            Assert.Equal(0.9f, SoundEffect.MasterVolume, 3);
            Assert.Contains("Sprites/Menu/volumeIndicator", Drawn());

            string file = Path.Combine(SaveFolder, Global.containerName, Global.game_options);
            // The file is deleted first, so the wait below only passes on the write caused by
            // leaving with B.
            if (File.Exists(file)) File.Delete(file);
            Press(Buttons.B);
            Until(() => File.Exists(file));
            Until(() => File.ReadAllLines(file).Length == 2);
            // Each line is parsed with the invariant culture and rounded to 3 places before it is
            // compared with 0.7 and 0.9.
            Assert.Equal(new[] { 0.7, 0.9 }, File.ReadAllLines(file).Select(l => System.Math.Round(double.Parse(l, System.Globalization.CultureInfo.InvariantCulture), 3)));

            // A new start reads them back when the storage device is chosen.
            try
            {
                // Both volumes are set to 1, so the asserts can pass only if LoadOptions reads the
                // file back.
                MenuScreen.MusicVolume = MenuScreen.EffectsVolume = 1;
                // LoadOptions is a private instance method, so it is found and invoked on Menu by
                // reflection.
                OnGame(() => typeof(MenuScreen).GetMethod("LoadOptions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Menu, null));
                Assert.Equal(0.7f, MenuScreen.MusicVolume, 3);
                Assert.Equal(0.9f, MenuScreen.EffectsVolume, 3);
            }
            finally
            {
                // LoadOptions reads the awardments too, which appends to their list.
                OnGame(() => AchievementRoom.AchievementList.RemoveRange(15, AchievementRoom.AchievementList.Count - 15));
                MenuScreen.MusicVolume = MenuScreen.EffectsVolume = 1;
            }
        }
    }
}
