using System.Collections.Generic;
using Husbandry.Config;
using Husbandry.Herd;
using Husbandry.Util;
using UnityEngine;

namespace Husbandry.Offline
{
    /// <summary>
    /// One pass of the world asking after the tames nobody is looking at.
    ///
    /// <para>Runs only on the machine that holds the world. Each interval it walks one slice of the
    /// tameable prefabs' ZDOs, counts every tame into a census, and for each tame whose owner is not
    /// present heals it a little and, when it breeds, courts or conceives it.</para>
    ///
    /// <para>For how an unloaded gestation begins see <see cref="Quickening"/>.</para>
    /// </summary>
    internal static class Steward
    {
        /// <summary>How often this machine goes walking, in its own seconds.</summary>
        internal const float Interval = 1f;

        /// <summary>
        /// Filled together with _tameables from one read of the scene, then not re-read.
        /// </summary>
        private static readonly Kinds Species = new Kinds();
        private static readonly Courtship Courting = new Courtship();
        /// <summary>
        /// Settled is the last complete sweep only. It stays empty until the first wrap in each world, so
        /// until then every partner count is 0 and no unattended tame conceives.
        /// </summary>
        private static readonly Census Settled = new Census();
        /// <summary>
        /// Building collects heads across slices and only becomes Settled at a wrap, so the checks
        /// never see a half-walked world.
        /// </summary>
        private static readonly List<Census.Head> Building = new List<Census.Head>();

        /// <summary>Who was connected at the last gathering, by uid - including this machine's own.</summary>
        private static readonly HashSet<long> Present = new HashSet<long>();

        /// <summary>
        /// One list, cleared at each slice, instead of a new one every interval.
        /// </summary>
        private static readonly List<ZDO> Batch = new List<ZDO>();

        /// <summary>
        /// A Time.time deadline, starting at 0 so the first tick after Begin deals at once.
        /// </summary>
        private static float _next;
        private static Pasture.Cursor _cursor;
        private static List<string> _tameables;

        /// <summary>True once the watch has started.</summary>
        internal static bool Running { get; private set; }
        internal static int Considered { get; private set; }
        internal static int Attended { get; private set; }
        internal static int Healed { get; private set; }
        internal static int Courted { get; private set; }
        internal static int Conceived { get; private set; }
        internal static int Capped { get; private set; }

        /// <summary>Forgets everything a world scan could have learned, for the tests.</summary>
        internal static void ResetForTests()
        {
            Running = false;
            Considered = Attended = Healed = Courted = Conceived = Capped = 0;
            _next = 0f;
            _cursor = default(Pasture.Cursor);
            _tameables = null;
            Species.Clear();
            Courting.Clear();
            Settled.Clear();
            Building.Clear();
            Present.Clear();
        }

        /// <summary>The whole gate on this entry point, so a test can prove no world is walked off the host's.</summary>
        internal static bool ShouldRun(bool isServer, bool enabled) => isServer && enabled;

        /// <summary>Called from the plugin at the start of each world there is to be walking in.</summary>
        internal static void Begin()
        {
            // Set back to false by End, at the start of a world this machine is not to walk.
            Running = true;
            // A sweep of the world before this one says nothing of this one, so the walk starts over.
            _cursor = default(Pasture.Cursor);
            Settled.Clear();
            Building.Clear();
            Log.Info("Husbandry is looking after unattended tames on this machine.");
        }

        /// <summary>Called from the plugin at the start of each world there is not to be walking in.</summary>
        internal static void End() => Running = false;

        /// <summary>Called every frame, but only deals once per interval.</summary>
        internal static void Tick()
        {
            if (!Running) return;
            if (Time.time < _next) return;
            // Counted from now, not from the old deadline, so a long stall gives one tick
            // afterwards rather than a burst.
            _next = Time.time + Interval;

            ZDOMan zdoMan = ZDOMan.instance;
            ZNet net = ZNet.instance;
            // The interval is already spent even when nothing is done.
            if (zdoMan == null || net == null) return;   // between worlds - nothing to look at

            // Gathered fresh each interval, because a join or a leave changes who is present.
            Gather(net);

            // Until the scene exists this is retried every interval. Once a list is read, even an
            // empty one, it is kept.
            if (!Prefabs()) return;   // nothing tameable registered - this should not happen, but not crash

            Slice(zdoMan);

            // An entry dropped here only makes that animal ready again sooner.
            Courting.Forget(Time.time, HusbandryConfig.ForgetAfter.Value);
        }

        /// <summary>
        /// Rebuilds <see cref="Present"/> from this machine's session id and the uid of every connected
        /// peer. Cleared first, so a leaver drops out at the next interval.
        /// </summary>
        private static void Gather(ZNet net)
        {
            // Cleared first, so someone who left is absent from this interval on.
            Present.Clear();
            // The host's own session id counts as present, so tames the host's game owns are left
            // to it.
            Present.Add(ZDOMan.GetSessionID());
            List<ZNetPeer> peers = net.GetPeers();
            // With no peer list only the host is present.
            if (peers == null) return;
            foreach (ZNetPeer peer in peers)
            {
                if (peer == null) continue;
                Present.Add(peer.m_uid);
            }
        }

        /// <summary>Resolves the tameable prefab names once, since the registered set does not change.</summary>
        private static bool Prefabs()
        {
            // A cached empty list keeps answering false without a fresh read.
            if (_tameables != null) return _tameables.Count > 0;
            ZNetScene scene = ZNetScene.instance;
            if (scene == null || scene.m_prefabs == null) return false;
            _tameables = Pasture.Tameables(scene.m_prefabs);

            // The same walk reads the numbers the prefabs declare.
            Species.Load(Kinds.Read(scene.m_prefabs));
            // Logged once, when the read first succeeds.
            Log.Info("Husbandry found " + _tameables.Count + " tameable prefab(s), "
                + Species.Count + " with numbers read off the prefab.");
            return _tameables.Count > 0;
        }

        /// <summary>
        /// Takes one batch across the cursor's prefab and moves the cursor, going on to the next prefab
        /// when the current one is finished.
        /// </summary>
        private static void Slice(ZDOMan zdoMan)
        {
            // A cursor outside the list starts again at the first prefab, index 0.
            if (!Pasture.Valid(_cursor, _tameables.Count)) _cursor = default(Pasture.Cursor);
            // Prefabs returned true, so the list has at least one name.
            string prefab = _tameables[_cursor.Prefab];
            Batch.Clear();
            int index = _cursor.Index;
            // The loader moves index to where it stopped. looped is true once this prefab's ZDOs
            // have been taken to the end.
            bool looped = zdoMan.GetAllZDOsWithPrefabIterative(prefab, Batch, ref index);

            // Every name in _tameables came from the same prefab list with the same Tameable
            // filter as Species, so the lookup finds it.
            Species.Find(prefab.GetStableHashCode(), out Kinds.Kind kind);

            // Every tamed ZDO in the batch is counted into Building, whether or not its owner is
            // present.
            foreach (ZDO zdo in Batch) Consider(zdo, kind);

            // A finished prefab moves on to the next one at index 0. An unfinished one resumes at
            // the loader's index.
            Pasture.Cursor next = looped ? Pasture.Next(_cursor, _tameables.Count) : Pasture.Continued(_cursor, index);
            // A wrap happens only when the last prefab is finished, so Building then holds one
            // whole sweep.
            if (Pasture.Wrapped(_cursor, next))
            {
                // Every tameable prefab in the world has been taken to the end - this pass is all there is
                // to know about.
                Settled.Take(Building, Time.time);
                // Take copies the positions into its own lists, so clearing Building afterwards
                // leaves Settled intact.
                Building.Clear();
            }
            _cursor = next;
        }

        /// <summary>One ZDO's worth of the offline decisions.</summary>
        private static void Consider(ZDO zdo, Kinds.Kind kind)
        {
            if (zdo == null) return;
            // Untamed ZDOs are neither counted nor looked after.
            if (!zdo.GetBool(ZDOVars.s_tamed, false)) return;

            Vector3 at = zdo.GetPosition();
            Considered++;
            // Recorded before the owner check, so tames someone present owns still count toward
            // cap and company.
            Building.Add(new Census.Head { Prefab = kind.Hash, Where = at, Tamed = true });

            // Someone present owns it - their game runs it.
            if (!Untended.Yes(zdo.HasOwner(), Present.Contains(zdo.GetOwner())))
            {
                // The owner's game runs this one, so nothing here touches it.
                Attended++;
                return;
            }

            // Ticks, the same unit as Clocks.PerSecond, so they can be compared with stamps on the
            // ZDO.
            long now = ZNet.instance.GetTime().Ticks;
            // Healing does not depend on Breeds. Every untended tame is mended.
            if (HusbandryConfig.OfflineHealing.Value) Mend(zdo, kind);
            if (HusbandryConfig.OfflineBreeding.Value && kind.Breeds) Breed(zdo, kind, at, now);
        }

        /// <summary>
        /// Heals an unattended animal by one interval's worth of the configured rate, capped at its
        /// maximum health, and writes it only when the change is worth it.
        /// </summary>
        private static void Mend(ZDO zdo, Kinds.Kind kind)
        {
            // No health recorded - nothing to mend.
            float was = zdo.GetFloat(ZDOVars.s_health, -1f);
            // The -1 default marks a ZDO with no health recorded.
            if (was < 0f) return;

            // The ZDO's own maximum wins. The prefab's declared health is the fallback.
            float max = zdo.GetFloat(ZDOVars.s_maxHealth, kind.MaxHealth);
            // Each visit heals exactly one Interval's worth, however long since the animal was
            // last reached. A rate of 0.5 gives 0.5 per visit. Any rate below 0.01 a second never
            // passes Worth and is never written.
            float now = Mending.Restored(was, max, HusbandryConfig.HealPerSecond.Value, Interval);
            if (!Mending.Worth(was, now)) return;
            zdo.Set(ZDOVars.s_health, now);
            Healed++;
        }

        /// <summary>
        /// What becomes of one breeding animal that nobody is near: at most once per courting interval it
        /// is judged, and then gains a love point, conceives, or is left as it is.
        /// </summary>
        private static void Breed(ZDO zdo, Kinds.Kind kind, Vector3 at, long now)
        {
            // Checked before anything is read, so an animal not yet due costs one dictionary
            // lookup.
            if (!Courting.Ready(zdo.m_uid, Time.time, HusbandryConfig.CourtingInterval.Value)) return;

            bool carrying = Quickening.Carrying(zdo.GetLong(ZDOVars.s_pregnant, 0L));
            // A missing feeding stamp reads as 0, which is always long past FedDuration, so with
            // OfflineHunger on such an animal is hungry.
            bool hungry = HusbandryConfig.OfflineHunger.Value
                && Clocks.Elapsed(zdo.GetLong(ZDOVars.s_tameLastFeeding, 0L), now, kind.FedDuration);

            // Counted against the last complete census.
            bool held = Quickening.Company(Settled.Within(kind.Hash, at, kind.PartnerCheckRange));
            // Counted against the last complete census, so animals born since the last wrap are
            // not included yet.
            int cap = Cap.Effective(kind.MaxCreatures, HusbandryConfig.SoftCap.Value);
            // With cap 0 both sides give "under", so a cap of zero never holds an animal back.
            bool under = Cap.CertainlyUnder(Settled.Total(kind.Hash), cap)
                || !Cap.Reached(Settled.Within(kind.Hash, at, kind.TotalCheckRange), cap);

            int lovePoints = zdo.GetInt(ZDOVars.s_lovePoints, 0);
            // Tamed is passed as true because Consider has already returned for any untamed ZDO.
            Verdict verdict = Quickening.Judge(true, carrying, held, hungry, under, lovePoints, kind.RequiredLovePoints);

            // Asked about whatever the answer is, so a pair with nobody to be with is not re-checked
            // every trip either.
            Courting.Courted(zdo.m_uid, Time.time);

            if (Quickening.Courts(verdict))
            {
                // One point per courting interval. From 0 points with 4 required, three judgements
                // court and the fourth conceives.
                zdo.Set(ZDOVars.s_lovePoints, lovePoints + 1);
                Courted++;
                return;
            }
            if (!Quickening.Conceives(verdict))
            {
                // Of the verdicts that change nothing, only Capped is counted.
                if (verdict == Verdict.Capped) Capped++;
                return;
            }

            // The stamp is what turns this into a pregnancy.
            zdo.Set(ZDOVars.s_pregnant, now);
            // Love points go back to 0, so the next pairing starts over.
            zdo.Set(ZDOVars.s_lovePoints, 0);
            Conceived++;
            Log.Debug("husbandry: an unattended " + kind.Name + " is expecting");
        }

        /// <summary>A human-readable account for the console command.</summary>
        internal static List<string> Report()
        {
            List<string> lines = new List<string>
            {
                "--- husbandry (offline) ---"
            };
            // Running is false both off the host and with OfflineUpkeep off.
            if (!Running)
            {
                lines.Add("  not running - this machine does not hold the world");
                return lines;
            }
            lines.Add("  watching   " + (_tameables == null ? 0 : _tameables.Count)
                + " tameable prefab(s), cursor " + _cursor.Prefab + "/" + _cursor.Index + ", " + _cursor.Passes + " full pass(es)");
            lines.Add("  census     " + Settled.Counted + " tame(s) across " + Settled.Species + " species");
            lines.Add("  tames      " + Considered + " considered, " + Attended + " left to the client holding them");
            lines.Add("  upkeep     " + Healed + " healed, " + Courted + " courting, " + Conceived + " expecting, " + Capped + " held at the cap");
            lines.Add("  clocks     " + Courting.Count + " courting clock(s)");
            return lines;
        }
    }
}
