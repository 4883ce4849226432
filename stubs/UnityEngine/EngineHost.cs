// Plain stand-in of the Unity engine: the frame loop, messages by reflection, coroutines, Invoke, Destroy, Instantiate, Time, Input, and the host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal class Invocation { public MonoBehaviour owner; public string name; public double due; }

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Invocation> s_invokes = new List<Invocation>();
		internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<(Object obj, double due)> s_toDestroy = new List<(Object, double)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Application.OpenURL writes here (and logs).</summary>
		public static List<string> OpenedURLs { get; } = new List<string>();
		/// <summary>Exceptions thrown by messages, coroutines and invokes: like Unity, they are logged and the frame goes on.</summary>
		public static List<Exception> Exceptions { get; } = new List<Exception>();

		public static void Reset()
		{
			DestroyNow(s_objects.Where(go => go.transform.m_parent == null).Cast<Object>().ToList());
			s_objects.Clear();
			s_invokes.Clear();
			s_coroutines.Clear();
			s_toDestroy.Clear();
			s_resources.Clear();
			OpenedURLs.Clear();
			Exceptions.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			Physics.Reset();
			Screen.SetResolution(1280, 720, true);
			SceneManagement.SceneManager.Reset();
			Resources.Reset();
			Random.InitState(0);
			LibraryStandIns.Reset();
		}

		public static void Step(float dt = 1f / 30f)
		{
			Time.Advance(dt);
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in Behaviours())
					if (mb.m_awoken && !mb.m_started && mb.isActiveAndEnabled) { mb.m_started = true; any = true; Call(mb, "Start", null, false, true); }
			}
			foreach (MonoBehaviour mb in Behaviours()) if (mb.m_started && mb.isActiveAndEnabled) Call(mb, "Update", null, false, false);
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				if (Object.IsNull(c.m_owner) || !c.m_owner.gameObject.activeInHierarchy) c.m_done = true;
				else if (c.Ready()) Advance(c);
			}
			s_coroutines.RemoveAll(c => c.m_done);
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (i.due > Time.s_time || !s_invokes.Contains(i)) continue;
				s_invokes.Remove(i);
				if (Object.IsNull(i.owner)) continue;
				if (FindMethod(i.owner.GetType(), i.name, 0) == null) Debug.LogError($"Trying to Invoke method: {i.owner.GetType().Name}.{i.name} couldn't be called.");
				else Call(i.owner, i.name, null, false, false);
			}
			foreach (GameObject go in s_objects.ToArray())
				if (go.activeInHierarchy) foreach (Component c in go.m_components.ToArray()) if (c is Animation a && a.enabled) a.Advance(Time.deltaTime);
			foreach (MonoBehaviour mb in Behaviours()) if (mb.m_started && mb.isActiveAndEnabled) Call(mb, "LateUpdate", null, false, false);
			// Physics gets one step per frame, using the scaled frame time, after LateUpdate;
			// Unity steps physics in fixedDeltaTime increments before Update.
			Physics.Simulate(Time.deltaTime);
			List<Object> due = s_toDestroy.Where(d => d.due <= Time.s_time).Select(d => d.obj).ToList();
			s_toDestroy.RemoveAll(d => d.due <= Time.s_time);
			DestroyNow(due);
			Input.EndFrame();
		}

		public static void Run(float seconds, float dt = 1f / 30f)
		{
			for (double end = Time.s_unscaledTime + seconds - dt * 1e-3; Time.s_unscaledTime < end;) Step(dt);
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds, float dt = 1f / 30f)
		{
			for (double end = Time.s_unscaledTime + maxSeconds - dt * 1e-3; !done(); Step(dt))
				if (Time.s_unscaledTime >= end) return false;
			return true;
		}

		public static T AddComponent<T>(GameObject go, params (string name, object value)[] fields) where T : Component => (T)Add(go, typeof(T), fields);

		public static void SetField(object target, string name, object value)
		{
			FieldInfo f = FindField(target.GetType(), name);
			f.SetValue(target, ConvertTo(value, f.FieldType));
		}

		public static T GetField<T>(object target, string name) => (T)FindField(target.GetType(), name).GetValue(target);

		/// <summary>Resources.Load(path) returns obj. A GameObject becomes a prefab asset: it leaves the scene (no more messages, not
		/// found by Find*) and its root counts as active, so its clones are. Build it inactive so that no Awake runs on it.</summary>
		public static void RegisterResource(string path, Object obj)
		{
			s_resources[path] = obj;
			if (obj is GameObject go)
			{
				foreach (GameObject g in Subtree(go)) { g.m_isAsset = true; s_objects.Remove(g); }
				go.m_activeSelf = true;
			}
		}

		public static void PressKey(KeyCode key) => Input.Press(key, true);
		public static void ReleaseKey(KeyCode key) => Input.Press(key, false);
		public static void SetPointer(Vector3 screenPosition, bool pressed) => Input.SetPointer(screenPosition, pressed);

		/// <summary>Unity's SendMessage: calls the method (private included) on every script of an active object.</summary>
		public static void SendMessage(GameObject go, string method, object arg = null)
		{
			if (!go.activeInHierarchy) return;
			// A method that no script defines is skipped silently; with its default options,
			// Unity's SendMessage logs an error when nothing receives the message.
			foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour mb && !mb.m_destroyed) Call(mb, method, arg, arg != null, true);
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			if (s_methods.TryGetValue((type, name, argc), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] found = t.GetMethods(All).Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1).ToArray();
				m = found.FirstOrDefault(x => x.GetParameters().Length == argc) ?? found.FirstOrDefault();
			}
			return s_methods[(type, name, argc)] = m;
		}

		internal static object Call(MonoBehaviour mb, string name, object arg, bool hasArg, bool startCoroutine)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, hasArg ? 1 : 0);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, CultureInfo.InvariantCulture);
				if (startCoroutine && r is IEnumerator e) StartCoroutine(mb, e);
				return r;
			}
			catch (Exception ex)
			{
				Exceptions.Add(ex);
				Debug.LogException(ex);
				return null;
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects.ToArray()) foreach (Component c in go.m_components) if (c is MonoBehaviour mb) l.Add(mb);
			return l;
		}

		internal static List<GameObject> Subtree(GameObject go)
		{
			List<GameObject> l = new List<GameObject> { go };
			for (int i = 0; i < l.Count; i++) foreach (Transform c in l[i].transform.m_children) l.Add(c.gameObject);
			return l;
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static Component Add(GameObject go, Type type, (string name, object value)[] fields)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			if (fields != null) foreach (var f in fields) SetField(c, f.name, f.value);
			if (c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
			return c;
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake", null, false, false); }
			if (mb.m_enabled && !mb.m_destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null, false, false);
		}

		static void Sleep(MonoBehaviour mb)
		{
			StopCoroutines(c => c.m_owner == mb);
			if (mb.m_awoken && mb.m_enabled) Call(mb, "OnDisable", null, false, false);
		}

		internal static void ChangeActive(GameObject go, Action change)
		{
			List<GameObject> tree = Subtree(go);
			bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < tree.Count; i++)
				if (!before[i] && tree[i].activeInHierarchy) foreach (Component c in tree[i].m_components.ToArray()) if (c is MonoBehaviour mb && !mb.m_destroyed) Wake(mb);
			for (int i = 0; i < tree.Count; i++)
				if (before[i] && !tree[i].activeInHierarchy) foreach (Component c in tree[i].m_components.ToArray()) if (c is MonoBehaviour mb && !mb.m_destroyed) Sleep(mb);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
				Call(mb, mb.m_enabled ? "OnEnable" : "OnDisable", null, false, false);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!Object.IsNull(obj)) s_toDestroy.Add((obj, Time.s_time + t));
		}

		internal static void DestroyNow(Object obj) => DestroyNow(new List<Object> { obj });

		// Every object of the batch hears OnDisable and OnDestroy before any of them is gone (a reset or a frame's end).
		static void DestroyNow(List<Object> objs)
		{
			objs = objs.Where(o => !Object.IsNull(o)).Distinct(ReferenceEqualityComparer.Instance).Cast<Object>().ToList();
			List<GameObject> tree = objs.OfType<GameObject>().SelectMany(Subtree).Distinct().ToList();
			List<MonoBehaviour> gone = tree.SelectMany(g => g.m_components).Concat(objs.OfType<Component>()).OfType<MonoBehaviour>().Distinct().ToList();
			foreach (MonoBehaviour mb in gone) if (mb.gameObject.activeInHierarchy) Sleep(mb);
			foreach (MonoBehaviour mb in gone) if (mb.m_awoken) Call(mb, "OnDestroy", null, false, false);
			foreach (Object obj in objs)
			{
				if (obj is GameObject go) go.transform.m_parent?.m_children.Remove(go.transform);
				else if (obj is Transform) Debug.LogError("Can't destroy Transform component. Destroy the GameObject instead.");
				else if (obj is Component comp) { comp.gameObject.m_components.Remove(comp); Kill(comp); }
				else obj.m_destroyed = true;
			}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_components) Kill(c);
				g.m_destroyed = true;
				s_objects.Remove(g);
			}
		}

		static void Kill(Component c)
		{
			c.m_destroyed = true;
			StopCoroutines(x => x.m_owner == c);
			s_invokes.RemoveAll(i => i.owner == c);
		}

		// ---- coroutines and invokes ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_routine = routine };
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines) if (match(c)) c.m_done = true;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.m_routine.MoveNext(); }
			catch (Exception ex) { Exceptions.Add(ex); Debug.LogException(ex); more = false; }
			if (!more || c.m_done) { c.m_done = true; return; }
			object y = c.m_routine.Current;
			c.m_frame = Time.frameCount;
			c.m_until = 0;
			c.m_wait = y;
			if (y is WaitForSeconds w) c.m_until = Time.s_time + w.m_seconds;
			else if (y is IEnumerator e && !(y is CustomYieldInstruction)) c.m_wait = StartCoroutine(c.m_owner, e);
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time) =>
			s_invokes.Add(new Invocation { owner = owner, name = name, due = Time.s_time + time });

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.CloneAsset();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component from && !(from is Transform)) CopyFields(from, p.Value, map, 0);
			Transform t = root.transform;
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
			if (parent != null) t.SetParent(parent, worldStays);
			if (root.activeInHierarchy)
				foreach (GameObject g in Subtree(root))
					if (g.activeInHierarchy) foreach (Component c in g.m_components.ToArray()) if (c is MonoBehaviour mb && !mb.m_destroyed) Wake(mb);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name) { tag = src.tag };
			go.m_activeSelf = src.m_activeSelf;
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = go;
				go.m_components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in st.m_children)
			{
				Transform ct = CloneTree(child.gameObject, map).transform;
				ct.m_parent = t;
				t.m_children.Add(ct);
			}
			return go;
		}

		// Unity copies the serialized fields: public or [SerializeField], of serializable types; the engine's own components copy their state.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly && t.Namespace == typeof(Object).Namespace;
				foreach (FieldInfo f in t.GetFields(All))
				{
					if (f.IsStatic || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly && !engine || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = CopyValue(f.GetValue(from), f.FieldType, map, depth, engine, out bool copied);
					if (copied) f.SetValue(to, v);
				}
			}
			if (from is Animation a) ((Animation)to).CopyClips(a);
		}

		// What Unity serializes: plain values, engine objects (by reference), [Serializable] classes, arrays and lists of those.
		static bool Serializable(Type t, bool engine) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || engine
			|| typeof(Object).IsAssignableFrom(t) || (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && t.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
			|| (t.IsArray || IsList(t)) && Serializable(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0], engine);
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, bool engine, out bool copied)
		{
			copied = depth < 7 && Serializable(type, engine);
			// A null field stays null in the clone; Unity's serializer does not keep null for its
			// own [Serializable] classes, arrays and lists, and gives the clone a new empty
			// instance instead.
			if (!copied || v == null || v is string || type.IsPrimitive || type.IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
			if (v is Array arr)
			{
				Type et = type.GetElementType();
				Array n = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) n.SetValue(CopyValue(arr.GetValue(i), et, map, depth, engine, out _), i);
				return n;
			}
			if (IsList(type))
			{
				Type et = type.GetGenericArguments()[0];
				IList n = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v) n.Add(CopyValue(e, et, map, depth, engine, out _));
				return n;
			}
			if (type.IsValueType || engine) return v;
			object copy = Activator.CreateInstance(type, true);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		// ---- fields ----

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, All) ?? t.GetField("<" + name + ">k__BackingField", All);
				if (f != null) return f;
			}
			throw new MissingFieldException(type.Name, name);
		}

		static object ConvertTo(object v, Type type)
		{
			if (v == null || type.IsInstanceOfType(v)) return v;
			if (v is IEnumerable items && !(v is string) && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				List<object> l = items.Cast<object>().Select(x => ConvertTo(x, et)).ToList();
				if (!type.IsArray) { IList list = (IList)Activator.CreateInstance(type); l.ForEach(x => list.Add(x)); return list; }
				Array a = Array.CreateInstance(et, l.Count);
				for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
				return a;
			}
			if (type.IsEnum) return v is string s ? Enum.Parse(type, s) : Enum.ToObject(type, v);
			return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
		}
	}

	public static class Time
	{
		internal static double s_time, s_unscaledTime;
		static float s_delta, s_unscaledDelta, s_scale = 1;
		static int s_frame;

		public static float deltaTime => s_delta;
		public static float unscaledDeltaTime => s_unscaledDelta;
		public static float time => (float)s_time;
		/// <summary>
		/// This advances only by the frame steps given to the host, not by wall-clock time as in
		/// Unity, so it stands still between steps.
		/// </summary>
		public static float realtimeSinceStartup => (float)s_unscaledTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime => (float)(Math.Floor(s_time / fixedDeltaTime + 1e-6) * fixedDeltaTime);
		public static int frameCount => s_frame;
		public static float timeScale { get { return s_scale; } set { s_scale = Math.Max(0, value); } }

		internal static void Advance(float dt)
		{
			s_frame++;
			s_unscaledDelta = dt;
			// The step is used as given, with no cap; Unity limits deltaTime to
			// Time.maximumDeltaTime, which is a third of a second by default.
			s_delta = dt * s_scale;
			s_time += s_delta;
			s_unscaledTime += dt;
		}

		internal static void Reset()
		{
			s_time = s_unscaledTime = 0;
			s_delta = s_unscaledDelta = 0;
			s_scale = 1;
			s_frame = 0;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; private set; }
		public static bool GetKey(KeyCode key) => s_held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		internal static void Press(KeyCode key, bool pressed)
		{
			if (pressed == s_held.Contains(key)) return;
			if (pressed) { s_held.Add(key); s_down.Add(key); } else { s_held.Remove(key); s_up.Add(key); }
		}
		internal static void SetPointer(Vector3 position, bool pressed) { mousePosition = position; Press(KeyCode.Mouse0, pressed); }
		internal static void EndFrame() { s_down.Clear(); s_up.Clear(); }
		internal static void Reset() { s_held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal bool m_done;
		internal object m_wait;
		internal int m_frame;
		internal double m_until;

		internal bool Ready()
		{
			if (Time.frameCount <= m_frame || Time.s_time < m_until) return false;
			switch (m_wait)
			{
				case Coroutine c: return c.m_done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default: return true;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	/// <summary>
	/// Coroutine.Ready treats this like yield null, so the coroutine resumes in the next frame's
	/// coroutine pass; Unity resumes it at the end of the same frame, after rendering.
	/// </summary>
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

}
