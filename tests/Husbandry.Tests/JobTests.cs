/*
 * Drives each Husbandry job end to end. Every test opens a world through Play.Open, optionally
 * with config file text that the plugin reads as it starts. It then spawns creatures at chosen
 * places, moves time forward with Wait, and asserts on health, love, pregnancy, collision, or the
 * counters the jobs keep. Each world is held in a using block, so it is disposed when its test
 * ends.
 */
using System;
using System.IO;
using HarmonyLib;
using Husbandry.Herd;
using Husbandry.Idle;
using Husbandry.Offline;
using Husbandry.Patches;
using Stubs;
using Xunit;

namespace Husbandry.Tests
{
    /// <summary>Each job, through the plugin as the chainloader loads it into a world.</summary>
    public class JobTests
    {
        [Fact]
        public void Start_WritesTheConfigFile_AndSwitchedOffInstallsNoPatchAndRunsNoClock()
        {
            // With no config text, the plugin writes its file with every default, and a bool
            // default is written as True.
            using (Play.Open())
            {
                Assert.Contains("Enabled = True", File.ReadAllText(Play.ConfigPath));
                Assert.True(Harmony.HasAnyPatches("brasarex.husbandry"));
            }
            using (World off = Play.Open("[General]\nEnabled = false\n"))
            {
                // With Enabled = false nothing runs: the near tame keeps blocking because no clock
                // clears it, and the hurt boar far from everyone is still at 5 after 3 seconds.
                Assert.False(Harmony.HasAnyPatches("brasarex.husbandry"));
                Creature near = off.Spawn("Boar", 5f, 5f, tamed: true);
                Creature hurt = off.Spawn("Boar", 500f, 500f, tamed: true, health: 5f);
                off.Wait(3f);
                Assert.True(off.Blocks(near));
                Assert.Equal(5f, Play.Health(hurt));
            }
        }

        [Fact]
        public void Config_AValueEditedInTheFileIsActedOnAtTheNextStart()
        {
            using World world = Play.Open("[Offline]\nOfflineUpkeep = false\n");
            world.Wait(1f);
            // With OfflineUpkeep = false, the report is expected to show this not-running line
            // after one second.
            Assert.Contains("  not running - this machine does not hold the world", Steward.Report());
        }

        [Fact]
        public void Throttle_AFarIdleTameSkipsAndIsPaidItsSeconds_ANearOneThinksEveryTime()
        {
            using World world = Play.Open();
            // The wolf at 80 lies beyond the default FarRange of 60, so FarSkip 10 applies to it;
            // the wolf at 5 is inside NearRange 20.
            BaseAI far = world.Spawn("Wolf", 80f, 0f, tamed: true).Live.GetComponent<BaseAI>();
            BaseAI near = world.Spawn("Wolf", 5f, 0f, tamed: true).Live.GetComponent<BaseAI>();
            world.Wait(2f);
            Assert.Equal(90, Drowse.Skipped);   // 100 frames, one thought in 10
            // Both wolves are still credited the full 2 seconds, because skipped frames bank their
            // time and the next thought pays it out.
            Assert.Equal(2f, far.m_thought, 3);
            Assert.Equal(2f, near.m_thought, 3);
        }

        [Fact]
        public void Throttle_SwitchedOffSkipsNothing()
        {
            using World world = Play.Open("[Idle]\nThrottleIdle = false\n");
            world.Spawn("Wolf", 80f, 0f, tamed: true);
            world.Wait(1f);
            Assert.Equal(0, Drowse.Skipped);
        }

        [Fact]
        public void Shoving_AHoldPressTogglesATame_AndTheClockSetsOneLoadedLater()
        {
            using World world = Play.Open();
            Creature boar = world.Spawn("Boar", 5f, 5f, tamed: true);
            Creature wild = world.Spawn("Boar", -5f, 5f);
            // Just over a second lets the clock reach the new tame, after which it no longer
            // blocks.
            world.Wait(1.1f);
            Assert.False(world.Blocks(boar));

            // A hold use toggles the tame back to blocking, while the same use on a wild boar
            // leaves the Bumping key unset on its ZDO.
            world.Use(boar.Number, hold: true, alt: false);
            world.Use(wild.Number, hold: true, alt: false);
            Assert.True(world.Blocks(boar));
            Assert.False(wild.Zdo.GetBool(Bumping.Key.GetStableHashCode()));

            // The later tame is cleared on the next clock run, while the toggled boar keeps
            // blocking, so the clock leaves a toggle in place.
            Creature later = world.Spawn("Wolf", 8f, 0f, tamed: true);
            world.Wait(1.1f);
            Assert.False(world.Blocks(later));
            Assert.True(world.Blocks(boar));
        }

        [Fact]
        public void Cap_ABreedingAtTheCapIsRefused_OneUnderItRuns()
        {
            using World world = Play.Open("[Breeding]\nSoftCap = 2\n");
            // With SoftCap 2, the close pair is refused twice in all, but the lone boar 60 away
            // still gains a point, so the count is expected to be local rather than world-wide.
            Creature[] pair = { world.Spawn("Boar", 5f, 5f, tamed: true), world.Spawn("Boar", 6f, 5f, tamed: true) };
            Creature lone = world.Spawn("Boar", 60f, 0f, tamed: true);
            world.Wait(10.5f);
            Assert.Equal(2, BreedPatch.Skipped);
            Assert.All(pair, one => Assert.Equal(0, Play.Love(one)));
            Assert.Equal(1, Play.Love(lone));
        }

        [Fact]
        public void Command_PrintsTheReportThroughTheConsole()
        {
            using World world = Play.Open();
            world.Wait(1f);
            StringWriter output = new StringWriter();
            // Console.Out is swapped so the printed report can be caught, and restored in finally
            // so later tests write to the real console even if the command throws.
            TextWriter was = Console.Out;
            Console.SetOut(output);
            try { world.Command("husbandry"); }
            finally { Console.SetOut(was); }
            Assert.Contains("--- husbandry (offline) ---", output.ToString());
            Assert.Contains("  watching   2 tameable prefab(s)", output.ToString());
            Assert.Contains("  idle       ", output.ToString());
        }

        [Fact]
        public void OfflineHealing_MendsTamesNobodyPresentHolds_AndLeavesAPresentOwnersAlone()
        {
            using World world = Play.Open();
            // Player 42 is present and 77 is not: upkeep mends unowned tames and those of absent
            // owners, and leaves a present owner's tame at 5.
            world.Connect(42);
            Creature unowned = world.Spawn("Boar", 500f, 500f, tamed: true, health: 5f);
            Creature absent = world.Spawn("Boar", 500f, 520f, tamed: true, health: 5f, owner: 77);
            Creature held = world.Spawn("Boar", 520f, 500f, tamed: true, health: 5f, owner: 42);
            world.Wait(6f);
            Assert.True(Play.Health(unowned) > 5f);
            Assert.True(Play.Health(absent) > 5f);
            Assert.Equal(5f, Play.Health(held));
        }

        [Fact]
        public void OfflineBreeding_AFedPairCourtsThenConceives_AHungryPairDoesNot_NorALoneOneInTheNextWorld()
        {
            using World world = Play.Open();
            // Only the first pair carries a feeding stamp; a missing stamp reads as hungry, so the
            // second pair never courts.
            Creature[] fed = { world.Spawn("Boar", 500f, 500f, tamed: true, fed: true), world.Spawn("Boar", 501f, 500f, tamed: true, fed: true) };
            Creature[] hungry = { world.Spawn("Boar", -500f, 500f, tamed: true), world.Spawn("Boar", -501f, 500f, tamed: true) };
            // Eight seconds spans at least one 5-second courting interval, which gives love but
            // not yet pregnancy; 20 more seconds bring conception.
            world.Wait(8f);
            Assert.All(fed, one => Assert.True(Play.Love(one) >= 1 && !Play.Pregnant(one)));
            world.Wait(20f);
            Assert.All(fed, one => Assert.True(Play.Pregnant(one)));
            Assert.All(hungry, one => Assert.True(Play.Love(one) == 0 && !Play.Pregnant(one)));

            // In the next world, the lone fed boar has no company, so it gains no love.
            world.Leave();
            Creature alone = world.Spawn("Boar", 500f, 500f, tamed: true, fed: true);
            world.Wait(3f);
            Assert.Equal(0, Play.Love(alone));
        }

        [Fact]
        public void HostCheck_OnAClientTheUpkeepDoesNotRun_AndEachNewWorldIsCheckedAgain()
        {
            using World world = Play.Open();
            world.JoinAsClient();
            Creature hurt = world.Spawn("Boar", 500f, 500f, tamed: true, health: 5f);
            world.Wait(3f);
            Assert.False(Steward.Running);
            Assert.Equal(5f, Play.Health(hurt));

            // The host check runs again for each world: the next world is hosted and heals, and
            // joining as a client afterwards stops the upkeep again.
            world.Leave();
            Creature hosted = world.Spawn("Boar", 500f, 500f, tamed: true, health: 5f);
            world.Wait(3f);
            Assert.True(Play.Health(hosted) > 5f);

            world.Leave();
            world.JoinAsClient();
            Creature joined = world.Spawn("Boar", 500f, 500f, tamed: true, health: 5f);
            world.Wait(3f);
            Assert.Equal(5f, Play.Health(joined));
        }
    }
}
