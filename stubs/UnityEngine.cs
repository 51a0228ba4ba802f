// Stand-in for the Unity engine: not Unity, only the members the game's scripts call and what the
// console host in example/ needs to run them. Engine.Frame is the player loop that Unity would run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Deferred to the end of the frame.
		/// </summary>
		public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);
		public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
		public static Object Instantiate(Object original) => ((GameObject)original).Clone();
		public override string ToString() => name;
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public readonly Transform transform;
		internal bool kept;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new RectTransform { gameObject = this };
			Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		/// <summary>
		/// A kept object is in Unity's DontDestroyOnLoad scene; any other is in the active one, since a
		/// load removes the rest.
		/// </summary>
		public SceneManagement.Scene scene => kept ? new SceneManagement.Scene { name = "DontDestroyOnLoad" } : SceneManagement.SceneManager.GetActiveScene();
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		/// <summary>
		/// Finds only active objects, oldest first.
		/// </summary>
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();

		internal GameObject Clone()
		{
			GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
			copy.transform.localScale = transform.localScale;
			copy.components.AddRange(components.Select(c => c.CopyTo(copy)));
			foreach (Transform child in transform.children)
				child.gameObject.Clone().transform.SetParent(copy.transform);
			return copy;
		}

		internal void Remove()
		{
			transform.SetParent(null);
			foreach (Transform child in transform.children.ToList())
				child.gameObject.Remove();
			Engine.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal Component CopyTo(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localScale = Vector3.one;
		public Transform parent { get; private set; }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform newParent)
		{
			parent?.children.Remove(this);
			parent = newParent;
			parent?.children.Add(this);
		}

		public void SetSiblingIndex(int index)
		{
			parent.children.Remove(this);
			parent.children.Insert(index, this);
		}
	}

	public class RectTransform : Transform
	{
		public Rect rect;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
	}

	public class Sprite : Object
	{
	}

	public record struct Rect(float x, float y, float width, float height);

	public record struct Vector2(float x, float y);

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 one => new Vector3(1, 1, 1);
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public static Color white => new Color(1, 1, 1, 1);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
	}

	/// <summary>
	/// Kept in memory only; a missing key gives 0.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) => ints.GetValueOrDefault(key);
		public static void SetInt(string key, int value) => ints[key] = value;
		public static void DeleteAll() => ints.Clear();
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }

		internal static void Advance(float seconds)
		{
			deltaTime = seconds * timeScale;
			time += deltaTime;
		}
	}

	public static class Application
	{
		public static event Action quitting;
		public static void Quit() => quitting?.Invoke();
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	/// <summary>
	/// One asset per path, so one path always gives the same object. The art is not here: each asset
	/// is a blank placeholder named by its path.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object, new()
		{
			if (!assets.TryGetValue(path, out Object asset))
				assets[path] = asset = new T { name = path };
			return (T)asset;
		}
	}

	public class WaitForSeconds
	{
		public readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	/// <summary>
	/// The player loop. One frame: Start once on each enabled script of an active object, then
	/// Update, then the coroutines whose wait has passed in scaled time, then the destroyed objects go.
	/// </summary>
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> destroyed = new List<GameObject>();
		static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

		public static void Frame(float seconds)
		{
			Time.Advance(seconds);
			List<MonoBehaviour> scripts = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components)
				.OfType<MonoBehaviour>().Where(s => s.enabled).ToList();
			foreach (MonoBehaviour script in scripts.Where(s => !s.started).ToList()) {
				script.started = true;
				Call(script, "Start");
			}
			foreach (MonoBehaviour script in scripts)
				Call(script, "Update");
			foreach (var r in routines.ToList()) {
				// A coroutine ends with its object.
				if (!objects.Contains(r.owner.gameObject))
					routines.Remove(r);
				else if (Time.time >= r.at) {
					routines.Remove(r);
					Resume(r.owner, r.routine);
				}
			}
			foreach (GameObject o in destroyed)
				o.Remove();
			destroyed.Clear();
		}

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		static void Call(MonoBehaviour script, string method) =>
			script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1;
	}

	public class Text : Behaviour
	{
		public string text = "";
	}

	/// <summary>
	/// onClick holds the handlers that pressing the button runs.
	/// </summary>
	public class Button : Behaviour
	{
		public Action onClick;
	}

	public class GridLayoutGroup : Behaviour
	{
		public Vector2 cellSize;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current = new EventSystem();
		public GameObject currentSelectedGameObject;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	/// <summary>
	/// scenes is the build list, set by the host: each scene's name and what creates its objects.
	/// </summary>
	public static class SceneManager
	{
		public static (string name, Action create)[] scenes;
		static int active;

		public static Scene GetActiveScene() => new Scene { name = scenes[active].name };
		public static void LoadScene(string sceneName) => LoadScene(Array.FindIndex(scenes, s => s.name == sceneName));

		public static void LoadScene(int sceneBuildIndex)
		{
			foreach (GameObject o in Engine.objects.Where(o => o.transform.parent == null && !o.kept).ToList())
				o.Remove();
			active = sceneBuildIndex;
			scenes[active].create();
		}
	}
}
