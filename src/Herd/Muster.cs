using System.Collections.Generic;

namespace Husbandry.Herd
{
    /// <summary>
    /// The census the breeding cap counts against, taken from the loaded characters and kept until it is stale.
    /// </summary>
    internal static class Muster
    {
        /// <summary>How long one count stands, in the loop's own seconds.</summary>
        private const float Interval = 2f;

        private static readonly Census Taken = new Census();

        /// <summary>The census, retaken first when it has gone stale.</summary>
        internal static Census Current(float now)
        {
            if (Taken.Stale(now, Interval)) Taken.Take(Heads(), now);
            return Taken;
        }

        /// <summary>Every loaded character with a valid net view, keyed by its ZDO's prefab as BreedPatch looks it up.</summary>
        private static IEnumerable<Census.Head> Heads()
        {
            foreach (Character one in Character.GetAllCharacters())
            {
                ZNetView view = one == null ? null : one.GetComponent<ZNetView>();
                if (view == null || !view.IsValid()) continue;
                yield return new Census.Head { Prefab = view.GetZDO().GetPrefab(), Where = one.transform.position, Tamed = one.IsTamed() };
            }
        }
    }
}
