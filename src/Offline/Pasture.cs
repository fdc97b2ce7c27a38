using System.Collections.Generic;
using UnityEngine;

namespace Husbandry.Offline
{
    /// <summary>
    /// The plain arithmetic behind walking the whole world without walking it all at once -
    /// kept free of ZDOs and wall clocks so the wrap, the resume and the ordering can be tested.
    ///
    /// <para><c>GetAllZDOsWithPrefabIterative</c> returns the index it stopped at, and handing that number
    /// back is how a walk continues where it stopped.</para>
    /// </summary>
    internal static class Pasture
    {
        /// <summary>ZDOs handed over at once.</summary>
        internal const int Slice = 128;

        /// <summary>
        /// Where to point the next slice, walking from <paramref name="at"/> and starting a new sweep of
        /// the prefabs once the current one has been taken to the end.
        /// </summary>
        internal static Cursor Next(Cursor at, int prefabCount)
        {
            // With no prefabs every cursor collapses to the start.
            if (prefabCount <= 0) return default(Cursor);
            // The next prefab always starts at index 0, since the loader's index belongs to the
            // prefab just finished.
            int prefab = at.Prefab + 1, passes = at.Passes;
            // With 3 prefabs, Prefab 2 and Passes 4 become Prefab 0 and Passes 5. Wrapped is then
            // true for that step.
            if (prefab >= prefabCount) { prefab = 0; passes++; }
            return new Cursor { Prefab = prefab, Index = 0, Passes = passes };
        }

        /// <summary>
        /// The cursor to keep after a slice that stopped mid-way through one prefab.
        /// <paramref name="reached"/> is what the loader said it stopped at, used as the resume point.
        /// </summary>
        internal static Cursor Continued(Cursor at, int reached) =>
            new Cursor { Prefab = at.Prefab, Index = reached, Passes = at.Passes };

        /// <summary>True when the cursor still points at something worth walking.</summary>
        internal static bool Valid(Cursor at, int prefabCount) => prefabCount > 0 && at.Prefab >= 0
            && at.Prefab < prefabCount && at.Index >= 0;

        /// <summary>True when the walk has come round again - which is the moment the census is complete.</summary>
        internal static bool Wrapped(Cursor before, Cursor after) => after.Passes > before.Passes;

        /// <summary>Keeps only the prefabs that really are tameable, so the walk does not stop on anything else.</summary>
        internal static List<string> Tameables(IEnumerable<GameObject> prefabs)
        {
            // Names, not hashes, in the order of the registered list. Cursor.Prefab indexes into
            // this order, so it has to stay stable for a sweep.
            List<string> names = new List<string>();
            if (prefabs == null) return names;
            foreach (GameObject go in prefabs)
            {
                // Null entries and prefabs without a Tameable are dropped, so the walk never asks
                // the loader for anything else.
                if (go == null) continue;
                if (go.GetComponent<Tameable>() == null) continue;
                names.Add(go.name);
            }
            return names;
        }

        /// <summary>
        /// The default value (0, 0, 0) is the start of the first sweep, which is what an invalid
        /// cursor is reset to.
        /// </summary>
        internal struct Cursor
        {
            /// <summary>Index into the tameable prefab list.</summary>
            internal int Prefab;
            /// <summary>Where the loader stopped inside that prefab's own list.</summary>
            internal int Index;
            /// <summary>How many full sweeps have been completed.</summary>
            internal int Passes;
        }
    }
}
