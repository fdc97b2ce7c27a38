namespace Husbandry.Offline
{
    /// <summary>What <see cref="Quickening.Judge"/> makes of one unattended tame - the first failing check names it.</summary>
    internal enum Verdict
    {
        NotOurs,
        Expecting,
        Alone,
        Hungry,
        Capped,
        Courting,
        Conceives,
    }
}
