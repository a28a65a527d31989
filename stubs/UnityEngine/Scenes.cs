// Stand-in for the Unity engine's scene and prefab files, which are not written: Scenes.txt says, per
// scene and per prefab, which objects carry which scripts, under which names and tags, what is inactive
// at load and what the serialized fields hold. A serialized field the table leaves unset gets the
// child named after it (made if missing), as the scene's author would have wired it.
//
// Scenes.txt: "scene NAME" or "prefab NAME" opens a section; then a line per object:
//   Path/From/Root [Component ...] [tag:TAG] [off] [field=ref,ref,...]
// where "{A,B}" in the path makes the line stand for each of A and B.
// A ref is a path from the object ("/Root/Path" from the scene's root), "*N" for N children named
// field0 to fieldN-1, or a number or word for a plain field; "field=" leaves the field empty.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scenes
	{
		static Dictionary<string, List<string>> sections;
		static Dictionary<string, Type> types = typeof(Scenes).Assembly.GetTypes().GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
		const BindingFlags fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static Dictionary<string, List<string>> Sections()
		{
			if (sections != null) return sections;
			sections = new Dictionary<string, List<string>>();
			List<string> current = null;
			foreach (string raw in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Scenes.txt"))) {
				string line = raw.Split('#')[0].Trim();
				if (line.Length == 0) continue;
				if (line.StartsWith("scene ") || line.StartsWith("prefab ")) sections[line] = current = new List<string>();
				else current.Add(line);
			}
			return sections;
		}

		public static bool IsScene(string name) { return Sections().ContainsKey("scene " + name); }

		public static void Build(string name)
		{
			if (!IsScene(name)) throw new Exception("no scene " + name);
			Player.building = true;
			try {
				Make(Sections()["scene " + name]);
			} finally {
				Player.building = false;
			}
		}

		public static GameObject Prefab(string name)
		{
			List<string> lines;
			if (!Sections().TryGetValue("prefab " + name, out lines)) return null;
			Player.building = Player.buildingPrefab = true;
			try {
				return Make(lines);
			} finally {
				Player.building = Player.buildingPrefab = false;
			}
		}

		static GameObject Make(List<string> lines)
		{
			var made = new List<GameObject>();
			var fields = new List<KeyValuePair<GameObject, string>>();
			foreach (string line in lines) {
				string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string path in Expand(words[0])) {
					GameObject go = At(made, null, path);
					foreach (string w in words.Skip(1)) {
						if (w == "off") go.SetActive(false);
						else if (w.StartsWith("tag:")) go.tag = w.Substring(4);
						else if (w.Contains("=")) fields.Add(new KeyValuePair<GameObject, string>(go, w));
						else if (go.GetComponent(Type(w)) == null) go.AddComponent(Type(w));
					}
				}
			}
			foreach (var f in fields) {
				string[] kv = f.Value.Split(new[] { '=' }, 2);
				if (kv[1].Length == 0) continue;
				Component owner = f.Key.components.First(c => Field(c.GetType(), kv[0]) != null);
				FieldInfo field = Field(owner.GetType(), kv[0]);
				field.SetValue(owner, Value(made, f.Key, field, kv[1].Split(',')));
			}
			foreach (GameObject go in made.ToList()) {
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().Where(c => c.GetType().Namespace == null)) {
					for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
						foreach (FieldInfo field in t.GetFields(fieldFlags)) {
							bool serialized = field.IsPublic ? !field.IsDefined(typeof(HideInInspector)) : field.IsDefined(typeof(SerializeField));
							Type element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
							if (!serialized || element != typeof(GameObject) && !typeof(Component).IsAssignableFrom(element) || field.GetValue(mb) != null || fields.Any(f => f.Key == go && f.Value == field.Name + "=")) continue;
							field.SetValue(mb, field.FieldType.IsArray ? Array.CreateInstance(element, 0) : Value(made, go, field, new[] { field.Name }));
						}
					}
				}
			}
			return made.FirstOrDefault();
		}

		// "A/{B,C}/D" stands for A/B/D and A/C/D.
		static IEnumerable<string> Expand(string path)
		{
			int open = path.IndexOf('{');
			if (open < 0) return new[] { path };
			int close = path.IndexOf('}', open);
			return path.Substring(open + 1, close - open - 1).Split(',').SelectMany(o => Expand(path.Substring(0, open) + o + path.Substring(close + 1)));
		}

		static Type Type(string name)
		{
			if (!types.ContainsKey(name)) throw new Exception("Scenes.txt: no component " + name);
			return types[name];
		}
		static FieldInfo Field(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
				FieldInfo f = t.GetField(name, fieldFlags);
				if (f != null) return f;
			}
			return null;
		}

		// The object at a path, made (active) where missing.
		static GameObject At(List<GameObject> made, GameObject from, string path)
		{
			GameObject go = from;
			foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
				Transform found = go == null ? null : go.transform.FindChild(part);
				if (go == null) {
					GameObject root = made.FirstOrDefault(m => m.transform.parent == null && m.name == part);
					found = root == null ? null : root.transform;
				}
				if (found == null) {
					var child = new GameObject(part);
					if (go != null) child.transform.SetParent(go.transform);
					made.Add(child);
					found = child.transform;
				}
				go = found.gameObject;
			}
			return go;
		}

		static object Value(List<GameObject> made, GameObject owner, FieldInfo field, string[] refs)
		{
			Type type = field.FieldType;
			if (type.IsArray) {
				Type element = type.GetElementType();
				if (refs.Length == 1 && refs[0].StartsWith("*")) {
					int n = int.Parse(refs[0].Substring(1));
					refs = Enumerable.Range(0, n).Select(i => field.Name + i).ToArray();
				}
				Array array = Array.CreateInstance(element, refs.Length);
				for (int i = 0; i < refs.Length; i++) array.SetValue(One(made, owner, element, refs[i]), i);
				return array;
			}
			return One(made, owner, type, refs[0]);
		}

		static object One(List<GameObject> made, GameObject owner, Type type, string reference)
		{
			if (!typeof(Object).IsAssignableFrom(type)) return Convert.ChangeType(reference, type, CultureInfo.InvariantCulture);
			GameObject go = reference.StartsWith("/") ? At(made, null, reference) : At(made, owner, reference);
			if (type == typeof(GameObject)) return go;
			return go.GetComponent(type) ?? go.AddComponent(type);
		}
	}
}
