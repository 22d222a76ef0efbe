// Stand-in for the engine's player loop (a stand-in-only class that the example and the tests drive):
// messages found by name on the most derived type, Start, FixedUpdate in 0.02 s steps with physics,
// Update, Invoke, coroutines, animators, LateUpdate, and destruction at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal class InvokeEntry { public MonoBehaviour target; public string method; public float time, repeat; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        static double _fixedAccumulator;

        public const float FrameTime = 0.02f;

        /// <summary>Empties the scene and resets the clock, input, prefs, NavMesh and random state.</summary>
        public static void Reset()
        {
            // Finalizers of earlier scenes' objects run now, while this scene still stands.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // As a scene unload: OnDisable and OnDestroy for everything, then whatever they left.
            foreach (GameObject go in Objects.ToArray())
                if (go._transform._parent == null) DestroyNow(go);
            foreach (GameObject go in Objects.ToArray())
            {
                go._destroyed = true;
                foreach (Component c in go._components) c._destroyed = true;
            }
            Objects.Clear();
            Invokes.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            _fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Reset();
            PlayerPrefs.DeleteAll();
            MediatorUnityAnalytics.Events.Clear();
            AI.NavMesh.Reset();
            Physics.Reset();
            Resources.Reset();
            Debug.Lines.Clear();
            Random.InitState(0);
        }

        /// <summary>Runs the loop for the given seconds of frames (0.02 s each).</summary>
        public static void Step(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (GameObject go in Objects.ToArray())
                foreach (Component c in go._components.ToArray())
                    if (c is MonoBehaviour m) yield return m;
        }

        static void Run(string message)
        {
            foreach (MonoBehaviour m in Live())
                if (!m._destroyed && m._started && m.isActiveAndEnabled) Send(m, message);
        }

        // Objects made by a Start start in the same pass, before the next physics step.
        static void Starts()
        {
            bool any = false;
            foreach (MonoBehaviour m in Live())
            {
                if (m._started || m._destroyed || !m._awoken || !m.isActiveAndEnabled) continue;
                m._started = any = true;
                if (Send(m, "Start") is IEnumerator e) StartCoroutine(m, e);
            }
            if (any) Starts();
        }

        static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.BeginFrame();
            Starts();
            _fixedAccumulator += Time.deltaTime;
            while (_fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                Run("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                ResumeCoroutines(c => c.wait is WaitForFixedUpdate);
                Time.inFixedStep = false;
                Starts();
            }
            Run("Update");
            RunInvokes();
            ResumeCoroutines(c => c.yieldFrame < Time.frameCount && (c.wait == null
                || c.wait is WaitForSeconds && Time.time >= c.resumeAt
                || c.wait is Coroutine child && child.done
                || c.wait is CustomYieldInstruction y && !y.keepWaiting));
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go._components.ToArray())
                {
                    if (c is Animator a && a.isActiveAndEnabled) a.EngineUpdate();
                    if (c is ParticleSystem p) p.Simulate(Time.deltaTime);
                }
            }
            Run("LateUpdate");
            ResumeCoroutines(c => c.wait is WaitForEndOfFrame);
            foreach (var entry in _destroyQueue.ToArray())
            {
                if (entry.Value > Time.time + 1e-5f) continue;
                _destroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
        }

        // ---- messages ----

        static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (_methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return _methods[key] = m;
        }


        /// <summary>Calls the named method, private or not, on the most derived type; exceptions are logged.</summary>
        internal static object Send(Object target, string name, params object[] args)
        {
            // Methods are matched by name and parameter count, so a handler declared without its
            // parameter (such as OnCollisionEnter()) is not called when an argument is passed.
            // Unity calls it either way.
            MethodInfo m = Find(target.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // ---- activation and destruction ----

        internal static void AwakeAndEnable(Component c)
        {
            if (c._destroyed || c._go._isAsset || !c._go.activeInHierarchy) return;
            if (!c._awoken) { c._awoken = true; c.DoAwake(); }
            if (c is Behaviour b && b.enabled && !b._onEnableCalled && !b._destroyed && b._go.activeInHierarchy)
            {
                b._onEnableCalled = true;
                b.DoEnable();
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go._components.ToArray()) AwakeAndEnable(c);
            foreach (Transform child in go._transform._children.ToArray())
                if (child._go._activeSelf) Activate(child._go);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
                if (c is Behaviour b && b._onEnableCalled) { b._onEnableCalled = false; b.DoDisable(); }
            StopCoroutines(c => c.owner._go == go);
            foreach (Transform child in go._transform._children.ToArray())
                if (child._go._activeSelf) Deactivate(child._go);
        }

        internal static void MakeAsset(GameObject go)
        {
            go._isAsset = true;
            Objects.Remove(go);
            foreach (Transform child in go._transform._children) MakeAsset(child._go);
        }

        internal static void QueueDestroy(Object obj, float t) => _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && !go._isAsset) Deactivate(go);
                DestroyTree(go);
                go._transform._parent?._children.Remove(go._transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component"); return; }
                if (c is Behaviour b && b._onEnableCalled) { b._onEnableCalled = false; b.DoDisable(); }
                if (c._awoken && c is MonoBehaviour) Send(c, "OnDestroy");
                c._go._components.Remove(c);
                Forget(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go._transform._children.ToArray()) DestroyTree(child._go);
            foreach (Component c in go._components.ToArray())
                if (c._awoken && c is MonoBehaviour) Send(c, "OnDestroy");
            foreach (Component c in go._components) Forget(c);
            go._destroyed = true;
            Objects.Remove(go);
        }

        static void Forget(Component c)
        {
            c._destroyed = true;
            StopCoroutines(x => x.owner == c);
            Invokes.RemoveAll(i => i.target == c);
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat) =>
            Invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });

        static void RunInvokes()
        {
            foreach (InvokeEntry i in Invokes.ToArray())
            {
                if (i.time > Time.time + 1e-5f || !Invokes.Contains(i)) continue;
                if (i.target._destroyed) { Invokes.Remove(i); continue; }
                if (i.repeat > 0) i.time += i.repeat;
                else Invokes.Remove(i);
                Send(i.target, i.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner._go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner };
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in _coroutines.Where(x => match(x)).ToArray()) { c.done = true; _coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.done) { c.done = true; _coroutines.Remove(c); return; }
            object y = c.routine.Current;
            if (y is IEnumerator nested && !(y is CustomYieldInstruction)) y = StartCoroutine(c.owner, nested);
            c.wait = y;
            c.yieldFrame = Time.frameCount;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in _coroutines.ToArray())
                if (!c.done && _coroutines.Contains(c) && ready(c)) Advance(c);
        }
    }

    /// <summary>Unity's serialization rules: which fields are kept, their defaults and their copies.</summary>
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (_fields.TryGetValue(type, out FieldInfo[] result)) return result;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType) && IsSerializable(f.FieldType))
                        list.Add(f);
            return _fields[type] = list.ToArray();
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool IsSerializable(Type t)
        {
            if (t.IsArray && t.GetArrayRank() != 1) return false;
            Type e = Element(t);
            if (e != null) return Element(e) == null && IsSerializable(e);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")
                || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface;
        }

        static bool IsPlainClass(Type t) => t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && Element(t) == null;

        /// <summary>Null fields of array, List, string, UnityEvent and [Serializable] class types get empty instances.</summary>
        internal static void ApplyDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (Element(t) != null) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsPlainClass(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object v = Activator.CreateInstance(t, true);
                    ApplyDefaults(v, depth + 1);
                    f.SetValue(target, v);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            object result = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, result, map);
            return result;
        }
    }

    /// <summary>Instantiate: clones a whole hierarchy and points references into it at the clones.</summary>
    internal static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                copy.name = so.name + "(Clone)";
                map[so] = copy;
                Serializer.CopyFields(so, copy, map);
                return (T)(Object)copy;
            }
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
            GameObject clone = Build(source._transform, map);
            var pairs = map.ToArray();
            foreach (var pair in pairs)
                if (pair.Key is Component c && !(c is Transform)) Serializer.CopyFields(c, pair.Value, map);
            clone.name = source.name + "(Clone)";
            Transform t = clone._transform;
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else
            {
                t.SetParent(parent, worldStays);
            }
            clone._activeSelf = source._activeSelf;
            PlayerLoop.Activate(clone);
            return (T)map[original];
        }

        static GameObject Build(Transform source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source is RectTransform) { name = source._go.name, tag = source._go.tag, layer = source._go.layer };
            map[source._go] = go;
            map[source] = go._transform;
            go._transform.localPosition = source.localPosition;
            go._transform.localRotation = source.localRotation;
            go._transform.localScale = source.localScale;
            if (source is RectTransform sr)
            {
                var r = (RectTransform)go._transform;
                r.sizeDelta = sr.sizeDelta; r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot;
            }
            foreach (Component c in source._go._components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._go = go;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source._children)
            {
                GameObject cg = Build(child, map);
                cg._transform._parent = go._transform;
                go._transform._children.Add(cg._transform);
                cg._activeSelf = child._go._activeSelf;
            }
            return go;
        }
    }
}
