/*
 * Three static version strings for build, scripts and resources, each set to "1.0.4".
 */
using Swift;

namespace Dradavio
{
    public class GameVersion
    {
        public static string BuildVer = "1.0.4";
        public static string ScripteVer = "1.0.4";
        public static string ResVer = "1.0.4";
    }
}
