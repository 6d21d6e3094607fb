// Stand-in for the engine's player loop (UnityEngine). Not an engine API: this is the host's side,
// used by the example and the tests to register scenes and prefabs, set the folders, load a scene,
// run frames, press keys and find components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static List<GameObject> _objects = new List<GameObject>();
        private static List<Coroutine> _coroutines = new List<Coroutine>();
        private static HashSet<Component> _started = new HashSet<Component>();
        private static HashSet<Behaviour> _awake = new HashSet<Behaviour>();
        private static List<Object> _destroyQueue = new List<Object>();
        private static List<Component> _pendingAwake = new List<Component>();
        private static Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static List<string> _sceneOrder = new List<string>();
        private static Dictionary<string, Func<GameObject>> _prefabs = new Dictionary<string, Func<GameObject>>();
        private static int _building;
        private static string _sceneToLoad;
        private static int _frame;

        public static string ResourcesFolder { get; set; } = "Resources";
        public static string LoadedScene { get; private set; }
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, int index, Action builder)
        {
            _scenes[name] = builder;
            while (_sceneOrder.Count <= index)
            {
                _sceneOrder.Add(null);
            }
            _sceneOrder[index] = name;
        }

        public static void RegisterPrefab(string path, Func<GameObject> factory)
        {
            _prefabs[path] = factory;
        }

        public static void SetDataFolder(string folder)
        {
            Application.persistentDataPath = folder;
        }

        /// <summary>Loads a scene at once: the current scene's objects go, the builder makes the new ones.</summary>
        public static void LoadScene(string name)
        {
            if (!_scenes.ContainsKey(name))
            {
                throw new ArgumentException("No scene named " + name);
            }
            foreach (GameObject obj in Roots())
            {
                DestroyNow(obj);
            }
            LoadedScene = name;
            Application.loadedLevel = _sceneOrder.IndexOf(name);
            Build(() =>
            {
                _scenes[name]();
                return null;
            });
        }

        public static void Frame(float deltaTime)
        {
            _frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            // This value grows by the simulated deltaTime rather than with wall-clock time as in
            // Unity, so any time passing outside Frame is never counted.
            Time.realtimeSinceStartup += deltaTime;

            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                // Start goes to every MonoBehaviour on an active object, disabled ones included,
                // whereas Unity calls Start only once a script is enabled, just before its first
                // Update.
                if (_started.Add(behaviour))
                {
                    Messages.Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (_started.Contains(behaviour) && behaviour.isActiveAndEnabled)
                {
                    Messages.Call(behaviour, "Update");
                }
            }
            RunCoroutines();
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.isActiveAndEnabled)
                {
                    Messages.Call(behaviour, "LateUpdate");
                }
            }
            foreach (Camera camera in Live<Camera>())
            {
                foreach (MonoBehaviour behaviour in camera.gameObject.Components.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour.isActiveAndEnabled && camera.isActiveAndEnabled)
                    {
                        Messages.Call(behaviour, "OnPostRender");
                    }
                }
            }
            Input.EndFrame();
            // Queued objects are destroyed only here, after LateUpdate and OnPostRender, so
            // OnPostRender can still reach them; Unity destroys them after the Update loop, before
            // rendering.
            foreach (Object obj in _destroyQueue.ToList())
            {
                DestroyNow(obj);
            }
            _destroyQueue.Clear();
            if (_sceneToLoad != null)
            {
                string scene = _sceneToLoad;
                _sceneToLoad = null;
                LoadScene(scene);
            }
        }

        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>The active and enabled components of a type, in the order they were made.</summary>
        public static List<T> Find<T>() where T : class
        {
            return Live<Component>().Where(IsLive).OfType<T>().ToList();
        }

        public static List<Component> Find(string typeName)
        {
            return Live<Component>().Where(c => IsLive(c) && c.GetType().Name == typeName).ToList();
        }

        /// <summary>The root objects of the loaded scene, for printing what the screen shows.</summary>
        public static List<GameObject> Roots()
        {
            return _objects.Where(o => o.transform.parent == null).ToList();
        }

        private static bool IsLive(Component component)
        {
            return component.gameObject.activeInHierarchy && (!(component is Behaviour behaviour) || behaviour.enabled);
        }

        private static List<T> Live<T>() where T : Component
        {
            return _objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.Components.ToList()).OfType<T>().Where(c => !c._destroyed).ToList();
        }

        internal static void Register(GameObject obj)
        {
            _objects.Add(obj);
        }

        internal static GameObject Build(Func<GameObject> factory)
        {
            _building++;
            GameObject made;
            try
            {
                made = factory();
            }
            finally
            {
                _building--;
            }
            if (_building == 0)
            {
                List<Component> pending = _pendingAwake.ToList();
                _pendingAwake.Clear();
                foreach (Component component in pending)
                {
                    Added(component);
                }
            }
            return made;
        }

        internal static void Added(Component component)
        {
            if (_building > 0)
            {
                _pendingAwake.Add(component);
                return;
            }
            if (component is Behaviour behaviour && component.gameObject.activeInHierarchy)
            {
                Wake(behaviour);
            }
        }

        private static void Wake(Behaviour behaviour)
        {
            if (_awake.Add(behaviour))
            {
                Messages.Call(behaviour, "Awake");
            }
            if (behaviour.isActiveAndEnabled)
            {
                Messages.Call(behaviour, "OnEnable");
            }
        }

        internal static List<Behaviour> ActiveBehaviours(GameObject root)
        {
            return root.GetComponentsInChildren<Behaviour>().Where(b => b.isActiveAndEnabled).ToList();
        }

        internal static void ActivationChanged(GameObject root, List<Behaviour> before)
        {
            if (_building > 0)
            {
                return;
            }
            foreach (Behaviour behaviour in root.GetComponentsInChildren<Behaviour>())
            {
                bool now = behaviour.isActiveAndEnabled;
                if (now && !before.Contains(behaviour))
                {
                    Wake(behaviour);
                }
                else if (!now && before.Contains(behaviour))
                {
                    Messages.Call(behaviour, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (_building > 0 || !behaviour.gameObject.activeInHierarchy || !_awake.Contains(behaviour))
            {
                return;
            }
            Messages.Call(behaviour, behaviour.enabled ? "OnEnable" : "OnDisable");
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!_destroyQueue.Contains(obj))
            {
                _destroyQueue.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in gameObject.Components.ToList())
                {
                    DestroyComponent(component);
                }
                gameObject._destroyed = true;
                gameObject.transform.DetachFromParent();
                _objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.Detach(component);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is Behaviour behaviour && _awake.Contains(behaviour))
            {
                if (behaviour.isActiveAndEnabled)
                {
                    Messages.Call(behaviour, "OnDisable");
                }
                Messages.Call(behaviour, "OnDestroy");
                _awake.Remove(behaviour);
            }
            component._destroyed = true;
            _started.Remove(component);
            _coroutines.RemoveAll(c => c.Owner == component);
        }

        internal static void RequestScene(string name)
        {
            _sceneToLoad = name;
        }

        internal static string SceneName(int index)
        {
            return _sceneOrder[index];
        }

        internal static Func<GameObject> Prefab(string path)
        {
            Func<GameObject> factory;
            return _prefabs.TryGetValue(path, out factory) ? factory : null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine coroutine in _coroutines.Where(c => c.Owner == owner && match(c)).ToList())
            {
                coroutine.Done = true;
                _coroutines.Remove(coroutine);
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in _coroutines.ToList())
            {
                if (coroutine.Done || !_coroutines.Contains(coroutine))
                {
                    continue;
                }
                if (coroutine.Owner._destroyed || !coroutine.Owner.gameObject.activeInHierarchy)
                {
                    coroutine.Done = true;
                    _coroutines.Remove(coroutine);
                    continue;
                }
                if (coroutine.Frame < _frame && coroutine.Ready())
                {
                    Step(coroutine);
                }
            }
        }

        private static void Step(Coroutine coroutine)
        {
            coroutine.Frame = _frame;
            if (coroutine.Routine.MoveNext())
            {
                object current = coroutine.Routine.Current;
                // Only WaitForSeconds and Coroutine values are waited on, and any other yielded
                // value resumes on the next frame, whereas Unity would wait for an instruction
                // such as an AsyncOperation to finish.
                coroutine.Until = current is WaitForSeconds wait ? Time.time + wait.Seconds : 0f;
                coroutine.Waiting = current as Coroutine;
            }
            else
            {
                coroutine.Done = true;
                _coroutines.Remove(coroutine);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal bool Done;
        internal int Frame;
        internal float Until;
        internal Coroutine Waiting;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
        }

        internal bool Ready()
        {
            return Time.time >= Until - 0.00001f && (Waiting == null || Waiting.Done);
        }
    }
}
