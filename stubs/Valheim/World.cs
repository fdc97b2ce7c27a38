// Stand-in for the running game around the plugin - not the game: a scene of three prefabs (Boar and Wolf,
// tameable and breeding, each with its own numbers, and Deer, which is not tameable), a local player at the
// origin, and frames of 0.02 s in which the clock moves, the plugin updates, and every loaded creature thinks
// and, every 10 s, procreates. Used by the host in stubs/Host and by the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using BepInEx.Bootstrap;
using UnityEngine;

namespace Stubs
{
    /// <summary>One spawned creature: its world object, and its loaded instance while it is near the player.</summary>
    public sealed class Creature
    {
        public int Number;
        public string Prefab;
        public ZDO Zdo;
        public GameObject Live;
    }

    public sealed class World : IDisposable
    {
        public const float Frame = 0.02f;
        /// <summary>A creature spawned this close to the player is loaded; further off it is a ZDO only.</summary>
        public const float LiveRange = 100f;

        private readonly List<Creature> _creatures = new List<Creature>();
        private readonly Terminal _console = new Terminal();
        private readonly Player _player;
        private long _nextId;

        /// <summary>Opens a world held by this machine and loads the plugins of the assembly into it.</summary>
        public World(Assembly plugins)
        {
            ZNetScene.instance = new ZNetScene();
            foreach (string prefab in new[] { "Boar", "Wolf", "Deer" }) ZNetScene.instance.m_prefabs.Add(Make(prefab, null));
            ZNet.instance = new ZNet();
            ZDOMan.instance = new ZDOMan();
            GameObject me = new GameObject("Player");
            me.AddComponent<Collider>();
            _player = me.AddComponent<Player>();
            Player.m_localPlayer = _player;
            Character.s_characters.Add(_player);
            Chainloader.Load(plugins);
        }

        private static GameObject Make(string prefab, ZDO zdo)
        {
            GameObject go = new GameObject(prefab);
            if (zdo != null) go.AddComponent<ZNetView>().m_zdo = zdo;
            go.AddComponent<Collider>();
            Character being = go.AddComponent<Character>();
            being.m_name = prefab;
            go.AddComponent<MonsterAI>();
            switch (prefab)
            {
                case "Boar": being.m_health = 20f; Breeds(go, 300f, 60f, 3, 6, 20f, 5f); break;
                case "Wolf": being.m_health = 80f; Breeds(go, 600f, 90f, 4, 4, 30f, 8f); break;
                case "Deer": being.m_health = 10f; break;
            }
            return go;
        }

        private static void Breeds(GameObject go, float fed, float pregnancy, int love, int max, float total, float partner)
        {
            go.AddComponent<Tameable>().m_fedDuration = fed;
            Procreation breeds = go.AddComponent<Procreation>();
            breeds.m_pregnancyDuration = pregnancy;
            breeds.m_requiredLovePoints = love;
            breeds.m_maxCreatures = max;
            breeds.m_totalCheckRange = total;
            breeds.m_partnerCheckRange = partner;
        }

        /// <summary>This machine joins a world it does not hold; given before the first frame.</summary>
        public void JoinAsClient() => ZNet.instance.m_isServer = false;

        /// <summary>Back to the main menu for a frame, then into a new world held by this machine; the plugin stays loaded.</summary>
        public void Leave()
        {
            ZNet.instance = null;
            ZDOMan.instance = null;
            _creatures.Clear();
            Character.s_characters.RemoveAll(one => one != _player);
            Wait(Frame);
            ZNet.instance = new ZNet();
            ZDOMan.instance = new ZDOMan();
        }

        public void Connect(long uid) => ZNet.instance.m_peers.Add(new ZNetPeer { m_uid = uid });

        /// <summary>A live creature is owned by this machine; an unloaded one by nobody unless an owner is given.</summary>
        public Creature Spawn(string prefab, float x, float z, bool tamed = false, bool fed = false,
                              float health = -1f, int love = 0, long owner = -1L)
        {
            GameObject kind = ZNetScene.instance.m_prefabs.Find(p => p.name == prefab)
                ?? throw new ArgumentException("no such prefab: " + prefab);
            Vector3 at = new Vector3(x, 0f, z);
            bool live = Vector3.Distance(at, _player.transform.position) <= LiveRange;
            ZDO zdo = new ZDO
            {
                m_uid = new ZDOID(++_nextId),
                m_prefab = prefab.GetStableHashCode(),
                m_position = at,
                m_owner = owner >= 0L ? owner : live ? ZDOMan.GetSessionID() : 0L,
            };
            zdo.Set(ZDOVars.s_tamed, tamed);
            if (fed) zdo.Set(ZDOVars.s_tameLastFeeding, ZNet.instance.GetTime().Ticks);
            zdo.Set(ZDOVars.s_health, health >= 0f ? health : kind.GetComponent<Character>().m_health);
            zdo.Set(ZDOVars.s_lovePoints, love);
            ZDOMan.instance.m_zdos.Add(zdo);

            Creature one = new Creature { Number = _creatures.Count + 1, Prefab = prefab, Zdo = zdo };
            if (live)
            {
                one.Live = Make(prefab, zdo);
                one.Live.transform.position = at;
                Character.s_characters.Add(one.Live.GetComponent<Character>());
                Procreation breeds = one.Live.GetComponent<Procreation>();
                if (breeds != null) breeds.m_due = Time.time + Procreation.Every;
            }
            _creatures.Add(one);
            return one;
        }

        public void Wait(float seconds)
        {
            for (int frames = (int)Math.Round(seconds / Frame); frames > 0; frames--)
            {
                Time.time += Frame;
                Chainloader.Update();
                foreach (Creature one in _creatures)
                {
                    if (one.Live == null) continue;
                    one.Live.GetComponent<BaseAI>().Think(Frame);
                    one.Live.GetComponent<Procreation>()?.Tick(Time.time);
                }
            }
        }

        /// <summary>The local player presses use on creature <paramref name="number"/>, counted from 1.</summary>
        public void Use(int number, bool hold, bool alt)
        {
            Creature one = number >= 1 && number <= _creatures.Count ? _creatures[number - 1] : null;
            Tameable tameable = one?.Live?.GetComponent<Tameable>();
            if (tameable == null) Console.WriteLine("creature " + number + " is not loaded here, or has nothing to use");
            else tameable.Interact(_player, hold, alt);
        }

        /// <summary>Whether a loaded creature gets in the local player's way.</summary>
        public bool Blocks(Creature one) =>
            !Physics.GetIgnoreCollision(one.Live.GetComponent<Collider>(), _player.GetCollider());

        public IEnumerable<string> List()
        {
            foreach (Creature one in _creatures)
            {
                ZDO zdo = one.Zdo;
                string line = string.Format(CultureInfo.InvariantCulture, "#{0} {1} at {2},{3} {4} {5} health={6:0.##} love={7} pregnant={8}",
                    one.Number, one.Prefab, zdo.m_position.x, zdo.m_position.z, one.Live != null ? "live" : "unloaded",
                    zdo.GetBool(ZDOVars.s_tamed) ? "tamed" : "wild", zdo.GetFloat(ZDOVars.s_health),
                    zdo.GetInt(ZDOVars.s_lovePoints), zdo.GetLong(ZDOVars.s_pregnant) != 0L ? "yes" : "no");
                yield return one.Live == null ? line : line + " blocks=" + (Blocks(one) ? "yes" : "no");
            }
        }

        /// <summary>A line typed into the game's console.</summary>
        public void Command(string line) => _console.TryRunCommand(line);

        /// <summary>Closes the world: the plugin is destroyed and the game's instances are gone.</summary>
        public void Dispose()
        {
            Chainloader.Close();
            Character.s_characters.Clear();
            Player.m_localPlayer = null;
            ZNet.instance = null;
            ZDOMan.instance = null;
            ZNetScene.instance = null;
        }
    }
}
