// A plain stand-in for the Unity engine: only the parts that the game's scripts call, plus the
// host side (Engine, Input.Press, Random.InitState, Debug.last) with which the player and the
// tests play Unity's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }
    internal virtual bool Dead => destroyed;

    // A destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b)
    {
        bool aNull = a is null || a.Dead, bNull = b is null || b.Dead;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    /// <summary>Takes effect at the end of the frame, with the object's children.</summary>
    public static void Destroy(Object obj) => Engine.doomed.Add(obj);

    /// <summary>
    /// Copies the object and its components: public fields are copied, the rest keep their initial
    /// values, and references to the original's own parts point at the copy's.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        // Only the given object's own components are copied here. Unity's Instantiate also clones
        // the child objects.
        var from = original as GameObject ?? ((Component)(Object)original).gameObject;
        var copy = new GameObject(from.name + "(Clone)") { tag = from.tag };
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        var copies = new Dictionary<Object, Object> { [from] = copy };
        foreach (var component in from.components)
            copies[component] = copy.Add((Component)Activator.CreateInstance(component.GetType()));
        foreach (var component in from.components)
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var value = field.GetValue(component);
                field.SetValue(copies[component], value is Object own && copies.TryGetValue(own, out var copied) ? copied : value);
            }
        Engine.Wake();
        return (T)copies[original];
    }

    public static T[] FindObjectsOfType<T>() where T : Object =>
        Engine.objects.SelectMany(o => o.components).Where(c => !c.Dead).OfType<T>().ToArray();

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public readonly Transform transform;
    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        Engine.objects.Add(this);
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new() => Add(new T());

    internal T Add<T>(T component) where T : Component
    {
        component.gameObject = this;
        components.Add(component);
        if (component is MonoBehaviour behaviour) Engine.fresh.Add(behaviour);
        return component;
    }

    /// <summary>
    /// Any tag string is accepted here, and an unknown one gives null. Unity throws for a tag that
    /// is not defined.
    /// </summary>
    public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(o => !o.Dead && o.tag == tag);
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    internal override bool Dead => destroyed || gameObject.destroyed;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    internal readonly List<Transform> children = new();
    Transform parent;

    // Positions are kept in world space, so the world position stays either way.
    public void SetParent(Transform parent, bool worldPositionStays)
    {
        // Children do not move with their parent here, since no position is stored relative to the
        // parent. In Unity, moving a parent carries its children along.
        this.parent?.children.Remove(this);
        this.parent = parent;
        parent?.children.Add(this);
    }
}

public class MonoBehaviour : Component
{
    /// <summary>Runs the routine to its first yield now, the rest on later frames.</summary>
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine { owner = this, routine = routine, frame = Engine.frame };
        Engine.coroutines.Add(coroutine);
        coroutine.Step();
        return coroutine;
    }

    public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(c => c.routine == routine);

    public void StopAllCoroutines() => Engine.coroutines.RemoveAll(c => ReferenceEquals(c.owner, this));
}

public class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal int frame;
    internal double due;

    internal void Step()
    {
        try
        {
            if (routine.MoveNext())
            {
                due = Engine.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
                return;
            }
        }
        catch (Exception e) { Debug.LogException(e); }
        Engine.coroutines.Remove(this);
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => default;
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
}

public struct Vector2
{
    public float x, y;

    public static Vector2 zero => default;

    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
}

/// <summary>
/// This struct has no members, unlike Unity's Vector2Int, which has x and y.
/// </summary>
public struct Vector2Int { }

public struct Quaternion
{
    public float x, y, z, w;

    public static Quaternion identity => new() { w = 1 };

    /// <summary>Rotates z degrees around the z axis, then x around x, then y around y.</summary>
    public static Quaternion Euler(float x, float y, float z)
    {
        var q = System.Numerics.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180);
        return new() { x = q.X, y = q.Y, z = q.Z, w = q.W };
    }

    public static bool operator ==(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 0.999999f;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
}

public class Sprite : Object { }

public class SpriteRenderer : Component
{
    public Sprite sprite;
}

public class Collider2D : Component { }

public class BoxCollider2D : Collider2D { }

public enum KeyCode { A, D, S, W, Space }

public static class Input
{
    static HashSet<KeyCode> down = new(), next = new();

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);

    /// <summary>Host side: the key goes down in the next frame.</summary>
    public static void Press(KeyCode key) => next.Add(key);

    internal static void NextFrame() => (down, next) = (next, new());
}

public static class Random
{
    static System.Random random = new();

    public static void InitState(int seed) => random = new System.Random(seed);

    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public static class Debug
{
    /// <summary>Host side: the last line logged.</summary>
    public static string last;

    public static void Log(object message) => last = message?.ToString() ?? "Null";

    internal static void LogException(Exception exception) => Log($"{exception.GetType().Name}: {exception.Message}");
}

/// <summary>Host side: the scenes by name and the frame loop, as Unity runs them.</summary>
public static class Engine
{
    public static readonly Dictionary<string, Action> scenes = new();
    public static string scene;
    internal static string nextScene;
    internal static double time;
    internal static int frame;
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<MonoBehaviour> fresh = new(), unstarted = new(), started = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<Object> doomed = new();
    static HashSet<(Collider2D, Collider2D)> touching = new();

    public static void Frame(float deltaTime)
    {
        time += deltaTime;
        frame++;
        Input.NextFrame();
        while (unstarted.Count > 0)
        {
            var behaviour = unstarted[0];
            unstarted.RemoveAt(0);
            started.Add(behaviour);
            Send(behaviour, "Start");
        }
        foreach (var behaviour in started.ToArray()) Send(behaviour, "Update");
        foreach (var coroutine in coroutines.ToArray())
            if (coroutines.Contains(coroutine) && coroutine.frame < frame && time >= coroutine.due)
                coroutine.Step();
        // Triggers fire after Update and the coroutines. Unity runs its physics callbacks before
        // Update.
        Trigger();
        foreach (var obj in doomed) Kill(obj);
        doomed.Clear();
        objects.RemoveAll(o => o.destroyed);
        started.RemoveAll(b => b == null);
        coroutines.RemoveAll(c => c.owner == null);
        if (nextScene != null) Load();
    }

    /// <summary>Sends OnTriggerEnter2D to both sides of each pair of colliders that begins to overlap.</summary>
    static void Trigger()
    {
        var colliders = Object.FindObjectsOfType<Collider2D>();
        var now = new HashSet<(Collider2D, Collider2D)>();
        foreach (var a in colliders)
            foreach (var b in colliders)
            {
                var apart = a.transform.position - b.transform.position;
                // Two colliders count as overlapping when their centers are less than 1 apart on
                // both x and y. Size, trigger flags and rigidbodies are ignored, whereas Unity
                // needs a trigger collider and a Rigidbody2D.
                if (a != b && Math.Abs(apart.x) < 1 && Math.Abs(apart.y) < 1 && now.Add((a, b)) && !touching.Contains((a, b)))
                    foreach (var behaviour in a.gameObject.components.OfType<MonoBehaviour>().ToArray())
                        Send(behaviour, "OnTriggerEnter2D", b);
            }
        touching = now;
    }

    static void Kill(Object obj)
    {
        obj.destroyed = true;
        if (obj is GameObject gameObject)
            foreach (var child in gameObject.transform.children) Kill(child.gameObject);
    }

    static void Load()
    {
        objects.ForEach(o => o.destroyed = true);
        objects.Clear();
        fresh.Clear();
        unstarted.Clear();
        started.Clear();
        coroutines.Clear();
        touching.Clear();
        scene = nextScene;
        nextScene = null;
        scenes[scene]();
        Wake();
    }

    /// <summary>Runs Awake of each new script; their Start comes at the next frame.</summary>
    internal static void Wake()
    {
        var awoken = fresh.ToArray();
        fresh.Clear();
        unstarted.AddRange(awoken);
        foreach (var behaviour in awoken) Send(behaviour, "Awake");
    }

    // An exception thrown from a script's message is logged and the frame goes on.
    static void Send(MonoBehaviour behaviour, string message, params object[] args)
    {
        try
        {
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);
        }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }
}
