namespace Husbandry.Herd
{
    /// <summary>
    /// Questions asked of one animal already in hand - whether it is ours, and whether it has nothing to do.
    /// </summary>
    internal static class Beast
    {
        /// <summary>
        /// True when this is a tame with a valid net view that this machine owns.
        /// </summary>
        internal static bool Ours(bool tamed, bool hasNetView, bool owned)
        {
            // All three are needed. A tame this machine does not own is not ours.
            return tamed && hasNetView && owned;
        }

        /// <summary>
        /// True when this animal has nothing to do: ours, not alerted, no target, not following.
        /// </summary>
        internal static bool Dozy(bool ours, bool alerted, bool hasTarget, bool following)
        {
            // Any one of alert, target or leader keeps full thinking.
            return ours && !alerted && !hasTarget && !following;
        }
    }

    /// <summary>
    /// Deciding, as data, whether a tame gets in the player's way - kept free of Unity state and of
    /// Valheim's own classes, so the decision itself can be tested without an animal behind it.
    /// </summary>
    internal static class Bumping
    {
        /// <summary>
        /// The world object's key for this - part of the format, so a rename is a migration rather than
        /// an edit.
        /// </summary>
        internal const string Key = "husbandry_solid";

        /// <summary>True when this animal ought to be let past: tamed and not solid.</summary>
        internal static bool Phased(bool tamed, bool solid)
        {
            // Non-tames are never phased, whatever solid says.
            return tamed && !solid;
        }

        /// <summary>True when pressing the key should make this animal solid.</summary>
        internal static bool Toggled(bool tamed, bool solid)
        {
            // (true, false) gives true and (true, true) gives false. A non-tame's solid comes back
            // unchanged.
            return tamed ? !solid : solid;   // non-tames keep the game's own meaning throughout
        }

        /// <summary>True when the toggle applies to this animal at all.</summary>
        internal static bool Mine(bool tamed)
        {
            // Only the tamed flag decides whether the press is taken over.
            return tamed;
        }

        /// <summary>The localisation key for the animal's new state.</summary>
        internal static string Says(bool solid)
        {
            // These keys show as text only with a localisation entry. The hold-press message uses
            // Plain.
            return solid ? "$msg_husbandry_solid" : "$msg_husbandry_phased";
        }

        /// <summary>The plain text for the animal's new state.</summary>
        internal static string Plain(bool solid)
        {
            // Appended after the animal's name in the centre message.
            return solid ? "will get in your way again" : "will stay out of your way";
        }
    }
}
