/*
 * Static values shared across the game: an EasyStorage save device and name strings for a
 * container and for stored options, achievements and levels.
 */
using EasyStorage;

namespace XboxGameTemplate
{
    public class Global
    {


        public static IAsyncSaveDevice SaveDevice;


        public static string game_options = "options";

        public Global() { }

        public static string containerName = "JT3";
        public static string achievements = "ach";
        public static string levels = "lvls";
    }
}
