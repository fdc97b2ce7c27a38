/*
 * Holds every Husbandry setting as a static ConfigEntry, filled by one call to Bind that reads the
 * BepInEx config file and writes it back with any missing key at its default. The rest of the mod
 * reads each entry's Value, so a value edited in the file takes effect at the next start, as the
 * config job test expects. The settings form four groups: a master switch and logging, the
 * throttle that thins the thinking of idle tames by distance band, the breeding cap, and the
 * upkeep of unattended tames on the machine that holds the world.
 */
using BepInEx.Configuration;

namespace Husbandry.Config
{
    /// <summary>
    /// Every setting, bound from the BepInEx config file. Each entry stays null until <see cref="Bind"/>, and
    /// the readers that may run before it test for that.
    /// </summary>
    internal static class HusbandryConfig
    {
        internal static ConfigEntry<bool> Enabled;
        internal static ConfigEntry<bool> Verbose;

        internal static ConfigEntry<bool> ThrottleIdle;
        /// <summary>
        /// Bands are inclusive at both edges: a tame exactly at NearRange thinks every time, and
        /// one exactly at FarRange is still in the middle band, so Cadence.Every(60, 20, 60, 3, 10)
        /// gives 3.
        /// </summary>
        internal static ConfigEntry<float> NearRange;
        internal static ConfigEntry<float> FarRange;
        internal static ConfigEntry<int> MidSkip;
        /// <summary>
        /// A skip of 0 is read as thinking every time: Cadence.Every(61, 20, 60, 3, 0) gives 1
        /// although 61 is beyond FarRange.
        /// </summary>
        internal static ConfigEntry<int> FarSkip;

        internal static ConfigEntry<bool> CheapCensus;
        /// <summary>
        /// A positive value combines with the prefab's cap by taking the lower positive of the two:
        /// 10 against 6 gives 6, and 10 against a prefab cap of 0 gives 10.
        /// </summary>
        internal static ConfigEntry<int> SoftCap;

        internal static ConfigEntry<bool> OfflineUpkeep;
        internal static ConfigEntry<bool> OfflineHealing;
        internal static ConfigEntry<bool> OfflineBreeding;
        internal static ConfigEntry<bool> OfflineHunger;
        /// <summary>
        /// Healing never lifts an animal at zero health and never lowers one already above its
        /// maximum; a rate of zero leaves health unchanged.
        /// </summary>
        internal static ConfigEntry<float> HealPerSecond;
        /// <summary>
        /// The gap is inclusive: with the default 5, an animal courted at 69 is not ready at 73 but
        /// is ready at 74.
        /// </summary>
        internal static ConfigEntry<float> CourtingInterval;
        /// <summary>
        /// Only clocks stamped strictly before now minus this value are dropped, so one stamped
        /// exactly at the cutoff stays.
        /// </summary>
        internal static ConfigEntry<float> ForgetAfter;

        /// <summary>Reads every setting, writing any that the file lacks with its default.</summary>
        internal static void Bind(ConfigFile config)
        {
            Enabled = config.Bind("General", "Enabled", true,
                "Switched off, Husbandry installs no patch and is doing nothing.");
            Verbose = config.Bind("General", "Verbose", true,
                "Watching what the loop is doing is a matter of taste, so it can be switched off.");

            ThrottleIdle = config.Bind("Idle", "ThrottleIdle", true,
                "Lets a tame that is left well alone drop to fewer thoughts a second.");
            NearRange = config.Bind("Idle", "NearRange", 20f,
                "Near ones, within this distance of the player, think every time.");
            FarRange = config.Bind("Idle", "FarRange", 60f,
                "Those in the middle band reach out to this distance; far ones are beyond it.");
            MidSkip = config.Bind("Idle", "MidSkip", 3,
                "Those in the middle band think once in this many thoughts.");
            FarSkip = config.Bind("Idle", "FarSkip", 10,
                "Far ones think once in this many thoughts.");

            CheapCensus = config.Bind("Breeding", "CheapCensus", true,
                "Refuses another breeding attempt while the pen is at its limit.");
            SoftCap = config.Bind("Breeding", "SoftCap", 0,
                "The cap to hold to; config can lower a prefab cap but never raise it, and zero defers to the game.");

            OfflineUpkeep = config.Bind("Offline", "OfflineUpkeep", true,
                "Asks after the tames nobody is looking at, on the machine that holds the world.");
            OfflineHealing = config.Bind("Offline", "OfflineHealing", true,
                "Heals an unattended animal, capped at its maximum health.");
            OfflineBreeding = config.Bind("Offline", "OfflineBreeding", true,
                "Courts or conceives an unattended animal that breeds, at most once per courting interval.");
            OfflineHunger = config.Bind("Offline", "OfflineHunger", true,
                "A hungry unattended animal does not court; a missing feeding stamp reads as hungry.");
            HealPerSecond = config.Bind("Offline", "HealPerSecond", 1f,
                "The health an unattended animal earns back each second.");
            CourtingInterval = config.Bind("Offline", "CourtingInterval", 5f,
                "Seconds between two judgements of one unattended animal: one love point per courting interval.");
            ForgetAfter = config.Bind("Offline", "ForgetAfter", 60f,
                "Drops a courting clock not asked about for this many seconds, so the table is bounded.");
        }
    }
}
