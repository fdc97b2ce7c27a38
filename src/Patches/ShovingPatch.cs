using Husbandry.Config;
using Husbandry.Herd;
using HarmonyLib;

namespace Husbandry.Patches
{
    /// <summary>
    /// Flicks a tame between keeping out of the player's way and bumping into it.
    ///
    /// <para><b>Only the hold press is meddled with.</b> A plain press and an alt press go to
    /// <c>Interact</c> just as before.</para>
    ///
    /// <para>A Prefix answers only for a hold press without alt on a tamed animal, and says nothing
    /// otherwise, so nothing is altered in any other context. With the mod off the patch is not
    /// installed at all.</para>
    /// </summary>
    [HarmonyPatch(typeof(Tameable), "Interact")]
    internal static class ShovingPatch
    {
        /// <summary>Only installed while the mod is on.</summary>
        private static bool Prepare() => HusbandryConfig.Enabled == null || HusbandryConfig.Enabled.Value;

        /// <summary>True once an interaction has passed through the patch.</summary>
        internal static bool Armed { get; private set; }

        internal static void ResetForTests() => Armed = false;

        /// <summary>Records that the patch is in, after any interaction.</summary>
        private static void Postfix() => Armed = true;

        /// <returns>false to stop the original interaction for this press.</returns>
        [HarmonyPrefix]
        private static bool Prefix(Tameable __instance, Humanoid user, bool hold, bool alt, ref bool __result)
        {
            // Plain and alt presses return before Armed is touched, so only a hold press sets it
            // here.
            if (!hold || alt) return true;   // not this press - the game does as it always has
            // Set before the tamed check, so a hold press on any Tameable counts, even one then
            // passed through.
            Armed = true;

            Character beast = __instance == null ? null : __instance.GetComponent<Character>();
            // Without a Character there is no tamed flag to read, so the game handles the press.
            if (beast == null) return true;
            if (!Bumping.Mine(beast.IsTamed())) return true;   // anything not tamed

            // When Toggle reports false nothing is shown and Tameable.Interact runs as usual.
            if (!Shoving.Toggle(beast)) return true;           // can't reach the world object - leave it
            // A null user only skips the message. The toggle has already happened.
            if (user != null)
                user.Message(MessageHud.MessageType.Center, beast.m_name + " " + Bumping.Plain(Shoving.IsSolid(beast)));

            // Tells the caller the press was handled, even though the original never ran.
            __result = true;   // the press is consumed
            return false;      // and Tameable's own interaction does not run
        }
    }
}
