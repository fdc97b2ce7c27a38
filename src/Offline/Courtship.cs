using System.Collections.Generic;

namespace Husbandry.Offline
{
    /// <summary>
    /// Remembers when each animal was last asked about a courtship, in the steward's own clock
    /// (<c>Time.time</c>), so that asking is not repeated for an animal every trip round the list.
    ///
    /// <para>Nothing is written to the ZDO for this, and it resets when the process does, so a watch that
    /// restarts simply asks a little sooner. Kept keyed by id and pruned, so it cannot grow without limit
    /// over a long stay in one world.</para>
    /// </summary>
    internal sealed class Courtship
    {
        /// <summary>
        /// Values are Time.time seconds from this process. They are never saved, so they all start
        /// empty after a restart.
        /// </summary>
        private readonly Dictionary<ZDOID, float> _last = new Dictionary<ZDOID, float>();

        internal int Count => _last.Count;
        internal void Clear() => _last.Clear();

        /// <returns>True when <paramref name="id"/> has not been asked about within <paramref name="interval"/>.</returns>
        internal bool Ready(ZDOID id, float now, float interval) =>
            !_last.TryGetValue(id, out float at) || (now - at) >= interval;

        /// <summary>Notes an asking, which is what starts the interval counting for this one.</summary>
        internal void Courted(ZDOID id, float now) => _last[id] = now;

        /// <summary>Drops anyone not asked about for <paramref name="after"/> seconds, so the table is bounded.</summary>
        internal int Forget(float now, float after)
        {
            // Gathered first and removed after, because removing from a Dictionary while
            // enumerating it throws.
            List<ZDOID> gone = new List<ZDOID>();
            // Strictly older than after: with now 100 and after 30, an entry at 70 stays and one
            // at 69 goes.
            foreach (KeyValuePair<ZDOID, float> kv in _last)
                if ((now - kv.Value) > after) gone.Add(kv.Key);
            foreach (ZDOID id in gone) _last.Remove(id);
            // The count dropped. Steward ignores it.
            return gone.Count;
        }
    }
}
