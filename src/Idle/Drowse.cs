using System.Runtime.CompilerServices;
using Husbandry.Config;
using Husbandry.Herd;
namespace Husbandry.Idle
{
    /// <summary>
    /// Which thoughts to skip.
    ///
    /// <para>A tame of ours that is not alerted, has no target and is not following anyone has nothing
    /// to do, so its <c>BaseAI.UpdateAI</c> can be skipped on most frames.</para>
    ///
    /// <para><b>The distance is a cadence, not the decision.</b> The decision is that the animal has
    /// nothing to do - and an animal with something to do keeps its full thinking at any distance.</para>
    /// </summary>
    internal static class Drowse
    {
        /// <summary>Skips that were taken.</summary>
        internal static int Skipped { get; private set; }
        /// <summary>Thoughts that were let run.</summary>
        internal static int Thought { get; private set; }
        /// <summary>Drowsing checks made, whether they ended in a skip or not.</summary>
        internal static int Dozing { get; private set; }

        /// <summary>
        /// Clears the counters only. Banked naps stay in Banks.
        /// </summary>
        internal static void ResetForTests() { Skipped = 0; Thought = 0; Dozing = 0; }

        /// <summary>
        /// Decides on one thought.
        /// </summary>
        /// <param name="ai">The animal whose thought this is - the method's own <c>this</c>.</param>
        /// <param name="dt">The seconds being handed to the thought.</param>
        /// <returns>True to return without the thought. False leaves it to run, with <paramref name="dt"/>
        /// carrying any seconds banked across skipped thoughts.</returns>
        internal static bool Skip(BaseAI ai, ref float dt)
        {
            if (ai == null) return false;
            // An unbound or false ThrottleIdle never skips, and banks nothing.
            if (HusbandryConfig.ThrottleIdle == null || !HusbandryConfig.ThrottleIdle.Value) return false;

            // One Holder per BaseAI, made the first time the animal is seen.
            Holder holder = Banks.GetOrCreateValue(ai);
            // Waking pays out every banked second along with this frame's and empties the bank, so
            // timers catch up in one step.
            if (!Dozy(ai)) { dt = Nap.Wake(ref holder.Nap, dt); Thought++; return false; }

            Dozing++;
            // With no local player Distance gives -1 and the cadence is 1, so the animal thinks
            // every time.
            int every = Cadence.Every(Distance(ai), HusbandryConfig.NearRange.Value, HusbandryConfig.FarRange.Value,
                                      HusbandryConfig.MidSkip.Value, HusbandryConfig.FarSkip.Value);
            // With every 3 and dt 0.02, two thoughts are skipped and the third runs with 0.06.
            if (Nap.Think(ref holder.Nap, every, dt, out float give)) { dt = give; Thought++; return false; }

            // A skipped thought has already banked its dt inside Think.
            Skipped++;
            return true;
        }

        /// <summary>Whether this animal has nothing to do - tamed, ours, and with no target, alert or leader.</summary>
        private static bool Dozy(BaseAI ai)
        {
            Character him = ai.GetComponent<Character>();
            ZNetView view = ai.GetComponent<ZNetView>();
            // Only the machine owning the net view drowses an animal. Any other copy is never
            // skipped here.
            bool ours = Beast.Ours(him != null && him.IsTamed(), view != null && view.IsValid(), view != null && view.IsOwner());
            // Only a MonsterAI can follow. Any other BaseAI counts as not following.
            MonsterAI monster = ai as MonsterAI;
            bool following = monster != null && monster.GetFollowTarget() != null;
            return Beast.Dozy(ours, ai.IsAlerted(), ai.GetTargetCreature() != null, following);
        }

        /// <summary>
        /// Where the animal is, measured from the local player; -1 when there is none.
        /// </summary>
        private static float Distance(BaseAI ai)
        {
            Player him = Player.m_localPlayer;
            // A machine with no local player, such as a dedicated server, measures -1.
            if (him == null) return -1f;
            return Cadence.FromPlayer(ai.transform.position, true, him.transform.position);
        }

        /// <summary>Per-animal bookkeeping, kept in a table rather than on the instance.</summary>
        private sealed class Holder
        {
            /// <summary>
            /// Nap is a struct held in a class, so a ref to holder.Nap updates the entry kept in
            /// the table.
            /// </summary>
            internal Nap Nap;
        }

        /// <summary>Weak on the key, so nothing here outlives the animals it measures.</summary>
        private static readonly ConditionalWeakTable<BaseAI, Holder> Banks = new ConditionalWeakTable<BaseAI, Holder>();
    }

    /// <summary>
    /// The throttling, per animal, as plain data.
    ///
    /// <para><b>Why there is a bank at all, and why it carries dt.</b> Skipping a drowsy animal's
    /// <c>UpdateAI</c> skips its timers too, so dt is banked across the skips and handed over in one lump
    /// when the real thought comes round.</para>
    /// </summary>
    internal struct Nap
    {
        /// <summary>Seconds banked against the next real thought.</summary>
        internal float Banked;
        /// <summary>How many thoughts this animal has been let sleep through.</summary>
        internal int Missed;

        /// <summary>
        /// Records one drowsing thought and says whether this one is owed.
        /// </summary>
        /// <param name="every">The cadence for this animal, from <see cref="Cadence.Every"/>.</param>
        /// <param name="dt">This thought's seconds.</param>
        /// <param name="give">What to pass to the real thought when one is owed - every banked second.</param>
        /// <returns>True when this thought is to be served as usual, and the reset has been done.</returns>
        internal static bool Think(ref Nap nap, int every, float dt, out float give)
        {
            // Every 1 pays out the bank with this dt, so an animal that comes near loses none of
            // its banked time.
            if (every <= 1) { give = dt + nap.Banked; nap = default(Nap); return true; }
            nap.Banked += dt;
            nap.Missed++;
            // The skip is decided after dt is banked, so nothing is lost on a skipped thought.
            if (nap.Missed < every) { give = 0f; return false; }
            give = nap.Banked;
            nap = default(Nap);
            return true;
        }

        /// <summary>The animal is no longer drowsy, so the real thought comes round now with what is owed.</summary>
        internal static float Wake(ref Nap nap, float dt) { float give = dt + nap.Banked; nap = default(Nap); return give; }
    }
}
