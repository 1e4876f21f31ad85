// Plain stand-in of Unity's objects, components, UI and events: only what the scripts, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// In Unity the copy's name gets "(Clone)" appended, and the whole child hierarchy is
		/// copied. Here the name is kept, children are not copied, and copied fields still point to
		/// the source's objects.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var source = original as GameObject ?? (original as Component).gameObject;
			var copy = new GameObject(source.name);
			foreach (var c in source.components)
				copy.Add(c.Copy());
			copy.transform.position = position;
			return original is GameObject ? copy as T : copy.components[source.components.IndexOf(original as Component)] as T;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool inScene = true;
		public bool activeSelf { get; private set; } = true;
		public Transform transform => (Transform)components[0];
		public bool activeInHierarchy => activeSelf && inScene && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name)
		{
			this.name = name;
			Add(new Transform());
			Host.objects.Add(this);
		}

		public static GameObject Find(string name) => Host.objects.Find(o => o.name == name && o.activeInHierarchy);
		/// <summary>
		/// In this stub only the flag changes. Unity would also call Awake on a first activation,
		/// and OnEnable or OnDisable. Here a behaviour added to an inactive object never gets
		/// Awake.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() where T : class => components.Find(c => c is T) as T;
		public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

		// A Transform added replaces the object's own, as a RectTransform does in Unity.
		internal Component Add(Component c)
		{
			c.gameObject = this;
			if (c is Transform && components.Count > 0)
				components[0] = c;
			else
				components.Add(c);
			if (c is MonoBehaviour b && inScene)
			{
				Host.behaviours.Add(b);
				if (activeInHierarchy)
					Host.Call(b, "Awake");
			}
			return c;
		}

		public void SendMessage(string methodName, object value = null)
		{
			if (!Host.Send(this, methodName, value))
				Debug.LogError($"SendMessage {methodName}({value}) has no receiver");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
		internal Component Copy() => (Component)MemberwiseClone();
	}

	public class Transform : Component
	{
		public Vector3 position, localScale = new Vector3(1, 1, 1);
		public Transform parent;
	}

	public class RectTransform : Transform
	{
		public Vector2 pivot, offsetMin, offsetMax;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => Host.StartCoroutine(this, (IEnumerator)Host.Method(this, methodName).Invoke(this, null), methodName);
		public void StopCoroutine(IEnumerator routine) => Host.coroutines.RemoveAll(c => c.routine == routine);
		public void StopCoroutine(string methodName) => Host.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal int wakeFrame;
	}

	public class ScriptableObject : Object { }
	public class Texture : Object { }
	public class Sprite : Object { public Rect rect; }
	public class Animator : Behaviour { }
	public class Collider2D : Behaviour { }
	public class CircleCollider2D : Collider2D { public float radius = .5f; }
	public class Collision2D { public GameObject gameObject; }
	public enum CollisionDetectionMode2D { Discrete, Continuous }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		/// <summary>
		/// Unity returns the first enabled camera tagged MainCamera. This stub returns the first
		/// active Camera of any tag.
		/// </summary>
		public static Camera main => Host.Find<Camera>();
	}

	public class Canvas : Behaviour
	{
		public float planeDistance;
		public int sortingOrder;
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Rigidbody2D : Component
	{
		Vector2 v;
		internal bool sleeping;
		public bool isKinematic;
		public CollisionDetectionMode2D collisionDetectionMode;
		public Vector2 velocity { get => v; set { v = value; sleeping = false; } }
		public void Sleep() => sleeping = true;
	}

	public class AudioClip : Object
	{
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
	}

	// A plain sound device: playing a clip logs its name.
	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) => Debug.Log("PlayOneShot " + clip.name);
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = new Color(1, 1, 1, 1);
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Image : Graphic { }
	public class Text : Graphic { }
	public class Button : MonoBehaviour { public Events.UnityEvent onClick = new Events.UnityEvent(); }
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current => Host.Find<EventSystem>();
		public bool IsPointerOverGameObject() => Host.pointerOverUI;
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		List<Action> calls = new List<Action>();
		public void AddListener(Action call) => calls.Add(call);
		public void Invoke() => calls.ForEach(c => c());
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		List<Action<T0>> calls = new List<Action<T0>>();
		public void Invoke(T0 arg) => calls.ForEach(c => c(arg));
	}
}
