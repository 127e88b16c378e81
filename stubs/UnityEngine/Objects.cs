// A plain stand-in for the Unity engine, not Unity itself: the scene's objects and components, with
// only the members that the scripts and the start call. No renderer and no collision solver.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }
    // As in Unity, a missing or destroyed object tests false.
    public static implicit operator bool(Object o) => o is not null && !o.destroyed;
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    public readonly Transform transform;
    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.theObjects.Add(this);
    }
    public T AddComponent<T>() where T : Component, new()
    {
        T c = new T { gameObject = this };
        components.Add(c);
        return c;
    }
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Rigidbody rigidbody => GetComponent<Rigidbody>();
    public AudioSource audio => GetComponent<AudioSource>();
    public Light light => GetComponent<Light>();
}

public class MonoBehaviour : Component
{
    // Runs the routine at once up to its first yield; the engine resumes it from then on.
    public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
    public static void print(object message) => System.Console.WriteLine(message);
}

public class Transform : Component
{
    /// <summary>
    /// This is a plain field, so setting it keeps localPosition and the world position moves with
    /// the new parent. Unity's parent setter does the reverse: it keeps the world position and
    /// changes localPosition.
    /// </summary>
    public Transform parent;
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 position
    {
        get => parent ? parent.position + parent.rotation * localPosition : localPosition;
        set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
    }
    public Quaternion rotation
    {
        get => parent ? parent.rotation * localRotation : localRotation;
        set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
    }
    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 up => rotation * Vector3.up;
    public void Rotate(Vector3 eulerAngles) => localRotation = localRotation * Quaternion.Euler(eulerAngles);
}

public class Rigidbody : Component
{
    public bool useGravity = true, isKinematic;
    public float mass = 1, drag, angularDrag = 0.05f, sleepVelocity;
    public Vector3 velocity, inertiaTensor, centerOfMass;
    public Vector3 position { get => transform.position; set => transform.position = value; }
    public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    public void MoveRotation(Quaternion rot) => rotation = rot;
}

public class Collider : Component { public bool enabled = true, isTrigger; }
public class SphereCollider : Collider { public float radius = 0.5f; }
public class BoxCollider : Collider { public Vector3 size = new Vector3(1, 1, 1); }
public class Collision { public Vector3 relativeVelocity; public Transform transform; }
public struct RaycastHit { public float distance; }
/// <summary>
/// isPlaying is a writable field that Play sets and nothing clears. In Unity it is read-only and
/// turns false when playback stops.
/// </summary>
public class AudioSource : Component { public bool isPlaying; public void Play() => isPlaying = true; }
public class Light : Component { public float intensity = 1; }
public class MeshFilter : Component { public Mesh mesh; }
public class Mesh : Object { public Vector2[] uv; }
public class Texture2D : Object { }
public class GUIStyle { }
public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
