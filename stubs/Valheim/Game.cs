// Stand-in for the parts of the game Valheim that Husbandry calls - not the game: its networking and world
// objects (ZNet, ZDOMan, ZDO, ZNetView, ZNetScene), creatures and their thinking, taming and breeding, the
// centre message and the console, each kept to the members Husbandry uses and a plain working model of them.
// The methods Husbandry patches are NoInlining, so the patches take.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class StringExtensionMethods
{
    /// <summary>The same number for the same text in every process (FNV-1a), unlike string.GetHashCode.</summary>
    public static int GetStableHashCode(this string text)
    {
        unchecked
        {
            int hash = (int)2166136261;
            foreach (char c in text) hash = (hash ^ c) * 16777619;
            return hash;
        }
    }
}

public sealed class ZNet
{
    /// <summary>World time when a world opens: well past any fed duration.</summary>
    private static readonly DateTime Dawn = DateTime.MinValue.AddDays(1);

    internal bool m_isServer = true;
    internal readonly List<ZNetPeer> m_peers = new List<ZNetPeer>();
    internal readonly float m_openedAt = Time.time;

    public static ZNet instance { get; internal set; }

    public bool IsServer() => m_isServer;
    public List<ZNetPeer> GetPeers() => m_peers;
    public DateTime GetTime() => Dawn.AddSeconds(Time.time - m_openedAt);
}

public sealed class ZNetPeer
{
    public long m_uid;
}

public readonly record struct ZDOID(long Id);

public sealed class ZDO
{
    private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
    internal int m_prefab;
    internal Vector3 m_position;
    internal long m_owner;

    public ZDOID m_uid;

    public bool GetBool(int key, bool defaultValue = false) => _values.TryGetValue(key, out object v) && v is bool b ? b : defaultValue;
    public int GetInt(int key, int defaultValue = 0) => _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    public long GetLong(int key, long defaultValue = 0L) => _values.TryGetValue(key, out object v) && v is long l ? l : defaultValue;
    public float GetFloat(int key, float defaultValue = 0f) => _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
    public void Set(int key, bool value) => _values[key] = value;
    public void Set(int key, int value) => _values[key] = value;
    public void Set(int key, long value) => _values[key] = value;
    public void Set(int key, float value) => _values[key] = value;

    public Vector3 GetPosition() => m_position;
    public bool HasOwner() => m_owner != 0L;
    public long GetOwner() => m_owner;
    public int GetPrefab() => m_prefab;
}

public static class ZDOVars
{
    public static readonly int s_tamed = "tamed".GetStableHashCode();
    public static readonly int s_health = "health".GetStableHashCode();
    public static readonly int s_maxHealth = "max_health".GetStableHashCode();
    public static readonly int s_pregnant = "pregnant".GetStableHashCode();
    public static readonly int s_tameLastFeeding = "TameLastFeeding".GetStableHashCode();
    public static readonly int s_lovePoints = "lovePoints".GetStableHashCode();
}

public sealed class ZDOMan
{
    /// <summary>This machine's own uid.</summary>
    internal const long SessionID = 1L;
    /// <summary>How many ZDOs one call of the iterative loader hands over.</summary>
    internal const int Few = 8;

    internal readonly List<ZDO> m_zdos = new List<ZDO>();

    public static ZDOMan instance { get; internal set; }

    public static long GetSessionID() => SessionID;

    /// <summary>Adds up to <see cref="Few"/> of the prefab's ZDOs from index on, moves index past them, and
    /// returns true once the prefab's ZDOs have been taken to the end.</summary>
    public bool GetAllZDOsWithPrefabIterative(string prefab, List<ZDO> zdos, ref int index)
    {
        int hash = prefab.GetStableHashCode();
        List<ZDO> all = m_zdos.FindAll(zdo => zdo.m_prefab == hash);
        int taken = Math.Max(0, Math.Min(Few, all.Count - index));
        zdos.AddRange(all.GetRange(Math.Min(index, all.Count), taken));
        index += taken;
        return index >= all.Count;
    }
}

public sealed class ZNetScene
{
    public static ZNetScene instance { get; internal set; }
    public List<GameObject> m_prefabs = new List<GameObject>();
}

public class ZNetView : MonoBehaviour
{
    internal ZDO m_zdo;

    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => IsValid() && m_zdo.GetOwner() == ZDOMan.GetSessionID();
    public ZDO GetZDO() => m_zdo;
}

public class Character : MonoBehaviour
{
    internal static readonly List<Character> s_characters = new List<Character>();

    public string m_name;
    /// <summary>The health the creature is declared with.</summary>
    public float m_health;

    public static List<Character> GetAllCharacters() => s_characters;

    public bool IsTamed()
    {
        ZNetView view = GetComponent<ZNetView>();
        return view != null && view.IsValid() && view.GetZDO().GetBool(ZDOVars.s_tamed);
    }

    public Collider GetCollider() => GetComponent<Collider>();

    public void Message(MessageHud.MessageType type, string msg) => Console.WriteLine("[" + type + "] " + msg);
}

public class Humanoid : Character
{
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
}

public class BaseAI : MonoBehaviour
{
    /// <summary>Seconds of thinking handed to this creature so far - what its timers would have run on.</summary>
    public float m_thought;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual bool UpdateAI(float dt)
    {
        m_thought += dt;
        return true;
    }

    // Nothing in this world threatens a creature, so none is alerted or has a target.
    public bool IsAlerted() => false;
    public Character GetTargetCreature() => null;

    internal bool Think(float dt) => UpdateAI(dt);
}

public class MonsterAI : BaseAI
{
    internal GameObject m_follow;

    protected override bool UpdateAI(float dt)
    {
        if (!base.UpdateAI(dt)) return false;
        return true;
    }

    public GameObject GetFollowTarget() => m_follow;
}

public class Tameable : MonoBehaviour
{
    public float m_fedDuration;

    /// <summary>The game's own interaction: a plain press on a tame has it follow the user, or stay; anything
    /// else does nothing.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        Character being = GetComponent<Character>();
        MonsterAI ai = GetComponent<MonsterAI>();
        if (hold || alt || being == null || ai == null || !being.IsTamed()) return false;
        ai.m_follow = ai.m_follow == null ? user.gameObject : null;
        user.Message(MessageHud.MessageType.Center, being.m_name + (ai.m_follow != null ? " follows you" : " stays"));
        return true;
    }
}

public class Procreation : MonoBehaviour
{
    /// <summary>Seconds between two procreations of one creature.</summary>
    internal const float Every = 10f;

    public float m_pregnancyDuration;
    public int m_requiredLovePoints;
    public int m_maxCreatures;
    public float m_totalCheckRange;
    public float m_partnerCheckRange;
    internal float m_due;

    internal void Tick(float now)
    {
        if (now < m_due) return;
        m_due = now + Every;
        Procreate();
    }

    /// <summary>The plain part: a tame owned here that is not carrying gains a love point, and at the
    /// required count is stamped pregnant.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Procreate()
    {
        ZNetView view = GetComponent<ZNetView>();
        if (view == null || !view.IsOwner() || !GetComponent<Character>().IsTamed()) return;
        ZDO zdo = view.GetZDO();
        if (zdo.GetLong(ZDOVars.s_pregnant) != 0L) return;
        int love = zdo.GetInt(ZDOVars.s_lovePoints) + 1;
        if (love < m_requiredLovePoints) { zdo.Set(ZDOVars.s_lovePoints, love); return; }
        zdo.Set(ZDOVars.s_lovePoints, 0);
        zdo.Set(ZDOVars.s_pregnant, ZNet.instance.GetTime().Ticks);
    }
}

public class MessageHud
{
    public enum MessageType
    {
        Center,
    }
}

/// <summary>The game's console: registered commands, run by their first word, printing to standard output.</summary>
public class Terminal
{
    internal static readonly Dictionary<string, ConsoleCommand> commands = new Dictionary<string, ConsoleCommand>();

    public delegate void ConsoleEvent(ConsoleEventArgs args);

    public sealed class ConsoleEventArgs
    {
        public Terminal Context;
    }

    public sealed class ConsoleCommand
    {
        internal readonly ConsoleEvent m_action;

        public ConsoleCommand(string command, string description, ConsoleEvent action)
        {
            m_action = action;
            commands[command.ToLowerInvariant()] = this;
        }
    }

    public void AddString(string text) => Console.WriteLine(text);

    public void TryRunCommand(string text)
    {
        string[] words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        if (commands.TryGetValue(words[0].ToLowerInvariant(), out ConsoleCommand command))
            command.m_action(new ConsoleEventArgs { Context = this });
        else
            AddString("Unknown command: " + words[0]);
    }
}
