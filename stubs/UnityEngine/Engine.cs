// Stand-in for the Unity engine: time, input, the application, saved preferences, resources, the
// web request, and plain components (camera, colliders, particles, audio) that keep state and draw
// or simulate nothing. The pointing device says which collider is under it (Physics.pointed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	public static class Time
	{
		/// <summary>
		/// Writable fields here, where Unity's time, deltaTime and frameCount are read-only.
		/// </summary>
		public static float time, deltaTime;
		public static float timeScale = 1f;
		public static int frameCount;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	// The phone has no mouse: only touches, which the console's spin command makes.
	public static class Input
	{
		internal static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static Vector3 mousePosition { get { return touches.Length > 0 ? (Vector3)touches[0].position : Vector3.zero; } }
		/// <summary>
		/// The button number is ignored: every button reads the first touch.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return touches.Length > 0 && touches[0].phase == TouchPhase.Began; }
		public static bool GetMouseButton(int button) { return touches.Length > 0 && touches[0].phase != TouchPhase.Ended; }
		public static bool GetMouseButtonUp(int button) { return touches.Length > 0 && touches[0].phase == TouchPhase.Ended; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}
	public static class Physics
	{
		internal static Collider pointed;
		// True when the collider under the pointing device is there to be hit.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			// The ray and maxDistance are ignored: the hit is whatever Physics.pointed holds,
			// where Unity tests colliders along the ray.
			hit = new RaycastHit();
			if (!pointed || !pointed.enabled || !pointed.gameObject.activeInHierarchy) return false;
			hit.collider = pointed;
			return true;
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get {
				GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault();
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
		// No geometry: screen x and y are world x and y.
		public Vector3 WorldToScreenPoint(Vector3 position) { return new Vector3(position.x, position.y, 0f); }
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(position, Vector3.forward); }
	}

	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { }
	/// <summary>
	/// Starts true here, where a new Unity Rigidbody is not kinematic.
	/// </summary>
	public class Rigidbody : Component { public bool isKinematic = true; }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Emit does nothing here.
		/// </summary>
		public void Emit(int count) { }
	}

	public class AudioClip : Object { }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float startAt = float.MaxValue;
		/// <summary>
		/// No clip length is known, so this stays true until Stop, where Unity's turns false when
		/// the clip ends.
		/// </summary>
		public bool isPlaying { get { return Time.time >= startAt; } }
		public void Play() { startAt = Time.time; }
		public void PlayDelayed(float delay) { startAt = Time.time + delay; }
		public void Stop() { startAt = float.MaxValue; }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	// The game's Resources folder ships beside the program; prefabs come from Scenes.txt.
	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		public static Object Load(string path)
		{
			if (cache.ContainsKey(path)) return cache[path];
			Object found = Scenes.Prefab(path);
			if (found == null) {
				string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
				if (file == null) return null;
				// Only .png becomes a texture, and one with no pixels; a .jpg, which Unity loads
				// as a texture, becomes a TextAsset.
				if (file.EndsWith(".png")) found = new Texture2D();
				else found = new TextAsset { text = File.ReadAllText(file), bytes = File.ReadAllBytes(file) };
				found.name = Path.GetFileName(path);
			}
			return cache[path] = found;
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static string persistentDataPath { get; internal set; }
		/// <summary>
		/// Fixed answers: never the editor, always a local network.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		internal static bool quitting;
		// The scene is changed at the end of the frame.
		public static void LoadLevel(string name)
		{
			if (!Scenes.IsScene(name)) throw new Exception("no scene " + name);
			Player.pendingLevel = name;
		}
		public static void Quit() { quitting = true; Player.Print("Application.Quit"); }
	}

	// Kept in a file in the data folder, written on each change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string File_ { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(File_)) return;
			foreach (string line in File.ReadAllLines(File_)) {
				string[] kv = line.Split(new[] { '\t' }, 2);
				values[kv[0]] = kv[1];
			}
		}
		public static void Save() { File.WriteAllLines(File_, values.Select(kv => kv.Key + "\t" + kv.Value)); }

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return values.ContainsKey(key) && int.TryParse(values[key], out v) ? v : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "") { return values.ContainsKey(key) ? values[key] : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		/// <summary>
		/// Each set writes the file at once, where Unity writes on Save or on quit.
		/// </summary>
		public static void SetString(string key, string value) { values[key] = value; Save(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Player.Log("[log] " + message); }
	}

	// A real HTTP GET, finished when made, so the frame that yields it resumes on the next one.
	public class WWW
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }

		public WWW(string url)
		{
			try {
				// Blocks the caller for up to the 10-second timeout, where Unity's WWW loads in
				// the background.
				using (HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Get, url))) {
					bytes = response.Content.ReadAsByteArrayAsync().Result;
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.GetBaseException().Message;
			}
		}
	}
}
