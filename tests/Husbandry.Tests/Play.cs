using System.IO;
using Husbandry.Idle;
using Husbandry.Offline;
using Husbandry.Patches;
using Stubs;
using Xunit;

// The plugin, its patches and the game's instances are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Husbandry.Tests
{
    /// <summary>Opens a world with the plugin loaded by the chainloader, the config file holding <c>config</c>.</summary>
    internal static class Play
    {
        internal static readonly string ConfigPath =
            Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config", "brasarex.husbandry.cfg");

        internal static World Open(string config = "")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, config);
            Steward.ResetForTests();
            Drowse.ResetForTests();
            BreedPatch.ResetForTests();
            ShovingPatch.ResetForTests();
            return new World(typeof(Plugin).Assembly);
        }

        internal static float Health(Creature one) => one.Zdo.GetFloat(ZDOVars.s_health);
        internal static int Love(Creature one) => one.Zdo.GetInt(ZDOVars.s_lovePoints);
        internal static bool Pregnant(Creature one) => one.Zdo.GetLong(ZDOVars.s_pregnant) != 0L;
    }
}
