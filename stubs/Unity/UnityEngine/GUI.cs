// Stand-in for the Unity engine (the host program): immediate-mode GUI (IMGUI).
// Each OnGUI pass records its controls, so the screen can be printed, and answers from input queued
// by the player: a click on a control by its text (the n-th of that text), text typed into the field
// after a label. Without input each control returns what Unity returns with none.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class GUIContent
	{
		public string text;
		public Texture image;
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public override string ToString() { return text ?? image?.name; }
	}

	public class GUISkin : Object { }

	public static class GUI
	{
		public static GUISkin skin;
		public static Color backgroundColor = new Color(1, 1, 1);

		public static List<string> screen = new List<string>();
		static List<string> lines = new List<string>();
		static StringBuilder line;
		static int horizontal;
		static float? rowY;
		static string lastLabel;
		static string clickText, typeLabel, typeText;
		static int clickIndex, seen;

		// Queues a click on the n-th control (from 1) showing this text, for the next pass.
		public static void Click(string text, int n = 1) { clickText = text; clickIndex = n; }

		// Queues text typed into the field that follows this label, for the next pass.
		public static void Type(string label, string text) { typeLabel = label; typeText = text; }

		static bool InputPending { get { return clickText != null || typeLabel != null; } }

		internal static void BeginPass() { lines = new List<string>(); line = null; horizontal = 0; seen = 0; rowY = null; }

		internal static void EndPass()
		{
			NewLine();
			screen = lines;
			if (InputPending)
			{
				Debug.LogWarning("No control for that input on the screen: " + (clickText ?? typeLabel));
				clickText = typeLabel = null;
			}
		}

		// A control in a horizontal group, or placed on the same row as the one before, shares its line.
		internal static void Record(string kind, string text, float? y = null)
		{
			if (y != rowY) NewLine();
			rowY = y;
			if (horizontal == 0 && y == null) NewLine();
			(line ?? (line = new StringBuilder())).Append("[" + kind + " " + text + "] ");
			if (horizontal == 0 && y == null) NewLine();
		}

		internal static void NewLine()
		{
			if (line != null) lines.Add(line.ToString().TrimEnd());
			line = null;
		}

		internal static void Enter(int delta) { NewLine(); horizontal += delta; }

		internal static bool Clicked(string text)
		{
			if (clickText == null || text != clickText || ++seen != clickIndex) return false;
			clickText = null;
			return true;
		}

		internal static void Label(string text) { Record("Label", text); lastLabel = text; }

		internal static string TextField(string text)
		{
			Record("TextField", text);
			if (typeLabel == null || lastLabel != typeLabel) return text;
			typeLabel = null;
			return typeText;
		}

		internal static int Grid(int selected, IEnumerable<string> texts, float? y = null)
		{
			var all = texts.ToList();
			horizontal++;
			for (int i = 0; i < all.Count; i++)
			{
				Record(i == selected ? "Selected" : "Choice", all[i], y);
				if (Clicked(all[i])) selected = i;
			}
			horizontal--;
			return selected;
		}

		public static bool Button(Rect position, string text) { return Button(text, position.y); }
		public static bool Toggle(Rect position, bool value, string text) { return Toggle(value, text, position.y); }

		internal static bool Button(string text, float? y)
		{
			Record("Button", text, y);
			return Clicked(text);
		}

		internal static bool Toggle(bool value, string text, float? y)
		{
			Record(value ? "On" : "Off", text, y);
			return Clicked(text) ? !value : value;
		}

		public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount)
		{
			return Grid(selected, contents.Select(c => c.ToString()), position.y);
		}
	}

	public static class GUILayout
	{
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void BeginHorizontal() { GUI.Enter(1); }
		public static void EndHorizontal() { GUI.Enter(-1); }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
		public static Vector2 BeginScrollView(Vector2 position) { return position; }
		public static void EndScrollView() { }
		public static void Label(string text) { GUI.Label(text); }
		public static bool Button(string text) { return GUI.Button(text, null); }
		public static bool Toggle(bool value, string text) { return GUI.Toggle(value, text, null); }
		public static string TextField(string text) { return GUI.TextField(text); }
		public static int SelectionGrid(int selected, string[] texts, int xCount) { return GUI.Grid(selected, texts); }
		public static int SelectionGrid(int selected, Texture[] images, int xCount) { return GUI.Grid(selected, images.Select(i => i?.name)); }
	}
}
