/*
 * Checks the pure decision helpers that the jobs rest on, each fed plain numbers and flags so that
 * every branch and boundary is hit without a world. The helpers cover caps, ownership and dozing,
 * distance bands, banked nap time, the tame census, the sweep cursor, breeding verdicts, healing,
 * courting clocks, and tick arithmetic.
 */
using System.Collections.Generic;
using Husbandry.Herd;
using Husbandry.Idle;
using Husbandry.Offline;
using UnityEngine;
using Xunit;

namespace Husbandry.Tests
{
    /// <summary>The rules the jobs rest on, a branch a case.</summary>
    public class RuleTests
    {
        [Fact]
        public void Cap_PicksTheLowerPositiveCap_AndOnlyAPositiveCapRefuses()
        {
            // Effective keeps the lower of two positive caps, takes the only positive one when the
            // other is zero, and gives zero when both are zero.
            Assert.Equal(8, Cap.Effective(0, 8));
            Assert.Equal(0, Cap.Effective(0, 0));
            Assert.Equal(10, Cap.Effective(10, 0));
            Assert.Equal(6, Cap.Effective(10, 6));
            Assert.Equal(4, Cap.Effective(4, 6));
            // Reached means the count is at or over a positive cap, so 2 of 2 refuses; a zero cap
            // never refuses and never counts as certainly under.
            Assert.True(Cap.Reached(2, 2));
            Assert.False(Cap.Reached(1, 2));
            Assert.False(Cap.Reached(5, 0));
            Assert.True(Cap.CertainlyUnder(1, 2));
            Assert.False(Cap.CertainlyUnder(2, 2));
            Assert.False(Cap.CertainlyUnder(0, 0));
        }

        [Fact]
        public void Beast_OursNeedsAllThree_AndAnyErrandKeepsItAwake()
        {
            Assert.True(Beast.Ours(true, true, true));
            Assert.False(Beast.Ours(true, true, false));
            Assert.False(Beast.Ours(false, true, true));
            // Dozy needs the first flag set and the other three clear; any one of those three
            // keeps the tame awake.
            Assert.True(Beast.Dozy(true, false, false, false));
            Assert.False(Beast.Dozy(false, false, false, false));
            Assert.False(Beast.Dozy(true, true, false, false));
            Assert.False(Beast.Dozy(true, false, true, false));
            Assert.False(Beast.Dozy(true, false, false, true));
        }

        [Fact]
        public void Cadence_BandsAreInclusive_AndNoPlayerThinksEveryTime()
        {
            // 20 is near and thinks every time, 60 is middle and thinks one time in 3, and 61 is
            // far and thinks one time in 10.
            Assert.Equal(1, Cadence.Every(20f, 20f, 60f, 3, 10));
            Assert.Equal(3, Cadence.Every(60f, 20f, 60f, 3, 10));
            Assert.Equal(10, Cadence.Every(61f, 20f, 60f, 3, 10));
            Assert.Equal(1, Cadence.Every(61f, 20f, 60f, 3, 0));
            // FromPlayer given false yields a distance that Every turns into 1, as does NaN, so an
            // unknown distance is never throttled.
            Assert.Equal(1, Cadence.Every(Cadence.FromPlayer(new Vector3(90f, 0f, 0f), false, default(Vector3)), 20f, 60f, 3, 10));
            Assert.Equal(1, Cadence.Every(float.NaN, 20f, 60f, 3, 10));
        }

        [Fact]
        public void Nap_BanksSkippedSecondsAndPaysThemOut()
        {
            Nap nap = default(Nap);
            // At one thought in 3 with 0.02-second frames, two frames bank 0.04, and the third
            // thinks with 0.06 and empties the bank.
            Assert.False(Nap.Think(ref nap, 3, 0.02f, out _));
            Assert.False(Nap.Think(ref nap, 3, 0.02f, out _));
            Assert.True(Nap.Think(ref nap, 3, 0.02f, out float third));
            Assert.Equal(0.06f, third, 5);
            Assert.Equal(0f, nap.Banked);

            Nap.Think(ref nap, 3, 0.02f, out _);
            // One skipped frame banks 0.02; then switching to every 1 thinks at once and pays 0.02
            // + 0.02 = 0.04.
            Assert.True(Nap.Think(ref nap, 1, 0.02f, out float near));
            Assert.Equal(0.04f, near, 5);

            Nap.Think(ref nap, 3, 0.02f, out _);
            // Wake pays the bank plus the current frame, 0.02 + 0.02, and clears the miss count.
            Assert.Equal(0.04f, Nap.Wake(ref nap, 0.02f), 5);
            Assert.Equal(0, nap.Missed);
        }

        [Fact]
        public void Census_CountsTamesOnly_ReplacesTheLastCount_AndWithinIsInclusive()
        {
            Census census = new Census();
            Assert.True(census.Stale(0f, 5f));
            census.Take(new List<Census.Head>
            {
                new Census.Head { Prefab = 1, Where = new Vector3(6f, 0f, 8f), Tamed = true },
                new Census.Head { Prefab = 1, Where = new Vector3(7f, 0f, 8f), Tamed = true },
                new Census.Head { Prefab = 1, Where = default(Vector3), Tamed = false },
            }, 10f);
            Assert.Equal(2, census.Total(1));
            // Within is inclusive at the radius: (6,0,8) lies exactly 10 from the origin and
            // counts, while (7,0,8), about 10.6 away, does not. A radius of 0 counts every tame
            // head of the prefab.
            Assert.Equal(1, census.Within(1, default(Vector3), 10f));
            Assert.Equal(2, census.Within(1, default(Vector3), 0f));
            Assert.Equal(0, census.Within(2, default(Vector3), 0f));
            // Taken at 10 with a 5-second limit, the census is fresh at 14 and stale at 15.
            Assert.False(census.Stale(14f, 5f));
            Assert.True(census.Stale(15f, 5f));

            // Take replaces the earlier count rather than adding to it.
            census.Take(new[] { new Census.Head { Prefab = 2, Tamed = true } }, 15f);
            Assert.Equal(0, census.Total(1));
            Assert.Equal(1, census.Species);
        }

        [Fact]
        public void Pasture_MovesOnAPrefab_ResumesMidway_AndWrapsIntoANewSweep()
        {
            Pasture.Cursor at = new Pasture.Cursor { Prefab = 1, Index = 40, Passes = 4 };
            // Next advances to the following prefab of 3, resets the index and keeps the passes;
            // stepping past the last prefab wraps to 0 and adds a pass.
            Pasture.Cursor next = Pasture.Next(at, 3);
            Assert.Equal((2, 0, 4), (next.Prefab, next.Index, next.Passes));
            Assert.False(Pasture.Wrapped(at, next));

            Pasture.Cursor wrapped = Pasture.Next(next, 3);
            Assert.Equal((0, 0, 5), (wrapped.Prefab, wrapped.Index, wrapped.Passes));
            Assert.True(Pasture.Wrapped(next, wrapped));

            Assert.Equal(48, Pasture.Continued(at, 48).Index);
            // A prefab equal to the count is out of range, and with no prefabs Next gives the
            // default cursor.
            Assert.False(Pasture.Valid(new Pasture.Cursor { Prefab = 3 }, 3));
            Assert.Equal(default(Pasture.Cursor), Pasture.Next(at, 0));
        }

        [Fact]
        public void Quickening_JudgesInOrder_AndConceivesOnTheLastPoint()
        {
            Assert.Equal(Verdict.NotOurs, Quickening.Judge(false, true, true, true, true, 0, 4));
            // Verdicts are tested in order: an expecting animal without company reads Expecting,
            // not Alone, and Hungry comes before Capped.
            Assert.Equal(Verdict.Expecting, Quickening.Judge(true, true, false, true, false, 0, 4));
            Assert.Equal(Verdict.Alone, Quickening.Judge(true, false, false, true, false, 0, 4));
            Assert.Equal(Verdict.Hungry, Quickening.Judge(true, false, true, true, false, 0, 4));
            Assert.Equal(Verdict.Capped, Quickening.Judge(true, false, true, false, false, 3, 4));
            // With 4 points needed, holding 2 means courting and holding 3 means conceiving, since
            // the point earned now is the last; with 0 needed, conception is immediate.
            Assert.Equal(Verdict.Courting, Quickening.Judge(true, false, true, false, true, 2, 4));
            Assert.Equal(Verdict.Conceives, Quickening.Judge(true, false, true, false, true, 3, 4));
            Assert.Equal(Verdict.Conceives, Quickening.Judge(true, false, true, false, true, 0, 0));
            Assert.False(Quickening.Company(1));
            Assert.True(Quickening.Company(2));
        }

        [Fact]
        public void Mending_GrowsUpToTheMaximum_AndNeverRaisesTheDeadOrLowersTheWhole()
        {
            // Restored adds rate times seconds and clamps at the maximum, so 40 + 2 × 1 = 42 and
            // 99.5 stops at 100; zero health, health over the maximum, and a zero rate or time all
            // stay unchanged.
            Assert.Equal(42f, Mending.Restored(40f, 100f, 2f, 1d));
            Assert.Equal(100f, Mending.Restored(99.5f, 100f, 2f, 1d));
            Assert.Equal(0f, Mending.Restored(0f, 100f, 2f, 1d));
            Assert.Equal(120f, Mending.Restored(120f, 100f, 2f, 1d));
            Assert.Equal(40f, Mending.Restored(40f, 100f, 0f, 1d));
            Assert.Equal(40f, Mending.Restored(40f, 100f, 2f, 0d));
            // A gain of 0.5 is worth writing, and one of 0.005 is not.
            Assert.True(Mending.Worth(40f, 40.5f));
            Assert.False(Mending.Worth(40f, 40.005f));
        }

        [Fact]
        public void Courtship_IsReadyOnceTheIntervalHasPassed_AndForgetsOnlyTheStrictlyOlder()
        {
            Courtship courtship = new Courtship();
            ZDOID early = new ZDOID(1), late = new ZDOID(2);
            Assert.True(courtship.Ready(early, 69f, 5f));
            courtship.Courted(early, 69f);
            courtship.Courted(late, 70f);
            // Courted at 69 with a 5-second interval, it is not ready at 73 and is ready at 74.
            Assert.False(courtship.Ready(early, 73f, 5f));
            Assert.True(courtship.Ready(early, 74f, 5f));
            // The cutoff is 100 − 30 = 70. The stamp at 69 is dropped and counted, while the one
            // at exactly 70 stays; the dropped animal is ready again.
            Assert.Equal(1, courtship.Forget(100f, 30f));
            Assert.True(courtship.Ready(early, 70f, 5f));
            Assert.False(courtship.Ready(late, 70f, 5f));
        }

        [Fact]
        public void Clocks_ReadTicksAsSecondsAndElapseStrictly()
        {
            // The values imply 10,000,000 ticks a second, so 25,000,000 ticks are 2.5 seconds.
            Assert.Equal(2.5d, Clocks.Between(0L, 25000000L));
            // Elapsed is strict: exactly 3 seconds is not enough, and one tick more is.
            Assert.False(Clocks.Elapsed(0L, 30000000L, 3d));
            Assert.True(Clocks.Elapsed(0L, 30000001L, 3d));
            // 10 seconds minus 3 gives 70,000,000 ticks.
            Assert.Equal(70000000L, Clocks.Ago(100000000L, 3d));
        }
    }
}
