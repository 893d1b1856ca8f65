// Stand-in for the Unity engine (the host program): Resources.Load of prefabs.
// A prefab is a JSON file under Resources/: {"name": ..., "components": [{"type": ..., field: value, ...}]}.
// Fields are set by reflection as Unity deserialises a prefab: numbers, strings, enums by name, lists,
// nested prefabs (an object with "components") and Texture2D by name.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		internal static bool loading;

		public static Object Load(string path)
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file))
				return null;
			loading = true;
			try
			{
				using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
					return Prefab(doc.RootElement);
			}
			finally { loading = false; }
		}

		public static T Load<T>(string path) where T : TextAsset
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			// Only a file ending in .json gives a TextAsset here. Unity also loads text assets
			// from other extensions, such as .txt.
			return File.Exists(file) ? new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T : null;
		}

		static GameObject Prefab(JsonElement json)
		{
			var go = new GameObject(json.GetProperty("name").GetString());
			foreach (var c in json.GetProperty("components").EnumerateArray())
			{
				var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.GetProperty("type").GetString())).First(t => t != null);
				var component = go.AddComponent(type);
				foreach (var p in c.EnumerateObject().Where(p => p.Name != "type"))
				{
					var field = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					field.SetValue(component, Value(p.Value, field.FieldType));
				}
			}
			return go;
		}

		static object Value(JsonElement json, Type type)
		{
			if (type == typeof(Texture2D)) return new Texture2D(1, 1) { name = json.GetString() };
			if (type == typeof(GameObject)) return Prefab(json);
			if (type.IsEnum) return Enum.Parse(type, json.GetString());
			if (typeof(Component).IsAssignableFrom(type))
			{
				var go = Prefab(json);
				return go.components.First(type.IsInstanceOfType);
			}
			if (type.IsGenericType && typeof(IList).IsAssignableFrom(type))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in json.EnumerateArray())
					list.Add(Value(item, type.GetGenericArguments()[0]));
				return list;
			}
			if (type.IsClass && type != typeof(string))
			{
				var obj = Activator.CreateInstance(type);
				foreach (var p in json.EnumerateObject())
					type.GetField(p.Name).SetValue(obj, Value(p.Value, type.GetField(p.Name).FieldType));
				return obj;
			}
			return json.Deserialize(type);
		}
	}
}
