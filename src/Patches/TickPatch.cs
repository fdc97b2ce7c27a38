using Husbandry.Config;
using Husbandry.Idle;
using HarmonyLib;

namespace Husbandry.Patches
{
    /// <summary>
    /// Lets a tame that is left well alone drop to fewer thoughts a second.
    ///
    /// <para><b>A Prefix that either runs the method or doesn't.</b> This is the patch on
    /// <c>BaseAI.UpdateAI</c>. A postfix saves nothing here, because the cost is doing the thinking.</para>
    /// </summary>
    [HarmonyPatch(typeof(BaseAI), "UpdateAI")]
    internal static class TickPatch
    {
        /// <summary>With the switch off there is nothing to drowse on, and the patch is not installed.</summary>
        private static bool Prepare() => HusbandryConfig.Enabled == null || HusbandryConfig.Enabled.Value;

        /// <returns>false to skip this thought.</returns>
        [HarmonyPrefix]
        [HarmonyPriority(Priority.Low)]
        private static bool Prefix(BaseAI __instance, ref float dt, ref bool __result)
        {
            // Skip may rewrite dt through the ref even when it lets the thought run. The original
            // then receives the banked seconds as well as this frame's.
            if (!Drowse.Skip(__instance, ref dt)) return true;
            // A skipped thought reports false to whatever called UpdateAI.
            __result = false;
            return false;
        }
    }
}
