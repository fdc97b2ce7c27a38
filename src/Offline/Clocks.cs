using System;

namespace Husbandry.Offline
{
    /// <summary>
    /// Reading the game's stamps as seconds apart, and asking whether a span has elapsed - kept as plain
    /// arithmetic so the offline work can be tested without a ZDO behind it.
    /// </summary>
    internal static class Clocks
    {
        /// <summary>Ticks per second, the unit of the game clock and of its stamps.</summary>
        internal const long PerSecond = TimeSpan.TicksPerSecond;

        /// <summary>Seconds between two ticks, given earlier-first as on a stamp and a clock.</summary>
        internal static double Between(long then, long now) => (now - then) / (double)PerSecond;

        /// <summary>True once <paramref name="span"/> seconds have passed since <paramref name="stamp"/>.</summary>
        internal static bool Elapsed(long stamp, long now, double span) => Between(stamp, now) > span;

        /// <summary>The time <paramref name="seconds"/> ago, as a tick count comparable with a stamp.</summary>
        internal static long Ago(long now, double seconds) => now - (long)(seconds * PerSecond);
    }
}
