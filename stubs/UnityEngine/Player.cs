// Stand-in for the Unity player: the scene, the messages Unity sends to components (Awake, Start, Update,
// OnDestroy, trigger messages, OnApplicationQuit/Pause), Instantiate's copying, deferred Destroy and the
// frame loop. The game's start builds the scene through it and drives the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Player
    {
        /// <summary>Length of one frame of the loop, in unscaled seconds; also the fixed physics step.</summary>
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        private static int assetDepth;
        internal static bool creatingAssets => assetDepth > 0;
        internal static bool loading;
        private static float fixedTimeAccumulator;
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Objects created between BeginAssets and EndAssets are prefabs: outside the scene, no messages.</summary>
        public static void BeginAssets() { assetDepth++; }
        public static void EndAssets() { assetDepth--; }

        /// <summary>Objects created between BeginScene and EndScene wake together when the scene is loaded.</summary>
        public static void BeginScene() { loading = true; }

        public static void EndScene()
        {
            loading = false;
            foreach (var root in roots.ToArray()) OnActivated(root);
        }

        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

        /// <summary>Ends the scene and clears the player's state, for a new scene in the same process.</summary>
        public static void Reset()
        {
            foreach (var root in roots.ToArray()) Object.Destroy(root);
            ProcessDestroys();
            roots.Clear();
            resources.Clear();
            DG.Tweening.DOTween.KillAll();
            Physics2D.ResetState();
            PlayerPrefs.Unload();
            Time.timeScale = 1;
            Input.mousePosition = Vector3.zero;
            Input.mouseDown = false;
            QuitRequested = false;
            fixedTimeAccumulator = 0;
            assetDepth = 0;
            loading = false;
            Errors.Clear();
        }

        /// <summary>Runs one frame: pending Starts, Updates, tweens, fixed physics steps, end-of-frame destroys.</summary>
        public static void Frame()
        {
            float dt = FrameTime * Time.timeScale;
            Time.deltaTime = dt;
            var behaviours = ActiveBehaviours();
            foreach (var mb in behaviours)
            {
                if (!mb.started && mb.enabled && !mb.destroyed && mb.go.activeInHierarchy)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (var mb in behaviours)
            {
                // Only Start and Update reach behaviours here; unlike Unity, which also sends
                // LateUpdate after all Updates, no LateUpdate message is sent.
                if (mb.started && mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, "Update");
            }
            DG.Tweening.DOTween.Tick(dt);
            fixedTimeAccumulator += dt;
            // Physics steps run after Update and the tweens, and no FixedUpdate message is sent to
            // behaviours. Unity runs its fixed steps, with FixedUpdate, before Update in each
            // frame. For example, at timeScale 0.5 a step runs every second frame here.
            while (fixedTimeAccumulator >= FrameTime - 1e-6f)
            {
                fixedTimeAccumulator -= FrameTime;
                Physics2D.Step(FrameTime);
            }
            ProcessDestroys();
            Input.mouseDown = false;
        }

        /// <summary>Runs the loop for that many unscaled seconds, or until the game quits.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Scene objects in hierarchy order.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<GameObject>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i]);
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                if (go.destroyed) continue;
                yield return go;
                var children = go.transform.children;
                for (int i = children.Count - 1; i >= 0; i--) stack.Push(children[i].gameObject);
            }
        }

        /// <summary>Components of that type on active scene objects, in hierarchy order.</summary>
        public static List<Component> FindActive(Type type)
        {
            var result = new List<Component>();
            foreach (var go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !c.destroyed) result.Add(c);
                }
            }
            return result;
        }

        /// <summary>A component's method as the player calls it: an exception is logged, not thrown.</summary>
        public static object Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a message to every behaviour in the scene (OnApplicationQuit, OnApplicationPause).</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in ActiveBehaviours()) Send(mb, message, args);
        }

        /// <summary>The user pressed the mouse button: Input.GetMouseButtonDown(0) holds for the next frame.</summary>
        public static void PressMouse() { Input.mouseDown = true; }

        internal static void Quit() { QuitRequested = true; }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            var result = new List<MonoBehaviour>();
            foreach (var go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    if (c is MonoBehaviour mb && mb.awoken) result.Add(mb);
                }
            }
            return result;
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            // Only Awake is sent when a behaviour wakes; unlike Unity, which follows Awake with
            // OnEnable, no OnEnable or OnDisable message exists in this player.
            Send(mb, "Awake");
        }

        internal static void OnActivated(GameObject go)
        {
            if (loading || go.isAsset || go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && go.activeInHierarchy) Awake(mb);
            }
            foreach (var child in go.transform.children.ToArray()) OnActivated(child.gameObject);
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            var method = FindMessage(c.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(c, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == message && m.GetParameters().Length <= 1) { found = m; break; }
                }
            }
            messageCache[(type, message)] = found;
            return found;
        }

        internal static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var obj in batch)
                {
                    if (obj.destroyed) continue;
                    if (obj is GameObject go)
                    {
                        var t = go.transform;
                        if (t.parentTransform != null) t.parentTransform.children.Remove(t);
                        else roots.Remove(go);
                        DestroyTree(go);
                    }
                    else if (obj is Component c && !(c is Transform))
                    {
                        c.go.components.Remove(c);
                        // A destroyed component gets OnDestroy only; Unity sends OnDisable before
                        // OnDestroy when the component was enabled.
                        if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                        c.destroyed = true;
                    }
                }
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            GameObject clone = CloneTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component from) CopySerializedFields(from, (Component)pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            loading = wasLoading;
            OnActivated(clone);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.activeSelfField = source.activeSelfField;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        private static void CopySerializedFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        /// <summary>
        /// Only Object references and UnityEvents are remapped into the clone. Any other value,
        /// such as a list or a serializable class, is shared with the original. Unity serializes
        /// the fields instead, so a clone gets its own copies and remapped references inside them.
        /// </summary>
        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case UnityEventBase unityEvent:
                    return unityEvent.CloneRemapped(o => map.TryGetValue(o, out var m) ? m : o);
                default:
                    return value;
            }
        }
    }
}
