// Stand-in for the Unity engine's player loop: scenes, lifecycle, coroutines, Invoke, deferred Destroy, callbacks.
// Stand-in-only API for the host and the tests: Post, Step, Reset, RegisterScene, Broadcast, Click, Errors.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		private static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
		private static readonly List<Object> destroyQueue = new List<Object>();
		private static ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly Dictionary<Tuple<Type, string>, MethodInfo> methodCache = new Dictionary<Tuple<Type, string>, MethodInfo>();
		private static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
		private static string pendingScene;
		private static bool building;

		/// <summary>Exceptions thrown by game code during frames (logged as Unity does, and kept here).</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static string ActiveSceneName { get; private set; } = "";
		public static int FrameCount { get; private set; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Runs the action on the main thread at the start of the next frame (thread-safe).</summary>
		public static void Post(Action a) { posted.Enqueue(a); }

		/// <summary>Calls a method by name on every active MonoBehaviour on a later frame.</summary>
		public static void Broadcast(string method, params object[] args) { Post(() => SendToAll(method, args)); }

		public static void SendToAll(string method, params object[] args)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.destroyed || !mb.awoken || !mb.gameObject.activeInHierarchy) continue;
				MethodInfo m = FindMethod(mb.GetType(), method);
				if (m != null && m.GetParameters().Length == args.Length) Call(mb, m, args);
			}
		}

		/// <summary>Drops every object and pending work; scene registrations stay.</summary>
		public static void Reset()
		{
			foreach (GameObject g in roots.ToArray()) Kill(g, false);
			roots.Clear(); kept.Clear(); behaviours.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			posted = new ConcurrentQueue<Action>();
			Errors.Clear();
			pendingScene = null;
			ActiveSceneName = "";
			FrameCount = 0;
			Time.reset();
			Resources.clearCache();
			PhotonServer.reset();
		}

		/// <summary>Runs one frame of dt seconds.</summary>
		public static void Step(float dt)
		{
			FrameCount++;
			Time.advance(dt);
			int n = posted.Count;
			for (int i = 0; i < n && posted.TryDequeue(out Action a); i++) Guard(a);
			foreach (MonoBehaviour mb in pendingStart.ToArray()) {
				if (mb.destroyed) { pendingStart.Remove(mb); continue; }
				if (!mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				RunStart(mb);
			}
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.destroyed || !mb.started || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				// Update is the only per-frame message a frame calls here. Unity also calls
				// FixedUpdate and LateUpdate, which no frame here runs.
				MethodInfo m = FindMethod(mb.GetType(), "Update");
				if (m != null) Call(mb, m, null);
			}
			foreach (Coroutine co in coroutines.ToArray()) Advance(co);
			coroutines.RemoveAll(c => c.done);
			foreach (var inv in invokes.ToArray()) {
				if (inv.Item3 > Time.time) continue;
				invokes.Remove(inv);
				if (inv.Item1.destroyed || !inv.Item1.gameObject.activeInHierarchy) continue;
				MethodInfo m = FindMethod(inv.Item1.GetType(), inv.Item2);
				if (m != null) Call(inv.Item1, m, null);
			}
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			if (pendingScene != null) {
				string s = pendingScene;
				pendingScene = null;
				BuildScene(s);
			}
		}

		private static void RunStart(MonoBehaviour mb)
		{
			pendingStart.Remove(mb);
			mb.started = true;
			MethodInfo m = FindMethod(mb.GetType(), "Start");
			if (m != null) {
				object r = Call(mb, m, null);
				if (r is IEnumerator e) StartCoroutine(mb, e);
			}
		}

		// a click reaches an object that has been on screen: its components have started
		private static void EnsureStarted(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.started && !mb.destroyed && mb.enabled) RunStart(mb);
		}

		/// <summary>Stand-in only: builds a registered scene now, dropping the current one.</summary>
		public static void BuildScene(string name)
		{
			foreach (GameObject g in roots.ToArray()) if (!kept.Contains(g)) { roots.Remove(g); Kill(g, true); }
			kept.RemoveWhere(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.owner.destroyed);
			invokes.RemoveAll(i => i.Item1.destroyed);
			ActiveSceneName = name;
			Action build;
			if (!scenes.TryGetValue(name, out build)) {
				Debug.Log("Scene '" + name + "' is not registered: empty scene");
				return;
			}
			building = true;
			try { build(); } finally { building = false; }
			foreach (GameObject g in roots.ToArray()) OnActivated(g);
		}

		internal static void RequestLoad(string name) { pendingScene = name; }
		internal static void Keep(GameObject g) { kept.Add(g); }

		/// <summary>A UI click as Unity's EventSystem does it: the Button's listeners, else the handler wired in the
		/// prefab, i.e. a public parameterless OnClick()/onClick() of its components, or the one named "Type.Method".</summary>
		public static bool Click(GameObject go, string handler = null)
		{
			UI.Button b = go.components.OfType<UI.Button>().FirstOrDefault();
			if (b != null && (!b.enabled || !b.interactable)) { Debug.Log("click: " + go.name + " is not interactable"); return false; }
			if (handler != null) {
				string[] p = handler.Split('.');
				Type t = FindType(p[0]);
				Component c = t == null ? null : go.GetComponent(t);
				// a button wired to another object's component
				if (c == null && t != null) c = behaviours.FirstOrDefault(x => t.IsInstanceOfType(x) && !x.destroyed && x.gameObject.activeInHierarchy);
				MethodInfo m = c == null ? null : FindMethod(c.GetType(), p[1]);
				if (m == null) { Debug.Log("click: no " + handler + " for " + go.name); return false; }
				EnsureStarted(c.gameObject);
				Call(c, m, m.GetParameters().Length == 0 ? null : new object[m.GetParameters().Length]);
				return true;
			}
			if (b != null && b.onClick.Count > 0) { Guard(() => b.onClick.Invoke()); return true; }
			bool done = false;
			EnsureStarted(go);
			foreach (Component c in go.components.ToArray()) {
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = c.GetType().GetMethod("OnClick", Type.EmptyTypes) ?? c.GetType().GetMethod("onClick", Type.EmptyTypes);
				if (m != null && m.IsPublic) { Call(c, m, null); done = true; }
			}
			if (!done) Debug.Log("click: nothing handles a click on " + go.name);
			return done;
		}

		public static Type FindType(string name)
		{
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t;
				try { t = asm.GetTypes().FirstOrDefault(x => x.Name == name || x.FullName == name); } catch (ReflectionTypeLoadException) { continue; }
				if (t != null) return t;
			}
			return null;
		}

		// ---- tree ----
		internal static void AddRoot(GameObject g) { if (!roots.Contains(g)) roots.Add(g); }
		internal static void RemoveRoot(GameObject g) { roots.Remove(g); }

		public static IEnumerable<GameObject> AllSceneObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Collect(r.transform, list);
			return list;
		}
		private static void Collect(Transform t, List<GameObject> list)
		{
			if (t.destroyed) return;
			list.Add(t.gameObject);
			foreach (Transform c in t.children.ToArray()) Collect(c, list);
		}

		/// <summary>GameObject.Find by name or path; stand-in only: includeInactive finds inactive objects too.</summary>
		public static GameObject Find(string name, bool includeInactive = false)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject g in AllSceneObjects()) {
				if (g.name != parts[parts.Length - 1] || (!includeInactive && !g.activeInHierarchy)) continue;
				Transform t = g.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--) {
					t = t.parent;
					ok = t != null && t.name == parts[i];
				}
				if (ok && (!rooted || t.parent == null)) return g;
			}
			return null;
		}

		// ---- lifecycle ----
		internal static void OnComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.gameObject.isAsset) return;
			if (!behaviours.Contains(mb)) behaviours.Add(mb);
			if (!building && c.gameObject.activeInHierarchy) Awake(mb);
		}

		/// <summary>
		/// Activation only runs Awake here. OnEnable and OnDisable are never called, unlike Unity,
		/// which calls OnEnable whenever an enabled behaviour's object becomes active.
		/// </summary>
		internal static void OnActivated(GameObject g)
		{
			if (building || g.isAsset || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (!behaviours.Contains(mb)) behaviours.Add(mb);
				if (!mb.awoken) Awake(mb);
			}
			foreach (Transform t in g.transform.children.ToArray()) OnActivated(t.gameObject);
		}

		private static void Awake(MonoBehaviour mb)
		{
			mb.awoken = true;
			pendingStart.Add(mb);
			MethodInfo m = FindMethod(mb.GetType(), "Awake");
			if (m != null) Call(mb, m, null);
		}

		internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			if (o is GameObject g) {
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				roots.Remove(g);
				Kill(g, true);
			} else if (o is Component c && !(c is Transform)) {
				c.gameObject.components.Remove(c);
				KillComponent(c, true);
			} else {
				// A Transform reaches this branch and is only flagged destroyed. Unity refuses to
				// destroy a Transform and logs an error telling to destroy its GameObject instead.
				o.destroyed = true;
			}
		}

		private static void Kill(GameObject g, bool notify)
		{
			foreach (Transform t in g.transform.children.ToArray()) Kill(t.gameObject, notify);
			foreach (Component c in g.components.ToArray()) KillComponent(c, notify);
			g.destroyed = true;
		}

		private static void KillComponent(Component c, bool notify)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (notify && mb != null && mb.awoken && !mb.destroyed) {
				MethodInfo m = FindMethod(mb.GetType(), "OnDestroy");
				if (m != null) Call(mb, m, null);
			}
			c.destroyed = true;
			if (mb != null) behaviours.Remove(mb);
		}

		// ---- coroutines and Invoke ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			if (routine == null) { co.done = true; return co; }
			if (owner.gameObject != null && !owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co, true);
			return co;
		}

		private static void Advance(Coroutine co) { Advance(co, false); }
		private static void Advance(Coroutine co, bool run)
		{
			if (co.done) return;
			MonoBehaviour o = co.owner;
			if (o.destroyed || (o.gameObject != null && (o.gameObject.destroyed || !o.gameObject.activeInHierarchy))) { co.done = true; return; }
			while (true) {
				if (co.stack.Count == 0) { co.done = true; return; }
				if (!run) {
					if (FrameCount <= co.yieldFrame) return;
					object w = co.waiting;
					if (w is WaitForSeconds && Time.time < co.waitUntil) return;
					if (w is Coroutine other && !other.done) return;
					if (w is CustomYieldInstruction cy) {
						bool keep;
						try { keep = cy.keepWaiting; } catch (Exception e) { Report(e); co.done = true; return; }
						if (keep) return;
					}
				}
				run = false;
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); } catch (Exception e) { Report(e); co.done = true; return; }
				if (!more) { co.stack.Pop(); run = true; continue; }
				object cur = top.Current;
				if (cur is IEnumerator inner && !(cur is CustomYieldInstruction)) { co.stack.Push(inner); run = true; continue; }
				// Any yielded value other than WaitForSeconds, a Coroutine or a
				// CustomYieldInstruction resumes on the next frame here. In Unity,
				// WaitForEndOfFrame resumes later in the same frame, and WaitForFixedUpdate
				// resumes after the next physics step.
				co.waiting = cur;
				co.yieldFrame = FrameCount;
				if (cur is WaitForSeconds ws) co.waitUntil = Time.time + ws.seconds;
				return;
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time)
		{
			invokes.Add(Tuple.Create(mb, method, Time.time + time));
		}

		// ---- reflection helpers ----
		internal static MethodInfo FindMethod(Type t, string name)
		{
			var key = Tuple.Create(t, name);
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (Type x = t; x != null && m == null; x = x.BaseType)
				m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(mi => mi.Name == name);
			methodCache[key] = m;
			return m;
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (Exception e) { Report(e); }
			return null;
		}

		internal static void Guard(Action a)
		{
			try { a(); } catch (TargetInvocationException e) { Report(e.InnerException); } catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
