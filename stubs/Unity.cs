// Stand-in for the Unity engine (UnityEngine and its SceneManagement, UI, EventSystems): objects, components and
// their messages by name, the frame loop that the example drives, scenes that it builds in code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class SerializeField : Attribute { }

	public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }

	public class Object
	{
		public static GameObject Instantiate(GameObject original, Transform parent) =>
			Instantiate(original, original.transform.position, original.transform.rotation, parent);

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
		{
			var copy = Engine.Copy(original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.transform.SetParent(parent);
			Engine.Refresh(copy, true);
			return copy;
		}

		public static void Destroy(GameObject obj) => Engine.destroyed.Add(obj);

		public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

		public static T[] FindObjectsOfType<T>() =>
			GameObject.world.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awake, enabled, started;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		internal Component Clone() => (Component)MemberwiseClone();
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext()) Engine.coroutines.Add((this, routine));
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> world = new();
		internal readonly List<Component> components = new();
		internal bool live, kept;
		public string name, tag = "Untagged";
		public readonly Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public void SetActive(bool value)
		{
			activeSelf = value;
			Engine.Refresh(this);
		}

		/// <summary>
		/// Inactive objects that are still in the world can be found here, whereas Unity returns
		/// only active ones. A tag that nothing carries gives null here, while Unity throws for a
		/// tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => world.FirstOrDefault(g => g.tag == tag);
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new();
		public Vector3 position;
		public Quaternion rotation;
		public Transform parent { get; private set; }
		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 forward => rotation * Vector3.forward;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform newParent)
		{
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 1E-05f ? this * (1 / magnitude) : default;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	// Its Euler angles: turns about z, then x, then y.
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			var angles = rotation.eulerAngles;
			(point.x, point.y) = Turn(point.x, point.y, angles.z);
			(point.y, point.z) = Turn(point.y, point.z, angles.x);
			(point.z, point.x) = Turn(point.z, point.x, angles.y);
			return point;
		}

		static (float, float) Turn(float a, float b, float degrees)
		{
			float cos = MathF.Cos(degrees * Mathf.Deg2Rad), sin = MathF.Sin(degrees * Mathf.Deg2Rad);
			return (a * cos - b * sin, a * sin + b * cos);
		}
	}

	public static class Mathf
	{
		public const float Rad2Deg = 180 / MathF.PI, Deg2Rad = MathF.PI / 180;

		public static float Atan2(float y, float x) => MathF.Atan2(y, x);

		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

		// A critically damped spring, the short way round.
		public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
		{
			// Unlike Unity, there is no speed limit and no guard against passing the target, and
			// the decay uses an exact exponential.
			float omega = 2 / smoothTime, deltaTime = Time.deltaTime;
			float toTarget = ((target - current) % 360 + 540) % 360 - 180;
			float step = (currentVelocity - omega * toTarget) * deltaTime;
			float decay = MathF.Exp(-omega * deltaTime);
			currentVelocity = (currentVelocity - omega * step) * decay;
			return current + toTarget + (step - toTarget) * decay;
		}
	}

	public static class Time { public static float deltaTime, time; }

	public enum KeyCode { Return }

	// Set by the example: keys and buttons down this frame, axes held.
	public static class Input
	{
		public static readonly HashSet<KeyCode> keysDown = new();
		public static readonly HashSet<int> mouseButtonsDown = new();
		public static readonly Dictionary<string, float> axes = new();
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetMouseButtonDown(int button) => mouseButtonsDown.Contains(button);
		public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		/// <summary>
		/// The context is ignored here, while Unity uses it to highlight the object in the console.
		/// </summary>
		public static void LogError(object message, Object context) => Console.WriteLine("Error: " + message);
	}

	/// <summary>
	/// Holds no channels here, unlike Unity's r, g, b and a bytes.
	/// </summary>
	public struct Color32 { }

	public class AsyncOperation
	{
		public event Action<AsyncOperation> completed;
		internal void Complete() => completed?.Invoke(this);
	}

	public abstract class CustomYieldInstruction { public abstract bool keepWaiting { get; } }

	public class WaitForSeconds : CustomYieldInstruction
	{
		readonly float end;
		public WaitForSeconds(float seconds) => end = Time.time + seconds;
		public override bool keepWaiting => Time.time < end;
	}

	public class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
		public override bool keepWaiting => !predicate();
	}

	public static class GUIUtility { public static string systemCopyBuffer; }

	public class TextEditor
	{
		string selection;
		public string text;
		public void SelectAll() => selection = text;
		public void Copy() => GUIUtility.systemCopyBuffer = selection;
	}

	public class CharacterController : Component
	{
		public bool isGrounded;

		// The ground is the plane y = 0.
		public void Move(Vector3 motion)
		{
			var position = transform.position + motion;
			isGrounded = position.y <= 0;
			if (isGrounded) position.y = 0;
			transform.position = position;
		}
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// Only velocity is added each frame, with no gravity or collision, unlike Unity, where a
		/// Rigidbody falls under gravity by default and moves in the physics step.
		/// </summary>
		public Vector3 velocity;

		// Moved each frame.
		void Update() => transform.position += velocity * Time.deltaTime;
	}

	// What the example plays of the engine: frames and quitting.
	public static class Engine
	{
		internal static readonly List<GameObject> destroyed = new();
		internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new();

		// An object and its children enter the world or leave it, or follow their active flags.
		internal static void Refresh(GameObject gameObject, bool? live = null)
		{
			if (live != null)
			{
				gameObject.live = live.Value;
				GameObject.world.Remove(gameObject);
				if (gameObject.live) GameObject.world.Add(gameObject);
			}
			bool enabled = gameObject.live && gameObject.activeInHierarchy;
			foreach (var component in gameObject.components.ToList())
			{
				if (enabled && !component.awake)
				{
					component.awake = true;
					Send(component, "Awake");
				}
				if (enabled == component.enabled) continue;
				component.enabled = enabled;
				Send(component, enabled ? "OnEnable" : "OnDisable");
			}
			foreach (var child in gameObject.transform.children.ToList()) Refresh(child.gameObject, live);
		}

		static void Send(Component component, string message) =>
			component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);

		static List<Component> Enabled() => GameObject.world.SelectMany(g => g.components).Where(c => c.enabled).ToList();

		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			SceneManager.LoadPending();
			foreach (var component in Enabled().Where(c => !c.started).ToList())
			{
				component.started = true;
				Send(component, "Start");
			}
			foreach (var component in Enabled().Where(c => c.started))
			{
				if (component.enabled) Send(component, "Update");
			}
			foreach (var coroutine in coroutines.ToList())
			{
				if (coroutine.routine.Current is CustomYieldInstruction { keepWaiting: true } && coroutine.owner.enabled) continue;
				if (!coroutine.owner.enabled || !coroutine.routine.MoveNext()) coroutines.Remove(coroutine);
			}
			Input.keysDown.Clear();
			Input.mouseButtonsDown.Clear();
			foreach (var gameObject in destroyed.ToList())
			{
				// Only OnDisable is sent on the way out; Unity also sends OnDestroy to the
				// components of a destroyed object.
				Refresh(gameObject, false);
				gameObject.transform.SetParent(null);
			}
			destroyed.Clear();
		}

		public static void Quit()
		{
			foreach (var component in Enabled()) Send(component, "OnApplicationQuit");
		}

		// A copy out of the world; references inside the original point at their copies.
		internal static GameObject Copy(GameObject original, Dictionary<object, object> copies = null)
		{
			var copy = new GameObject(original.name) { tag = original.tag };
			bool outermost = copies == null;
			copies ??= new();
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			copy.SetActive(original.activeSelf);
			copy.transform.position = original.transform.position;
			copy.transform.rotation = original.transform.rotation;
			// Components are copied field by field, so a list or array field is shared by original
			// and copy, and private fields that Unity would not serialize are copied too. Unity
			// instead gives the copy its own serialized copy of each field and defaults for the
			// rest.
			copy.components.AddRange(original.components.Skip(1).Select(c => (Component)(copies[c] = c.Clone())));
			foreach (var child in original.transform.children) Copy(child.gameObject, copies).transform.SetParent(copy.transform);
			if (!outermost) return copy;
			foreach (var component in copies.Values.OfType<Component>())
			{
				foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (field.GetValue(component) is { } value && copies.TryGetValue(value, out var mapped)) field.SetValue(component, mapped);
				}
			}
			return copy;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		public int buildIndex;
		public string name;
	}

	public static class SceneManager
	{
		// The example's scenes: names and the code that builds their roots.
		public static readonly List<(string name, Func<GameObject[]> build)> buildList = new();
		static Scene active;
		static (int index, AsyncOperation operation)? pending;

		public static Scene GetActiveScene() => active;

		public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

		public static void LoadScene(int sceneBuildIndex) => pending = (sceneBuildIndex, new AsyncOperation());

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			LoadScene(buildList.FindIndex(scene => scene.name == sceneName));
			return pending.Value.operation;
		}

		// Between frames: all that DontDestroyOnLoad did not keep goes.
		internal static void LoadPending()
		{
			if (pending is not { } load) return;
			pending = null;
			foreach (var root in GameObject.world.Where(g => g.transform.parent == null && !g.kept).ToList()) Engine.Refresh(root, false);
			active = new Scene { buildIndex = load.index, name = buildList[load.index].name };
			foreach (var root in buildList[load.index].build()) Engine.Refresh(root, true);
			load.operation.Complete();
		}
	}
}

namespace UnityEngine.UI
{
	public class Slider : MonoBehaviour { public float value; }

	public class Scrollbar : MonoBehaviour { public float value; }

	public class Button : MonoBehaviour
	{
		public bool interactable = true;
		public Action onClick;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current = new EventSystem();
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
	}
}
