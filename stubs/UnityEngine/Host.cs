// Stand-in for the Unity engine (UnityEngine): the player loop that the host drives one frame at a time,
// the lifecycle messages, deferred destroys, copies of objects, scenes and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The engine's player loop for a host program: it registers scene and prefab builders, steps frames
    /// at a fixed 1/60 s and can reset the whole engine between runs.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Every frame advances time by exactly this amount, unlike Unity, where Time.deltaTime is
        /// the measured length of the last frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal sealed class SceneData
        {
            public string name;
            public bool loaded;
            public int order;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };

        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<Object>> prefabBuilders = new Dictionary<string, Func<Object>>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static readonly List<KeyValuePair<string, LoadSceneMode?>> sceneOps = new List<KeyValuePair<string, LoadSceneMode?>>();
        private static readonly Stack<SceneData> building = new Stack<SceneData>();
        private static int assetDepth;
        private static int orderCounter;

        /// <summary>Errors logged since the last reset (Debug.LogError and exceptions thrown by scripts).</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Set when Application.Quit is called.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Where Resources.Load reads text assets from (the files of src/Resources).</summary>
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static bool BuildingAsset { get { return assetDepth > 0; } }
        internal static SceneData CurrentScene { get { return building.Count > 0 ? building.Peek() : scenes.FirstOrDefault(); } }
        internal static int NextOrder() { return ++orderCounter; }

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }
        public static void RegisterPrefab(string path, Func<Object> build) { prefabBuilders[path] = build; }

        /// <summary>The live game objects of every loaded scene, in creation order.</summary>
        public static IEnumerable<GameObject> LiveObjects { get { return objects.Where(o => !o.destroyed); } }

        /// <summary>The names of the loaded scenes, in load order.</summary>
        public static IEnumerable<string> LoadedScenes { get { return scenes.Select(s => s.name); } }

        /// <summary>The names of the loaded scenes that were loaded after the root of the object was made.</summary>
        public static IEnumerable<string> ScenesLoadedAfter(GameObject go)
        {
            return scenes.Where(s => s.order > go.transform.root.gameObject.order).Select(s => s.name);
        }

        /// <summary>Whether scene loads or unloads wait for the end of the frame.</summary>
        public static bool HasPendingSceneOperations { get { return sceneOps.Count > 0; } }

        /// <summary>Runs one frame: time, physics, Update, coroutines, LateUpdate, tweens, then destroys and scene changes.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;

            // As in the engine, Start comes before the first physics step, also for what another Start creates.
            for (var pending = Unstarted(); pending.Count > 0; pending = Unstarted())
            {
                foreach (var b in pending) StartOnce(b);
            }

            // Physics steps once per frame by FrameTime, and no FixedUpdate message is ever sent.
            // Unity instead calls FixedUpdate zero or more times a frame on its own fixed
            // timestep.
            Physics2D.Step(FrameTime);

            foreach (var b in Behaviours())
            {
                if (!IsRunning(b)) continue;
                StartOnce(b);
                if (IsRunning(b)) Send(b, "Update");
            }

            RunCoroutines(false);

            foreach (var b in Behaviours())
            {
                if (b.started && IsRunning(b)) Send(b, "LateUpdate");
            }

            DG.Tweening.DOTween.Tick(FrameTime);
            RunCoroutines(true);
            Input.EndFrame();
            EndOfFrame();
        }

        /// <summary>Runs frames for the given number of seconds.</summary>
        public static void Run(float seconds)
        {
            for (var i = 0; i < Mathf.RoundToInt(seconds / FrameTime); i++) Step();
        }

        /// <summary>Destroys every object and forgets every builder, asset and time so that a new run starts clean.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) if (go.transform.parentTransform == null) DestroyNow(go);
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            sceneOps.Clear();
            sceneBuilders.Clear();
            prefabBuilders.Clear();
            assets.Clear();
            building.Clear();
            assetDepth = 0;
            Errors.Clear();
            QuitRequested = false;
            Time.time = 0;
            Time.frameCount = 0;
            Time.deltaTime = 0;
            Random.InitState(1);
            Input.Clear();
            Physics2D.contacts.Clear();
            DG.Tweening.DOTween.ResetState();
            Five.SecurePrefs.ResetState();
            Five.RemoteVars.ResetState();
            Five.CloudPrefs.ResetState();
            Five.MNPopup.ResetState();
            Albeza.Tracker.ResetState();
        }

        private static List<MonoBehaviour> Behaviours() { return components.OfType<MonoBehaviour>().ToList(); }

        private static bool IsRunning(MonoBehaviour b) { return b.live && !b.destroyed && !b.pendingDestroy && !b.gameObject.pendingDestroy; }

        private static List<MonoBehaviour> Unstarted() { return Behaviours().Where(b => !b.started && IsRunning(b)).ToList(); }

        private static void StartOnce(MonoBehaviour b)
        {
            if (b.started || !IsRunning(b)) return;
            b.started = true;
            var r = Send(b, "Start");
            if (r is IEnumerator e) b.StartCoroutine(e);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                if (c.IsReady(endOfFrame)) c.Advance();
            }

            coroutines.RemoveAll(c => c.done);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go.components.Add(c);
            if (!go.isAsset) components.Add(c);
        }

        /// <summary>
        /// Brings the behaviours under go in line with their active and enabled state: Awake once the object is
        /// active, then OnEnable, or OnDisable. Assets and objects of a scene still being built are left alone.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (go.isAsset || go.destroyed || sceneBuilding && go.scene == CurrentScene) return;
            foreach (var b in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (b.destroyed || b.gameObject.pendingDestroy) continue;
                var active = b.gameObject.activeInHierarchy;
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }

                var shouldLive = active && b.enabled && b.awoken && !b.destroyed;
                if (shouldLive && !b.live)
                {
                    b.live = true;
                    Send(b, "OnEnable");
                }
                else if (!shouldLive && b.live)
                {
                    b.live = false;
                    Send(b, "OnDisable");
                }

                if (!active) foreach (var c in coroutines) if (c.owner == b) c.done = true;
            }
        }

        private static bool sceneBuilding;

        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static bool Handles(Component c, string message) { return Find(c.GetType(), message) != null; }

        private static MethodInfo Find(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
            }

            return messages[(type, message)] = m;
        }

        /// <summary>Calls a lifecycle message on a component, private methods included; exceptions are logged.</summary>
        internal static object Send(Component c, string message, object arg = null)
        {
            var m = Find(c.GetType(), message);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
                return null;
            }
        }

        private static void EndOfFrame()
        {
            while (destroyQueue.Count > 0 || sceneOps.Count > 0)
            {
                while (destroyQueue.Count > 0)
                {
                    var o = destroyQueue[0];
                    destroyQueue.RemoveAt(0);
                    DestroyNow(o);
                }

                if (sceneOps.Count > 0)
                {
                    var op = sceneOps[0];
                    sceneOps.RemoveAt(0);
                    if (op.Value == null) Unload(op.Key);
                    else Load(op.Key, op.Value.Value);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c && !(o is Transform))
            {
                if (c is MonoBehaviour b)
                {
                    if (b.live) Send(b, "OnDisable");
                    if (b.awoken) Send(b, "OnDestroy");
                }

                c.gameObject.components.Remove(c);
                components.Remove(c);
                c.destroyed = true;
                return;
            }

            var go = o as GameObject ?? (o as Transform)?.gameObject;
            if (go == null)
            {
                o.destroyed = true;
                return;
            }

            var all = go.GetComponentsInChildren<Component>(true);
            foreach (var b in all.OfType<MonoBehaviour>().Where(b => b.live)) { b.live = false; Send(b, "OnDisable"); }
            foreach (var b in all.OfType<MonoBehaviour>().Where(b => b.awoken)) Send(b, "OnDestroy");
            if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            go.transform.parentTransform = null;
            foreach (var c2 in all)
            {
                c2.destroyed = true;
                c2.gameObject.destroyed = true;
                components.Remove(c2);
                objects.Remove(c2.gameObject);
            }
        }

        internal static void QueueScene(string name, LoadSceneMode? mode)
        {
            sceneOps.Add(new KeyValuePair<string, LoadSceneMode?>(name, mode));
        }

        private static void Unload(string name)
        {
            var s = scenes.FirstOrDefault(x => x.name == name);
            if (s == null) return;
            foreach (var go in objects.Where(x => x.transform.parentTransform == null && x.ownScene == s).ToList()) DestroyNow(go);
            s.loaded = false;
            scenes.Remove(s);
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (!sceneBuilders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has no builder.");
                return;
            }

            if (mode == LoadSceneMode.Single)
            {
                foreach (var old in scenes.ToList()) Unload(old.name);
            }

            var s = new SceneData { name = name, order = NextOrder() };
            scenes.Add(s);
            building.Push(s);
            sceneBuilding = true;
            try
            {
                build();
            }
            finally
            {
                sceneBuilding = false;
            }

            foreach (var go in objects.Where(x => x.transform.parentTransform == null && x.ownScene == s).ToList()) Refresh(go);
            building.Pop();
            s.loaded = true;
        }

        internal static Object LoadAsset(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                foreach (var file in new[] { Path.Combine(ResourcesFolder, path), Path.Combine(ResourcesFolder, path + ".txt") })
                {
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }

                return null;
            }

            var key = type.Name + ":" + path;
            if (!assets.TryGetValue(key, out var asset))
            {
                // A Sprite, Texture2D or AudioClip never loads as null here, whatever the path.
                // Unity gives null when no asset exists at that path.
                if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(AudioClip))
                {
                    asset = (Object)Activator.CreateInstance(type);
                    asset.name = path;
                }
                else if (prefabBuilders.TryGetValue(path, out var build))
                {
                    assetDepth++;
                    try
                    {
                        asset = build();
                    }
                    finally
                    {
                        assetDepth--;
                    }
                }

                assets[key] = asset;
            }

            if (asset is GameObject go && type != typeof(GameObject) && type != typeof(Object)) return go.GetComponent(type);
            if (asset is Component c && type == typeof(GameObject)) return c.gameObject;
            if (asset is Component c2 && !type.IsInstanceOfType(asset)) return c2.GetComponent(type);
            return asset;
        }

        /// <summary>
        /// Copies the game object of original with its whole hierarchy and every component. References into the
        /// copied hierarchy point at the copies; lists, arrays and events are fresh copies; other references stay.
        /// Only what the engine would serialize is copied: public fields and [SerializeField] ones.
        /// </summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyObjects(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, from.GetType(), map);
                if (pair.Key is RectTransform rf) CopyFields(rf, (Component)pair.Value, typeof(RectTransform), map);
            }

            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            if (!copy.isAsset) Refresh(copy);
            return (Object)map[original];
        }

        private static GameObject CopyObjects(GameObject source, Dictionary<object, object> map)
        {
            var types = source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            var copy = new GameObject(source.name, types) { tag = source.tag, layer = source.layer };
            copy.SetActiveQuietly(source.activeSelf);
            var t = copy.transform;
            t.localPos = source.transform.localPos;
            t.localRot = source.transform.localRot;
            t.localScl = source.transform.localScl;
            map[source] = copy;
            map[source.transform] = t;
            foreach (var c in source.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                Attach(copy, cc);
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledQuietly(b.enabled);
                map[c] = cc;
            }

            foreach (var child in source.transform.children)
            {
                var cg = CopyObjects(child.gameObject, map);
                cg.transform.parentTransform = t;
                t.children.Add(cg.transform);
            }

            return copy;
        }

        private static readonly object Skip = new object();

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    var v = CopyValue(f.GetValue(from), map);
                    if (v != Skip) f.SetValue(to, v);
                }
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (v is Delegate) return Skip;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (var i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }

            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }

            if (v is UnityEventBase e) return e.CopyFor(map);
            var type = v.GetType();
            if (type.IsValueType)
            {
                var boxed = v;
                CopyFields(v, boxed, type, map);
                return boxed;
            }

            if (type.IsSerializable)
            {
                var copy = Activator.CreateInstance(type);
                CopyFields(v, copy, type, map);
                return copy;
            }

            return Skip;
        }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    public static class Resources
    {
        /// <summary>
        /// A TextAsset from src/Resources (the file may end in .txt); a prefab from the host's builder for the path,
        /// built once; a Sprite, Texture2D or AudioClip is missing art: a blank placeholder named after its path.
        /// </summary>
        public static T Load<T>(string path) where T : Object { return Host.LoadAsset(path, typeof(T)) as T; }

        /// <summary>Nothing is held that could be freed.</summary>
        public static void UnloadUnusedAssets() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
        public bool isLoaded;
    }

    /// <summary>Loads run the host's builder for the scene name; loads and unloads take effect at the end of the frame, in call order.</summary>
    public static class SceneManager
    {
        public static int sceneCount { get { return Host.scenes.Count; } }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Host.QueueScene(sceneName, mode); }

        /// <summary>
        /// Returns nothing, unlike Unity, where it returns an AsyncOperation. Here the unload
        /// simply happens when the frame ends.
        /// </summary>
        public static void UnloadSceneAsync(string sceneName) { Host.QueueScene(sceneName, null); }

        public static Scene GetSceneByName(string name)
        {
            // A Scene with the requested name comes back even when no scene of that name is
            // loaded. In that case Unity returns an invalid Scene instead.
            return new Scene { name = name, isLoaded = Host.scenes.Any(s => s.name == name && s.loaded) };
        }
    }
}
