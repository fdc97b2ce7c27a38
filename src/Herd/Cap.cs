namespace Husbandry.Herd
{
    /// <summary>
    /// The cap a breeding has to work under, and the two questions a full count answers.
    ///
    /// <para><c>Effective</c> picks the vanilla cap or the configured one, <c>Reached</c> is the answer a
    /// count gives, and <c>CertainlyUnder</c> is the cheap no.</para>
    /// </summary>
    internal static class Cap
    {
        /// <summary>
        /// The cap to hold to, given what the prefab says and what the config allows.
        ///
        /// <para>A <c>configured</c> of zero means defer to the game - so with the prefab unreadable the
        /// answer is zero as well, and the caller's <c>Reached</c> then has nothing to refuse on rather
        /// than inventing a ceiling the game never set.</para>
        /// </summary>
        internal static int Effective(int vanilla, int configured)
        {
            // With no readable prefab cap, a positive config stands alone. (0, 8) gives 8 and (0,
            // 0) gives 0.
            if (vanilla <= 0) return configured <= 0 ? 0 : configured;
            // A configured value of zero or less defers entirely to the prefab. (10, 0) gives 10.
            if (configured <= 0) return vanilla;
            // Both positive: the lower wins, so config can lower a prefab cap but never raise it.
            // (10, 6) gives 6 and (4, 6) gives 4.
            return vanilla < configured ? vanilla : configured;   // the lower of the two
        }

        /// <summary>True when the count has met the cap. Without a cap nothing is refused.</summary>
        internal static bool Reached(int nearby, int cap) => cap > 0 && nearby >= cap;

        /// <summary>
        /// True when this many in the whole world is plainly too few for <paramref name="cap"/> to be met
        /// anywhere - the cheap no that lets a breeding go without counting the radius.
        /// </summary>
        internal static bool CertainlyUnder(int worldTotal, int cap) => cap > 0 && worldTotal < cap;
    }
}
