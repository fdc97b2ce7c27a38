namespace Husbandry.Offline
{
    /// <summary>
    /// How much health an unattended tame has earned back.
    ///
    /// <para>Only the arithmetic - clamp, grow, cap, and say when the change is worth writing at all.</para>
    /// </summary>
    internal static class Mending
    {
        /// <summary>The health one animal has after <paramref name="seconds"/> of healing.</summary>
        internal static float Restored(float health, float max, float perSecond, double seconds)
        {
            // An animal at zero health or below is never raised.
            if (health <= 0f) return health;
            // Health already at or above max comes back unchanged and is never pulled down to max.
            if (health >= max) return health;
            if (perSecond <= 0f) return health;
            if (seconds <= 0d) return health;
            // For example, 40 of 100 at 2 a second over 1 s gives 42. 99.5 at the same rate stops
            // at 100.
            float mended = health + (float)(perSecond * seconds);
            return mended > max ? max : mended;
        }

        /// <summary>True when a health value moved enough to be worth writing.</summary>
        internal static bool Worth(float before, float after) => (after - before) > 0.01f;
    }
}
