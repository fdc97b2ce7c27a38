using System.Collections.Generic;
using UnityEngine;
namespace Husbandry.Herd
{
    /// <summary>
    /// The numbers each tameable prefab declares for itself, keyed by the hash of its name - kept free of
    /// ZDOs and of the scene so that the arithmetic around reading them can be tested.
    ///
    /// <para>The offline work is given only what the world file recorded (a prefab hash and a position),
    /// so the prefab's numbers are reachable there only from a table built ahead of time. That is what
    /// this is. The numbers are taken as the prefab declares them.</para>
    /// </summary>
    internal sealed class Kinds
    {
        /// <summary>How many were loaded - zero until a scene has been read.</summary>
        internal int Count => _by.Count;
        /// <summary>Empties the table.</summary>
        internal void Clear() => _by.Clear();

        /// <summary>Replaces the table with the numbers resolved by Read.</summary>
        internal void Load(IEnumerable<Kind> kinds)
        {
            // Load replaces the table and does not merge into it.
            _by.Clear();
            if (kinds == null) return;
            // A repeated hash keeps the later entry.
            foreach (Kind kind in kinds) _by[kind.Hash] = kind;
        }

        /// <summary>What is declared for a prefab, keyed by the hash its ZDO carries as its prefab.</summary>
        internal bool Find(int hash, out Kind kind) => _by.TryGetValue(hash, out kind);

        /// <summary>
        /// Reads the numbers off the registered prefabs.
        /// </summary>
        /// <param name="prefabs">Every registered prefab, tameable or not.</param>
        /// <returns>One entry per tameable prefab in the list. Empty with nothing to read from.</returns>
        internal static List<Kind> Read(IEnumerable<GameObject> prefabs)
        {
            List<Kind> read = new List<Kind>();
            if (prefabs == null) return read;
            foreach (GameObject go in prefabs)
            {
                if (go == null) continue;
                // Non-tames are skipped here, as in Pasture.Tameables, so the two lists hold the
                // same names.
                if (go.GetComponent<Tameable>() == null) continue;   // tames only
                // A tame may have no Procreation. Its breeding numbers then read as zero and
                // Breeds is false.
                Procreation breeds = go.GetComponent<Procreation>();
                Character being = go.GetComponent<Character>();
                // Hash is the stable hash of the name, the same call Steward uses when it looks a
                // prefab up.
                read.Add(new Kind
                {
                    Name = go.name,
                    Hash = go.name.GetStableHashCode(),
                    Breeds = breeds != null,

                    // Declared even where nothing breeds.
                    FedDuration = go.GetComponent<Tameable>().m_fedDuration,

                    PregnancyDuration = breeds == null ? 0f : breeds.m_pregnancyDuration,
                    RequiredLovePoints = breeds == null ? 0 : breeds.m_requiredLovePoints,
                    MaxCreatures = breeds == null ? 0 : breeds.m_maxCreatures,
                    TotalCheckRange = breeds == null ? 0f : breeds.m_totalCheckRange,
                    PartnerCheckRange = breeds == null ? 0f : breeds.m_partnerCheckRange,
                    MaxHealth = being == null ? 0f : being.m_health,
                });
            }
            // Order follows the prefab list. Load keys by hash, so order does not matter there.
            return read;
        }

        /// <summary>Identity, keyed by prefab hash.</summary>
        private readonly Dictionary<int, Kind> _by = new Dictionary<int, Kind>();

        /// <summary>What one tame prefab declares, as the game declares it.</summary>
        internal struct Kind
        {
            internal string Name;
            internal int Hash;
            internal bool Breeds;
            internal float FedDuration;
            internal float PregnancyDuration;
            /// <summary>
            /// 0 for a non-breeder, which Quickening raises to 1.
            /// </summary>
            internal int RequiredLovePoints;
            /// <summary>
            /// 0 leaves the cap to the config alone in Cap.Effective.
            /// </summary>
            internal int MaxCreatures;
            /// <summary>
            /// 0 makes Census.Within count the whole world.
            /// </summary>
            internal float TotalCheckRange;
            /// <summary>
            /// 0 counts company across the whole world, so any second tame of the kind anywhere is
            /// a partner.
            /// </summary>
            internal float PartnerCheckRange;
            /// <summary>
            /// 0 without a Character. When the ZDO has no maximum of its own, Restored then gets
            /// max 0 and returns the health unchanged, so nothing is healed.
            /// </summary>
            internal float MaxHealth;
        }
    }
}
