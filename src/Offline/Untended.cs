namespace Husbandry.Offline
{
    /// <summary>
    /// Whether a tame is left to the offline upkeep.
    /// </summary>
    internal static class Untended
    {
        /// <summary>
        /// True when the animal has no owner, or its owner is not among those present.
        /// </summary>
        internal static bool Yes(bool hasOwner, bool ownerIsPresent)
        {
            // Unowned gives true, owned by someone absent gives true, and owned by someone present
            // gives false.
            return !hasOwner || !ownerIsPresent;
        }
    }
}
