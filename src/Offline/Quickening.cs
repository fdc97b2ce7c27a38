namespace Husbandry.Offline
{
    /// <summary>
    /// The decisions behind breeding an animal nobody is looking at - kept free of ZDOs, lists and clocks
    /// so that each question can be put on its own, in a test, without a world behind it.
    ///
    /// <para>Checked in order: tamed, not pregnant, a partner about, fed, under the cap, then love.</para>
    /// </summary>
    internal static class Quickening
    {
        /// <summary>
        /// What to do about one unattended tame.
        ///
        /// <para><paramref name="lovePoints"/> is the count as it stands and adding one has not happened yet,
        /// which is why the target is <c>required - 1</c> points already held.</para>
        /// </summary>
        internal static Verdict Judge(bool tamed, bool pregnant, bool havePartner, bool hungry, bool underCap,
                                      int lovePoints, int required)
        {
            // The first failing check names the verdict, so an animal both pregnant and hungry
            // reports Expecting.
            if (!tamed) return Verdict.NotOurs;
            if (pregnant) return Verdict.Expecting;     // already carrying - nothing to decide
            if (!havePartner) return Verdict.Alone;
            if (hungry) return Verdict.Hungry;
            // The cap is checked after partner and hunger, so Capped counts only fed animals with
            // company.
            if (!underCap) return Verdict.Capped;

            // A required count of zero or below becomes 1, so such an animal conceives on its
            // first judgement.
            if (required < 1) required = 1;             // a prefab that never defines it still needs one
            // With required 4, 2 points held gives 3 < 4 and Courting. 3 points held gives 4 and
            // Conceives, on the judgement that would have earned the last point.
            return lovePoints + 1 < required ? Verdict.Courting : Verdict.Conceives;
        }

        /// <summary>
        /// Whether there is company for a pair - the count includes the animal itself, so two means one
        /// other of its kind.
        /// </summary>
        internal static bool Company(int sameKindNearby) => sameKindNearby >= 2;

        /// <summary>True when a stamp names a conception - the game stamps 0 when there is none.</summary>
        internal static bool Carrying(long stamp) => stamp != 0L;

        /// <summary>True when this verdict is spending another stretch together.</summary>
        internal static bool Courts(Verdict verdict) => verdict == Verdict.Courting;

        /// <summary>True when this verdict ends in a stamped conception.</summary>
        internal static bool Conceives(Verdict verdict) => verdict == Verdict.Conceives;
    }
}
