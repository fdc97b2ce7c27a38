using BepInEx.Logging;
using Husbandry.Config;

namespace Husbandry.Util
{
    /// <summary>Where a note goes. The prompts here tell the console that something was said.
    /// Watching what the loop is doing is a matter of taste, so it can be switched off.</summary>
    internal static class Log
    {
        internal static ManualLogSource Source;

        /// <summary>
        /// Source is null until Awake sets it, and a note sent before then is dropped.
        /// </summary>
        internal static void Info(string what) => Source?.LogInfo(what);
        internal static void Warn(string what) => Source?.LogWarning(what);

        internal static void Debug(string what)
        {
            // A null Verbose means the config is not bound yet, and debug notes then still go out.
            if (HusbandryConfig.Verbose != null && !HusbandryConfig.Verbose.Value) return;
            Source?.LogInfo(what);
        }
    }
}
