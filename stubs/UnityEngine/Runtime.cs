// Stand-in for the engine's runtime services (UnityEngine): time, screen, input, logging, the
// application (scenes, URLs, data folder), resources, the Android bridge and the attributes
// scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size that tests can set; Unity reports the real screen size and has no
        /// setter.
        /// </summary>
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        D = 100
    }

    public static class Input
    {
        private static HashSet<KeyCode> _pressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return _pressed.Contains(key);
        }

        internal static void Press(KeyCode key)
        {
            _pressed.Add(key);
        }

        internal static void EndFrame()
        {
            _pressed.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = ".";
        public static int loadedLevel { get; internal set; }

        /// <summary>The Google Play build runs on Android.</summary>
        public static RuntimePlatform platform
        {
            // Always Android here, whereas Unity reports the platform the build actually runs on.
            get { return RuntimePlatform.Android; }
        }

        public static void OpenURL(string url)
        {
            // Only prints the URL; Unity opens it in the device's browser or handler.
            Console.WriteLine("[url] " + url);
        }

        /// <summary>The scene loads at the end of the frame.</summary>
        public static void LoadLevel(string name)
        {
            EngineHost.RequestScene(name);
        }

        public static void LoadLevel(int index)
        {
            EngineHost.RequestScene(EngineHost.SceneName(index));
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return new AsyncOperation(name);
        }

        public static void Quit()
        {
            // Prints and sets a flag; Unity closes the running player.
            Console.WriteLine("[quit]");
            EngineHost.QuitRequested = true;
        }
    }

    /// <summary>Loads the scene when activation is allowed.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private readonly string _scene;
        private bool _allowSceneActivation = true;

        internal AsyncOperation(string scene)
        {
            _scene = scene;
            EngineHost.RequestScene(scene);
        }

        public bool allowSceneActivation
        {
            get { return _allowSceneActivation; }
            set
            {
                _allowSceneActivation = value;
                EngineHost.RequestScene(value ? _scene : null);
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); }
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// A TextAsset is the file of that path under the Resources folder, whatever its extension;
        /// a Texture2D is that image; a GameObject is a prefab the host registered.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/');
            if (type == typeof(GameObject))
            {
                Func<GameObject> factory = EngineHost.Prefab(path);
                return factory != null ? new GameObject(path, factory) : null;
            }
            string file = FindFile(path, type == typeof(Texture2D) ? new[] { ".png", ".jpg" } : null);
            if (file == null)
            {
                return null;
            }
            byte[] data = File.ReadAllBytes(file);
            if (type == typeof(Texture2D))
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(data);
                texture.name = Path.GetFileNameWithoutExtension(file);
                return texture;
            }
            return new TextAsset(data) { name = Path.GetFileNameWithoutExtension(file) };
        }

        /// <summary>
        /// Empty here; Unity unloads assets that nothing references and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }

        private static string FindFile(string path, string[] extensions)
        {
            string full = Path.Combine(EngineHost.ResourcesFolder, path);
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            if (extensions == null && File.Exists(full))
            {
                return full;
            }
            string name = Path.GetFileName(full);
            return Directory.GetFiles(folder, name + ".*").OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name
                    && (extensions == null || extensions.Contains(Path.GetExtension(f).ToLowerInvariant())));
        }
    }

    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer
    }

    public struct LayerMask
    {
        public int value;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// Min and max are dropped; Unity's RangeAttribute keeps them as fields for the Inspector
        /// slider.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>No Android device is here: every call answers empty (0, null, an empty object).</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public T Call<T>(string method, params object[] args)
        {
            return Empty<T>();
        }

        public T Get<T>(string field)
        {
            return Empty<T>();
        }

        public T GetStatic<T>(string field)
        {
            return Empty<T>();
        }

        public T CallStatic<T>(string method, params object[] args)
        {
            return Empty<T>();
        }

        public void Dispose()
        {
        }

        private static T Empty<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("empty") : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        /// <summary>
        /// Empty, so no crash reporting starts, unlike Unity's call.
        /// </summary>
        public static void Init(string projectId, string version, string buildType)
        {
        }
    }
}
