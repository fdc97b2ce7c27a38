using System.Collections.Generic;
using UnityEngine;
namespace Husbandry.Herd
{
    /// <summary>
    /// What the whole world had in it when it was last counted - kept free of ZDOs, so the counting
    /// itself can be exercised without a world file to stand in for one.
    /// </summary>
    internal sealed class Census
    {
        /// <summary>How many heads there were when this was last taken.</summary>
        internal int Counted { get; private set; }
        /// <summary>Every position of each prefab, in the order they were counted.</summary>
        private readonly Dictionary<int, List<Vector3>> _by = new Dictionary<int, List<Vector3>>();
        /// <summary>When the last count was taken, in the loop's own clock.</summary>
        internal float TakenAt { get; private set; } = float.NegativeInfinity;

        /// <summary>How many families there were in it.</summary>
        internal int Species => _by.Count;

        internal void Clear()
        {
            _by.Clear();
            Counted = 0;
            // NegativeInfinity makes Stale true at once for any interval.
            TakenAt = float.NegativeInfinity;
        }

        /// <summary>True when a fresh count is owed.</summary>
        internal bool Stale(float now, float interval) => (now - TakenAt) >= interval;

        /// <summary>
        /// One animal as the count sees it - its prefab, where it stands and whether it is tamed.
        /// </summary>
        internal struct Head
        {
            internal int Prefab;
            internal Vector3 Where;
            internal bool Tamed;
        }

        /// <summary>
        /// Takes one count, replacing the last. Only tamed heads are kept.
        /// </summary>
        internal void Take(IEnumerable<Head> heads, float now)
        {
            // Each Take replaces the previous count and never merges with it.
            _by.Clear();
            Counted = 0;
            // TakenAt moves even when heads is null, so an empty count is still a fresh one.
            TakenAt = now;
            if (heads == null) return;
            foreach (Head one in heads)
            {
                // Tamed only - the cap asks "how many of mine are here".
                if (!one.Tamed) continue;
                // A prefab gets a list only once it has at least one tamed head, so Species counts
                // only prefabs present.
                if (!_by.TryGetValue(one.Prefab, out List<Vector3> at))
                {
                    at = new List<Vector3>();
                    _by[one.Prefab] = at;
                }
                // No de-duplication: an animal handed in twice counts twice.
                at.Add(one.Where);
                Counted++;
            }
        }

        /// <summary>How many of one family there were, anywhere.</summary>
        internal int Total(int prefab) => _by.TryGetValue(prefab, out List<Vector3> at) ? at.Count : 0;

        /// <summary>
        /// How many of one family were standing within <paramref name="radius"/> of <paramref name="point"/>
        /// at the count. A radius of zero or less counts the world.
        /// </summary>
        internal int Within(int prefab, Vector3 point, float radius)
        {
            // An unknown prefab counts 0.
            if (!_by.TryGetValue(prefab, out List<Vector3> at)) return 0;
            // A radius of zero or less counts the whole world, which is what a prefab without a
            // declared range falls back on.
            if (radius <= 0f) return at.Count;
            // Squared distances avoid a square root. A radius of 10 gives 100, and a head at (6,
            // 0, 8) from the point counts, since the edge is inclusive.
            float limit = radius * radius;
            int inside = 0;
            foreach (Vector3 head in at)
            {
                // Height is included, so animals stacked on different floors can still fall
                // outside the radius.
                float dx = head.x - point.x, dy = head.y - point.y, dz = head.z - point.z;
                if ((dx * dx) + (dy * dy) + (dz * dz) <= limit) inside++;
            }
            return inside;
        }
    }
}
