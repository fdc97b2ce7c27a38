using Husbandry.Config;
using Husbandry.Herd;
using Husbandry.Offline;
using HarmonyLib;
using UnityEngine;

namespace Husbandry.Patches
{
    /// <summary>
    /// Refuses another breeding attempt while the pen is at its limit.
    ///
    /// <para><b>Prefix, and the whole of it is guarded so that it can never take a vanilla breed away.</b>
    /// If this code is switched off, or the cap is off, or this instance is not the owner, or any part of
    /// the check comes up blank, the original method runs and nothing looks different.</para>
    ///
    /// <para><b>Where it stays open.</b> An animal already carrying is left to the original method - the
    /// count is only consulted for one that is not, so nothing that would have been born is stopped.</para>
    /// </summary>
    [HarmonyPatch(typeof(Procreation), "Procreate")]
    internal static class BreedPatch
    {
        /// <summary>Breedings this mod has refused, since the last reset.</summary>
        internal static int Skipped { get; private set; }

        internal static void ResetForTests() => Skipped = 0;

        /// <summary>Only installed when there is something this patch can do.</summary>
        private static bool Prepare() =>
            (HusbandryConfig.Enabled == null || HusbandryConfig.Enabled.Value)
            && (HusbandryConfig.CheapCensus == null || HusbandryConfig.CheapCensus.Value);

        /// <returns>false to stop the original running, which refuses the breeding.</returns>
        [HarmonyPrefix]
        private static bool Prefix(Procreation __instance)
        {
            // Only the owner of a valid net view decides; everything else is left to the game.
            if (__instance == null) return true;
            // A Procreation with no net view, an invalid one or one owned elsewhere is left to the
            // game.
            ZNetView view = __instance.GetComponent<ZNetView>();
            if (view == null || !view.IsValid() || !view.IsOwner()) return true;

            // Already carrying - left to the original method.
            if (Quickening.Carrying(view.GetZDO().GetLong(ZDOVars.s_pregnant, 0L))) return true;

            // For example, a prefab cap of 10 with SoftCap 6 holds to 6. SoftCap 0 holds to 10.
            // Both at zero or less gives 0 and nothing is refused.
            int cap = Cap.Effective(__instance.m_maxCreatures, HusbandryConfig.SoftCap.Value);
            if (cap <= 0) return true;   // both ends off - nothing to hold to

            // The ZDO's prefab hash is what keys the census, so only this animal's own kind is
            // counted.
            int prefab = view.GetZDO().GetPrefab();
            Census now = Muster.Current(Time.time);
            // Below the cap everywhere is quite enough - count nothing and breed as vanilla would.
            if (Cap.CertainlyUnder(now.Total(prefab), cap)) return true;
            // Reached only when the world total is already at or above the cap. Only tamed heads
            // of this prefab within m_totalCheckRange of this animal count, and a range of zero or
            // less counts the whole world.
            if (!Cap.Reached(now.Within(prefab, __instance.transform.position,
                                        __instance.m_totalCheckRange), cap)) return true;

            // Skipped is only ever reset by ResetForTests, so it is a running total.
            Skipped++;
            // Returning false skips Procreate for this call only. The next call is checked again.
            return false;   // refused: this one already has its company
        }
    }
}
