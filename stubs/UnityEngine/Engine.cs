// A plain stand-in for the Unity engine, not Unity itself: its static services (time, input, screen,
// GUI, physics), and Engine, the host's side, which runs the scene in frames as Unity orders them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine;

public static class Time { public static float deltaTime = 0.02f, time; }
public static class Screen { public static int width = 1280, height = 800; }
public static class Input { public static bool GetButtonDown(string buttonName) => Engine.theButtons.Contains(buttonName); }

public static class Application
{
    public static bool isEditor, isWebPlayer, hasQuit;
    public static void Quit() => hasQuit = true;
}

public static class GUI
{
    public static Matrix4x4 matrix = Matrix4x4.identity;
    public static void DrawTexture(Rect position, Texture2D image) => Engine.Draw("texture", image ? image.name : "", position);
    public static void Label(Rect position, string text, GUIStyle style) => Engine.Draw("label", text, position);
    // True in the pass after a click that falls on the button where it is drawn.
    public static bool Button(Rect position, string text) => Engine.Draw("button", text, position);
}

public static class Physics
{
    internal static readonly HashSet<(Rigidbody, Collider)> theInside = new HashSet<(Rigidbody, Collider)>();
    static IEnumerable<SphereCollider> Spheres() => Engine.All<SphereCollider>().Where(c => c.enabled);

    // Non-kinematic bodies fall with gravity and drag; a body whose position enters an enabled
    // trigger's box gets OnTriggerEnter once.
    internal static void Step()
    {
        List<BoxCollider> theTriggers = Engine.All<BoxCollider>().Where(c => c.enabled && c.isTrigger).ToList();
        foreach (Rigidbody b in Engine.All<Rigidbody>().ToList())
        {
            if (!b.isKinematic)
            {
                if (b.useGravity) b.velocity += new Vector3(0, -9.81f, 0) * Time.deltaTime;
                b.velocity *= System.Math.Max(0, 1 - b.drag * Time.deltaTime);
                b.position += b.velocity * Time.deltaTime;
            }
            foreach (BoxCollider t in theTriggers)
            {
                Vector3 d = b.position - t.transform.position;
                if (System.Math.Abs(d.x) > t.size.x / 2 || System.Math.Abs(d.y) > t.size.y / 2 || System.Math.Abs(d.z) > t.size.z / 2)
                    theInside.Remove((b, t));
                else if (theInside.Add((b, t)))
                    Engine.Send(b.gameObject, "OnTriggerEnter", t);
            }
        }
    }

    // Colliders that the sphere already overlaps at its start are not hit, as in Unity.
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = new RaycastHit { distance = maxDistance };
        bool isHit = false;
        foreach (SphereCollider c in Spheres())
        {
            Vector3 m = origin - c.transform.position;
            float r = radius + c.radius, b = Vector3.Dot(m, direction), q = Vector3.Dot(m, m) - r * r;
            if (q <= 0 || b * b < q) continue;
            float t = -b - System.MathF.Sqrt(b * b - q);
            if (0 <= t && t <= hitInfo.distance) { hitInfo.distance = t; isHit = true; }
        }
        return isHit;
    }

    public static Collider[] OverlapSphere(Vector3 position, float radius) =>
        Spheres().Where(c => (c.transform.position - position).magnitude <= radius + c.radius).ToArray<Collider>();
}

public record Drawn(string kind, string what, Rect where);

public static class Engine
{
    class Routine { public IEnumerator it; public float wake; public int frame; }

    internal static readonly List<GameObject> theObjects = new List<GameObject>();
    internal static HashSet<string> theButtons = new HashSet<string>();
    static HashSet<string> theNextButtons = new HashSet<string>();
    static readonly List<Routine> theRoutines = new List<Routine>();
    static readonly HashSet<MonoBehaviour> theAwoken = new HashSet<MonoBehaviour>(), theStarted = new HashSet<MonoBehaviour>();
    static readonly Dictionary<(System.Type, string), MethodInfo> theMethods = new Dictionary<(System.Type, string), MethodInfo>();
    static Vector2? theClick;
    static int theFrame;
    // What the last OnGUI pass drew, in screen coordinates.
    public static readonly List<Drawn> screen = new List<Drawn>();

    internal static IEnumerable<T> All<T>() => theObjects.SelectMany(o => o.components).OfType<T>();

    // Destroys the scene and sets the engine back as it starts.
    public static void Clear()
    {
        foreach (GameObject o in theObjects)
        {
            o.destroyed = true;
            o.components.ForEach(c => c.destroyed = true);
        }
        theObjects.Clear();
        theRoutines.Clear();
        theAwoken.Clear();
        theStarted.Clear();
        Physics.theInside.Clear();
        screen.Clear();
        theNextButtons.Clear();
        theClick = null;
        Time.time = 0;
        Screen.width = 1280;
        Screen.height = 800;
        Application.isEditor = Application.isWebPlayer = Application.hasQuit = false;
    }

    // Input buttons held down in the next frame.
    public static void Hold(params string[] buttonNames) => theNextButtons.UnionWith(buttonNames);

    // A click at a screen point, answered by the GUI.Button drawn there in the next frame.
    public static void Click(float x, float y) => theClick = new Vector2(x, y);

    // Runs the scene for a number of seconds, or until Application.Quit.
    public static void Run(float seconds)
    {
        for (int n = (int)System.Math.Round(seconds / Time.deltaTime); 0 < n && !Application.hasQuit; --n)
            Frame();
    }

    static void Frame()
    {
        ++theFrame;
        Time.time += Time.deltaTime;
        (theButtons, theNextButtons) = (theNextButtons, theButtons);
        theNextButtons.Clear();
        List<MonoBehaviour> theAll = All<MonoBehaviour>().ToList();
        foreach (MonoBehaviour b in theAll) if (theAwoken.Add(b)) Call(b, "Awake");
        foreach (MonoBehaviour b in theAll) if (theStarted.Add(b)) Call(b, "Start");
        foreach (MonoBehaviour b in theAll) Call(b, "FixedUpdate");
        Physics.Step();
        foreach (MonoBehaviour b in theAll) Call(b, "Update");
        foreach (Routine r in theRoutines.ToList())
            if (r.frame < theFrame && r.wake <= Time.time && !Resume(r)) theRoutines.Remove(r);
        screen.Clear();
        foreach (MonoBehaviour b in theAll)
        {
            GUI.matrix = Matrix4x4.identity;
            Call(b, "OnGUI");
        }
        theClick = null;
    }

    internal static void StartCoroutine(IEnumerator routine)
    {
        Routine r = new Routine { it = routine };
        if (Resume(r)) theRoutines.Add(r);
    }

    // Runs the routine to its next yield: null waits for the next frame, WaitForSeconds for its time.
    static bool Resume(Routine r)
    {
        if (!r.it.MoveNext()) return false;
        r.frame = theFrame;
        r.wake = r.it.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        return true;
    }

    // Sends a message by name, public or not, to every script on the object, as Unity does.
    public static void Send(GameObject target, string message, params object[] args)
    {
        foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList()) Call(b, message, args);
    }

    static void Call(MonoBehaviour b, string message, params object[] args)
    {
        if (!theMethods.TryGetValue((b.GetType(), message), out MethodInfo m))
            theMethods[(b.GetType(), message)] = m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (m == null) return;
        try
        {
            if (m.Invoke(b, m.GetParameters().Length == 0 ? null : args) is IEnumerator routine) StartCoroutine(routine);
        }
        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException); }
    }

    internal static bool Draw(string kind, string what, Rect r)
    {
        Vector3 a = GUI.matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0));
        Vector3 b = GUI.matrix.MultiplyPoint3x4(new Vector3(r.x + r.width, r.y + r.height, 0));
        Rect s = new Rect(System.Math.Min(a.x, b.x), System.Math.Min(a.y, b.y), System.Math.Abs(b.x - a.x), System.Math.Abs(b.y - a.y));
        screen.Add(new Drawn(kind, what, s));
        return theClick is Vector2 c && s.Contains(c);
    }
}
