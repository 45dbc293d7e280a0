// Stand-in for the Unity engine: physics without simulation, rendering without drawing, navigation on a
// rectangle, saved settings, JSON and the phone's Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    public enum ForceMode { Impulse }

    // Moves its body by its velocity each frame; no gravity and no collisions: the host delivers those.
    public class Rigidbody : Component {
        public Vector3 velocity = Vector3.zero;
        public float mass = 1;
        public bool isKinematic;
        public void AddForce(Vector3 force, ForceMode mode) { velocity += force / mass; }
        internal override void Step(float dt) {
            if (!isKinematic) transform.position += velocity * dt;
        }
    }

    public class Collider : Component { public bool isTrigger; }
    public class CapsuleCollider : Collider { }
    public struct ContactPoint { public Collider thisCollider, otherCollider; public Vector3 point; }
    public class Collision { public GameObject gameObject; public ContactPoint[] contacts; }

    public record struct Bounds(Vector3 center, Vector3 size);

    public class Texture : Object { }
    public class Texture2D : Texture { public Texture2D(int width, int height) { } }
    public class Sprite : Object { }
    public class Material { public Texture mainTexture; }

    // Each renderer has a material of its own, as Unity's `material` gives.
    public class Renderer : Component {
        Material own;
        public Material material => own ??= new Material();
    }
    public class SpriteRenderer : Renderer { public Sprite sprite; }
    public class TrailRenderer : Renderer { public float widthMultiplier = 1; }
    public class TextMesh : Component { public string text = ""; }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class Camera : Behaviour {
        public static Camera main => Engine.objects.FirstOrDefault(o => o.CompareTag("MainCamera") && o.activeInHierarchy)?.GetComponent<Camera>();
    }

    public static class RectTransformUtility {
        // A screen-space overlay canvas: the world point is the screen point.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint) {
            worldPoint = screenPoint;
            return true;
        }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsEditor, IPhonePlayer, Android }

    public static class Application {
        public static RuntimePlatform platform = RuntimePlatform.Android;
    }

    // Written through to a JSON file: PLAYER_PREFS names it, else playerprefs.json in the working directory.
    public static class PlayerPrefs {
        internal static string path;
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values {
            get {
                var p = Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "playerprefs.json";
                if (p != path) {
                    path = p;
                    values = File.Exists(p) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(p)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value) {
            Values[key] = value;
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }

        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public static class JsonUtility {
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
    }

    // The phone's Android side: each call is kept in Calls; a call that returns an object gives a stand-in object.
    // Off Android there is no Java side, and making one throws.
    public class AndroidJavaObject {
        public static readonly List<string> Calls = new List<string>();
        readonly string className;

        public AndroidJavaObject(string className) {
            if (Application.platform != RuntimePlatform.Android) throw new InvalidOperationException("No Java on " + Application.platform);
            this.className = className;
        }

        public void Call(string methodName, params object[] args) { Record(methodName, args); }
        public T Call<T>(string methodName, params object[] args) {
            Record(methodName, args);
            return Result<T>(args.Length > 0 ? args[0].ToString() : methodName);
        }
        public T GetStatic<T>(string fieldName) {
            Record(fieldName, null);
            return Result<T>(fieldName);
        }

        void Record(string member, object[] args) {
            Calls.Add(className + "." + member + (args == null ? "" : "(" + string.Join(", ", args) + ")"));
        }
        static T Result<T>(string name) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.AI {
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
    public struct NavMeshHit { public Vector3 position; }

    // The navmesh is the rectangle last built: a point is found on it within maxDistance.
    public static class NavMesh {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) {
            hit = default(NavMeshHit);
            if (NavMeshBuilder.area == null) return false;
            var a = NavMeshBuilder.area.Value;
            float x = Math.Clamp(sourcePosition.x, a.center.x - a.size.x / 2, a.center.x + a.size.x / 2);
            float z = Math.Clamp(sourcePosition.z, a.center.z - a.size.z / 2, a.center.z + a.size.z / 2);
            hit.position = new Vector3(x, a.center.y, z);
            return (hit.position - sourcePosition).magnitude <= maxDistance;
        }
    }

    public static class NavMeshBuilder {
        internal static Bounds? area;
        public static void UpdateNavMeshData(Bounds localBounds) { area = localBounds; }
    }

    // Drives its transform straight at its destination, facing where it goes; the remaining distance is
    // the one at the start of the frame's move.
    public class NavMeshAgent : Behaviour {
        public float speed = 3.5f, acceleration = 8, angularSpeed = 120;
        public float remainingDistance { get; private set; } = Mathf.Infinity;
        public NavMeshPathStatus pathStatus { get; private set; } = NavMeshPathStatus.PathInvalid;
        Vector3? destination;

        public bool SetDestination(Vector3 target) {
            destination = target;
            pathStatus = NavMeshPathStatus.PathComplete;
            return true;
        }

        internal override void Step(float dt) {
            if (!enabled || destination == null) return;
            var to = destination.Value - transform.position;
            to.y = 0;
            remainingDistance = to.magnitude;
            if (remainingDistance == 0) return;
            transform.position += to * (Math.Min(speed * dt, remainingDistance) / remainingDistance);
            transform.rotation = Quaternion.Euler(0, MathF.Atan2(to.x, to.z) / Mathf.Deg2Rad, 0);
        }
    }
}
