using UnityEngine;
namespace Husbandry.Idle
{
    /// <summary>
    /// How many thoughts an animal that has had nothing to do is left without - kept free of Unity
    /// state and Harmony so that the arithmetic can be tested on its own.
    ///
    /// <para>The cadence depends on the animal's distance from the local player: near ones think every
    /// time, those in the middle band once in <c>midSkip</c>, far ones once in <c>farSkip</c>.</para>
    /// </summary>
    internal static class Cadence
    {
        /// <summary>One thought in how many, for an animal at <paramref name="distance"/>.</summary>
        internal static int Every(float distance, float near, float far, int midSkip, int farSkip)
        {
            // A skip below 1 becomes 1, meaning every thought runs.
            if (midSkip < 1) midSkip = 1;
            if (farSkip < 1) farSkip = 1;
            // A negative distance is the "no player" mark, and NaN fails every comparison below,
            // so both are answered here.
            if (distance < 0f || float.IsNaN(distance)) return 1;   // no player - nothing is being watched
            if (distance <= near) return 1;
            // Both bands are inclusive. With near 20, far 60, mid 3 and far 10: 20 gives 1, 45
            // gives 3, 60 gives 3 and 61 gives 10.
            if (distance <= far) return midSkip;
            return farSkip;
        }

        /// <summary>
        /// Where an animal is, measured from the player.
        /// <paramref name="havePlayer"/> is false when there is no player at all - the answer is then
        /// -1, which <see cref="Every"/> treats as think every time.
        /// </summary>
        internal static float FromPlayer(Vector3 where, bool havePlayer, Vector3 player)
        {
            // -1 is the mark Every turns into 1.
            if (!havePlayer) return -1f;
            return Vector3.Distance(where, player);
        }
    }
}
