// Stand-in for Unity's engine (UnityEngine, UnityEngine.AddressableAssets, UnityEngine.Networking):
// only the members that src/ and the host's part call. It draws nothing; it keeps objects and
// their components, vector arithmetic, the plug-in's asset bundle, the game's addressable assets
// and the keys that went down in this frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using RoR2;
using RoR2.Projectile;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static implicit operator bool(Object o) => o != null;

        // Copies each component's fields, then runs their Awake, as the engine does.
        public static GameObject Instantiate(GameObject original)
        {
            var copy = new GameObject(original.name);
            foreach (var component in original.components.Select(c => copy.Add(c.Clone(), false)).ToList())
            {
                GameObject.Call(component, "Awake");
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; } = new Transform();

        public GameObject(string name = "GameObject") => this.name = name;

        public T AddComponent<T>() where T : Component, new() => Add(new T(), true);

        internal T Add<T>(T component, bool awake) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            if (awake)
            {
                Call(component, "Awake");
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Runs the method of that name on every component, as the engine's frame does with Update.
        public void SendMessage(string methodName)
        {
            foreach (var component in components.ToList())
            {
                Call(component, methodName);
            }
        }

        // The engine logs an exception thrown by a component's message and carries on.
        internal static void Call(Component component, string methodName)
        {
            try
            {
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 forward = Vector3.forward;
    }

    public class Sprite : Object
    {
    }

    public class Collider : Component
    {
        public Bounds bounds;
    }

    public struct Bounds
    {
        public Vector3 extents;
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

        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0f ? this * (1f / magnitude) : this;

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    // The plug-in's bundle: a file that names the assets it holds, one a line; their art is blank.
    public class AssetBundle : Object
    {
        private readonly HashSet<string> assetNames;

        private AssetBundle(IEnumerable<string> assetNames) => this.assetNames = new HashSet<string>(assetNames);

        public static AssetBundle LoadFromFile(string path) =>
            File.Exists(path) ? new AssetBundle(File.ReadAllLines(path)) { name = Path.GetFileName(path) } : null;

        public T LoadAsset<T>(string name) where T : Object, new() => assetNames.Contains(name) ? new T { name = name } : null;
    }

    public enum KeyCode
    {
        F3,
        F4,
        F5,
    }

    public static class Input
    {
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        // The host's part: the keys that went down in the frame about to run.
        public static void SetKeysDown(params KeyCode[] keys) => keysDown = new HashSet<KeyCode>(keys);
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            string path = key.ToString();
            if (!loaded.TryGetValue(path, out Object asset))
            {
                loaded[path] = asset = GameAsset(path);
            }
            return new AsyncOperationHandle<T>(asset as T);
        }

        // The game's assets that the plug-in asks for; null for a key the game lacks.
        private static Object GameAsset(string path)
        {
            switch (path)
            {
                case "RoR2/Base/Common/Tier1Def.asset": return new ItemTierDef { name = "Tier1Def", tier = ItemTier.Tier1 };
                case "RoR2/Base/Common/Tier2Def.asset": return new ItemTierDef { name = "Tier2Def", tier = ItemTier.Tier2 };
                case "RoR2/Base/Common/Tier3Def.asset": return new ItemTierDef { name = "Tier3Def", tier = ItemTier.Tier3 };
                case "RoR2/Base/Mystery/PickupMystery.prefab": return new GameObject("PickupMystery");
                case "RoR2/Base/Common/MissileProjectile.prefab":
                    // A prefab is not awake; its instances are.
                    var missile = new GameObject("MissileProjectile");
                    missile.Add(new ProjectileController(), false);
                    return missile;
                default: return null;
            }
        }
    }

    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        public AsyncOperationHandle(T result) => this.result = result;

        public T WaitForCompletion() => result;
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        // This process hosts the game, as a single-player host does.
        public static bool active => true;
    }
}
