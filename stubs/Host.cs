// The host's part, which Unity itself plays around the scripts: the scene's objects, the frame loop,
// the physics step of circle triggers, coroutines and scene loading, and what a device would set
// (platform, joystick axes, mouse, what lies under the pointer). The example and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float deltaTime = .02f;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static bool mouseDown, pointerOverUI;
		// Builds the named scene as its scene file would: objects, components and inspector values.
		public static Action<string> sceneLoader;
		public static string scene, pendingScene;
		public static int frame;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();

		// An object that stays out of the scene (no frames, no physics) until it is copied.
		public static GameObject Prefab(string name)
		{
			var prefab = new GameObject(name);
			objects.Remove(prefab);
			prefab.inScene = false;
			return prefab;
		}

		public static void LoadScene(string name)
		{
			objects.ForEach(o => o.inScene = false);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			touching.Clear();
			scene = name;
			pendingScene = null;
			sceneLoader(name);
		}

		public static void LoadPendingScene()
		{
			if (pendingScene != null)
				LoadScene(pendingScene);
		}

		public static void Frame()
		{
			frame++;
			foreach (var b in Live())
				if (!b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
			foreach (var b in Live())
				if (b.started)
					Call(b, "FixedUpdate");
			Physics();
			foreach (var b in Live())
				if (b.started)
					Call(b, "Update");
			foreach (var c in coroutines.ToArray())
				if (coroutines.Contains(c) && frame >= c.wakeFrame)
				{
					if (c.owner.gameObject.activeInHierarchy)
						Step(c);
					else
						coroutines.Remove(c);
				}
			LoadPendingScene();
		}

		static MonoBehaviour[] Live() => behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToArray();

		static void Physics()
		{
			foreach (var o in objects.ToArray())
				if (o.activeInHierarchy && o.GetComponent<Rigidbody2D>() is Rigidbody2D body && !body.sleeping)
					o.transform.position += (Vector3)body.velocity * deltaTime;
			var circles = objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<CircleCollider2D>()).Where(c => c != null && c.enabled).ToList();
			for (int i = 0; i < circles.Count; i++)
				for (int j = i + 1; j < circles.Count; j++)
				{
					var a = circles[i];
					var b = circles[j];
					var d = a.transform.position - b.transform.position;
					bool now = d.x * d.x + d.y * d.y < (a.radius + b.radius) * (a.radius + b.radius);
					bool was = now ? !touching.Add((a, b)) : touching.Remove((a, b));
					string message = now ? (was ? "OnTriggerStay2D" : "OnTriggerEnter2D") : (was ? "OnTriggerExit2D" : null);
					if (message != null)
					{
						Send(a.gameObject, message, b);
						Send(b.gameObject, message, a);
					}
				}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.routine.MoveNext())
				c.wakeFrame = frame + (c.routine.Current is WaitForSeconds w ? (int)Math.Round(w.seconds / deltaTime) : 1);
			else
				coroutines.Remove(c);
		}

		internal static T Find<T>() where T : Component => objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

		internal static MethodInfo Method(MonoBehaviour b, string name)
		{
			for (var t = b.GetType(); t != null; t = t.BaseType)
				if (t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is MethodInfo m)
					return m;
			return null;
		}

		// Calls a message by name, public or private, as Unity does; an exception is logged as an error.
		internal static bool Call(MonoBehaviour b, string name, object value = null)
		{
			var m = Method(b, name);
			try
			{
				m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			return m != null;
		}

		internal static bool Send(GameObject o, string name, object value)
		{
			bool received = false;
			foreach (var b in o.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToArray())
				received |= Call(b, name, value);
			return received;
		}
	}
}
