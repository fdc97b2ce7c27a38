using UnityEngine;

namespace Husbandry.Herd
{
    /// <summary>
    /// The Unity side of <see cref="Bumping"/>: reads and writes the choice on the animal's world object, and
    /// sets the collision between each loaded tame and the local player from it.
    /// </summary>
    internal static class Shoving
    {
        /// <summary>How often the shoving clock goes round the loaded tames, in the loop's own seconds.</summary>
        private const float Interval = 1f;

        private static readonly int Key = Bumping.Key.GetStableHashCode();
        private static float _next;

        /// <summary>True when the animal was told to get in the way; false where nothing was ever said.</summary>
        internal static bool IsSolid(Character beast)
        {
            ZNetView view = beast.GetComponent<ZNetView>();
            return view != null && view.IsValid() && view.GetZDO().GetBool(Key, false);
        }

        /// <summary>Flips the animal's choice and applies it at once; false when the world object can't be reached.</summary>
        internal static bool Toggle(Character beast)
        {
            ZNetView view = beast.GetComponent<ZNetView>();
            if (view == null || !view.IsValid()) return false;
            bool tamed = beast.IsTamed();
            bool solid = Bumping.Toggled(tamed, IsSolid(beast));
            view.GetZDO().Set(Key, solid);
            Apply(beast, Bumping.Phased(tamed, solid));
            return true;
        }

        /// <summary>Once an interval, sets every loaded tame's collision from its choice, so tames loaded later
        /// and toggles made on another machine take effect.</summary>
        internal static void Tick(float now)
        {
            if (now < _next || Player.m_localPlayer == null) return;
            _next = now + Interval;
            foreach (Character one in Character.GetAllCharacters())
                if (one != null && one.IsTamed()) Apply(one, Bumping.Phased(true, IsSolid(one)));
        }

        private static void Apply(Character beast, bool phased)
        {
            Player player = Player.m_localPlayer;
            if (player == null) return;
            Physics.IgnoreCollision(beast.GetCollider(), player.GetCollider(), phased);
        }
    }
}
