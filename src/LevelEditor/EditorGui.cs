/*
 * Draws an immediate-mode level editor over one LevelConfig, whose rows of CellConfig also serve
 * as the current Section. DrawEditor runs on every GUI pass: it draws the header, the mode menu
 * and either the options form or the cell grid. In the grid, a palette brush paints clicked cells,
 * shift buttons scroll or grow the grid, and row buttons fill or clear a row. Textures for brushes
 * and pickers are built lazily and cached in static fields, and ReloadTextures drops them.
 * OnLevelChanged must run before drawing, because column counts are read from the static level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LevelEditorMode {
  None = 0,
  Palette,
  Shift,
  Options,
  Tutorial
};           

public enum BrushKind {
  None = 0,
  Available,
  Empty,
  Cage,
  Candy,
  Default,
  Jelly
};           

public class EditorGui
{
	/// <summary>
	/// Selected top menu mode. It starts at None, which the mode menu has no entry for.
	/// </summary>
	static LevelEditorMode currentMode;
	static int tutorialStep = 0;
	static Vector2 scrollPosition;
	static bool devMode = false;

	/// <summary>
	/// Texture cache keyed by strings such as "CandyxNormalxRed" built by the callers. A key may
	/// hold null, which GetTexture treats as a signal to flush the whole cache.
	/// </summary>
	private static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
	private static string[] menuNames;
	private static string[] tutorialNames;
	private static string[] winConditionTexts;

	/// <summary>
	/// Paired maps between SelectionGrid indices and enum values, filled by UpdateTexts. Each pair
	/// is the inverse of the other.
	/// </summary>
	private static DictionaryFixed<int, WinCondition> enumToWin;
	private static DictionaryFixed<WinCondition, int> winToEnum;
	private static DictionaryFixed<int, LevelEditorMode> enumToMode;
	private static DictionaryFixed<LevelEditorMode, int> modeToEnum;
	
	/// <summary>
	/// Window onto the grid being edited. OnLevelChanged replaces it with the level itself, and
	/// offsetX/offsetY scroll the window over the stored rows.
	/// </summary>
	static Section currentSection = new Section();

	/// <summary>
	/// Runs once per domain, so the localized menu and win texts are fixed when the class is first
	/// used.
	/// </summary>
	static EditorGui() { UpdateTexts(); }
	
	/// <summary>
	/// Builds the menu label arrays and the index maps in one pass, so that label i always matches
	/// the enum value stored under index i.
	/// </summary>
	private static void UpdateTexts()
	{
		var menus = new List<string>();
		enumToMode = new DictionaryFixed<int, LevelEditorMode>();
		modeToEnum = new DictionaryFixed<LevelEditorMode, int>();
		int i = 0;
		foreach(var e in GetAllowedEditorModes()) {
			var name = string.Format("Editor{0}", e);
			menus.Add(Localization.Get(name));
			enumToMode[i] = e;
			modeToEnum[e] = i;
			i++;
		}
		menuNames = menus.ToArray();

		var wins = new List<string>();
		enumToWin = new DictionaryFixed<int, WinCondition>();
		winToEnum = new DictionaryFixed<WinCondition, int>();
		var j = 0;
		// WinCondition.None gets no entry, so grid index 0 is the first real condition.
		foreach(WinCondition e in Enum.GetValues(typeof(WinCondition))) {
			if (e != WinCondition.None) {
				var name = string.Format("Win{0}", e);
				wins.Add(Localization.Get(name));
				enumToWin[j] = e;
				winToEnum[e] = j;
				j++;
			}
		}
		winConditionTexts = wins.ToArray();
	}

	internal static LevelConfig level;
	/// <summary>
	/// Palette contents. brushes, brushKinds, brushCandies and brushColors are parallel lists, and
	/// index selectedBrush picks the same brush in all four.
	/// </summary>
	static GUIContent[] brushes;
	static List<BrushKind> brushKinds;
	static List<ItemKind> brushCandies;
	static List<ColorKind> brushColors;
	static int selectedBrush;
	static BrushKind currentBrush;
	static ColorKind currentBrushColor;
	static ItemKind currentBrushCandy;
	
	/// <summary>
	/// Zoom factor for grid cells. Each Scale button multiplies or divides it by 1.1.
	/// </summary>
	static float cellScale = 1;
	
	/// <summary>
	/// Appends one palette entry and keeps the four parallel brush lists in step. The prefab is
	/// turned into a texture through the shared cache. With removeNull, an entry that has no
	/// texture is dropped. Otherwise it shows a localized caption: the candy name for Candy
	/// brushes, the candy value cast to CellKind for Jelly brushes, or else the brush name.
	/// </summary>
	static void AddBrush(
		List<GUIContent> brushList,
		Func<GameObject, Texture2D> getTexture2D,
		GamePrefabs prefabs,
		GameObject prefab,
		BrushKind brush,
		ItemKind candy = ItemKind.None,
		ColorKind color = default(ColorKind),
		bool removeNull = false)
	{

		// Cache key is brush, candy and color joined by "x", so each combination is rendered once.
		var texture = GetTexture(() => {
				return prefab;
			}, string.Format("{0}x{1}x{2}", brush, candy, color), prefabs, getTexture2D);
		
		if (texture == null && removeNull) {
			return;
		}

		var caption = (brush == BrushKind.Candy) ? candy.ToString() :
			(brush == BrushKind.Jelly) ? ((CellKind)candy).ToString() :
			brush.ToString();
		var content = texture == null
			? new GUIContent(Localization.Get(caption))
			: new GUIContent(texture);
		brushList.Add(content);
		brushKinds.Add(brush);
		brushColors.Add(color);
		brushCandies.Add(candy);
	}
	
	/// <summary>
	/// Variant for callers that already have a texture. Its text fallback always uses the brush
	/// name.
	/// </summary>
	static void AddBrush(
		List<GUIContent> brushList,
		Texture2D texture,
		BrushKind brush,
		ItemKind candy = ItemKind.None,
		ColorKind color = default(ColorKind),
		bool removeNull = false)
	{
		if (texture == null && removeNull) {
			return;
		}
		
		var content = texture == null ? new GUIContent(Localization.Get(brush.ToString())) : new GUIContent(texture);
		brushList.Add(content);
		brushKinds.Add(brush);
		brushColors.Add(color);
		brushCandies.Add(candy);
	}
	
	/// <summary>
	/// Top-level draw call for one GUI pass. headerSize counts the pixels used above the grid:
	/// addHeight plus 50, plus 30 more in Tutorial mode, plus whatever DrawCustomHeader reports.
	/// EditCells uses it as the grid's top offset.
	/// </summary>
	public static void DrawEditor(LevelConfig level, Vector2 rectSize,
			Func<GameObject, Texture2D> getTexture2D,
			GamePrefabs prefabs,
			Action save,
			int addHeight,
			GUISkin skin) {
		var headerSize = addHeight + 50;
		GUILayout.BeginVertical();
		GUILayout.Label(level.FullName);
		GUILayout.BeginHorizontal();
			DrawMainButtons(level, save);
			if (GUILayout.Button(Localization.Get("Scale+"))) { cellScale *= 1.1f; }
			if (GUILayout.Button(Localization.Get("Scale-"))) { cellScale /= 1.1f; }
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
			int modeIndex;
			// Maps the stored mode to its grid index. The returned index is then mapped back, so a
			// click changes currentMode on the same pass.
			modeToEnum.TryGetValue(currentMode, out modeIndex);
			var newMenuIndex = GUILayout.SelectionGrid(modeIndex, menuNames, menuNames.Length);
			enumToMode.TryGetValue(newMenuIndex, out currentMode);
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		if (currentMode == LevelEditorMode.Tutorial) {
			headerSize += 30;
			DrawTutorialHeader(level);
		}
		headerSize += DrawCustomHeader(save);

		GUILayout.EndVertical();
		switch(currentMode) {
			case LevelEditorMode.Options: 
				EditOptions(level, save, getTexture2D, prefabs);
				break;
			default:
				// The caller's skin is applied only for the cell grid, which uses GUI with
				// absolute Rects.
				GUI.skin = skin;
				EditCells(level, rectSize, getTexture2D, prefabs, save, headerSize);
				break;
		}
	}

	/// <summary>
	/// Draws the "+" and "-" buttons and the step selector for tutorial steps, creating the list on
	/// first use.
	/// </summary>
	private static void DrawTutorialHeader(LevelConfig level)
	{
		if (level.tutorial == null) {
			level.tutorial = new List<TutorialStep>();
		}
		
		GUILayout.BeginHorizontal();
		// A new step gets one TutorialCell for each row and column of the section as it is now.
		// Steps made earlier keep their old size when rows or columns change later.
		if (GUILayout.Button("+")) {
			var step = new TutorialStep();
			step.rows = new List<TutorialRow>();
			for(int row = 0; row < currentSection.numberOfRows; ++row) {
				int length = GetNumberOfColumnsForRow(row);
				var tutorialRow = new TutorialRow();
				tutorialRow.cells = new List<TutorialCell>(length);
				for(int col = 0; col < length; ++col) {
					tutorialRow.cells.Add(new TutorialCell());
				}
				step.rows.Add(tutorialRow);
			}
			level.tutorial.Add(step);
		}
		// The button is evaluated first, so it is drawn even when the list is empty.
		if (GUILayout.Button("-") && level.tutorial.Count > 0) {
			level.tutorial.RemoveAt(level.tutorial.Count - 1);
		}
		
		
		// Step labels are rebuilt only when the step count changes. They are 1-based: three steps
		// show "1", "2", "3".
		if (tutorialNames == null || tutorialNames.Length != level.tutorial.Count) {
			tutorialNames = new string[level.tutorial.Count];
			for(int i = 0; i < level.tutorial.Count; ++i) {
				tutorialNames[i] = string.Format("{0}", i + 1);
			}
		}
		tutorialStep = GUILayout.SelectionGrid(tutorialStep, tutorialNames, tutorialNames.Length);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Options form inside a scroll view. Each field calls save only when its value changes.
	/// </summary>
	private static void EditOptions(LevelConfig level,
		Action save,
		Func<GameObject, Texture2D> getTexture2D,
		GamePrefabs prefabs)
	{
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		GUILayout.BeginVertical();
		
		StringField("LevelAuthor", ref level.author, save, x => x.LimitLength(40));
		StringField("LevelAuthorEmail", ref level.authorEmail, save, x => x.LimitLength(50));
		StringField("LevelDescription", ref level.description, save, x => x.LimitLength(200));
		
		IntField("EditorMoveLimit", ref level.MoveLimit, save);
		IntField("EditorTimeLimit", ref level.TimeLimit, save);
		EditOptionCustom(level, save);
		IntField("EditorNumberOfColors", ref level.numberOfColours, save, LimitNumberOfColors);
		IntField("EditorTargetScore", ref level.TargetScore, save);
		IntField("EditorTargetScore2", ref level.TargetScore2, save);
		IntField("EditorTargetScore3", ref level.TargetScore3, save);
		GUILayout.BeginHorizontal();
			GUILayout.Label(Localization.Get("EditorWinCondition"));
			int winIndex;
			// The selector uses 3 columns. A changed index is mapped back to a WinCondition and
			// saved only if it differs from the stored one.
			winToEnum.TryGetValue(level.WinCondition, out winIndex);
			var newMenuIndex = GUILayout.SelectionGrid(winIndex, winConditionTexts, 3);
			WinCondition newCondition;
			enumToWin.TryGetValue(newMenuIndex, out newCondition);
			if (newCondition != level.WinCondition) {
				level.WinCondition = newCondition;
				save();
			}
		GUILayout.EndHorizontal();
		
		EditOptionsPostCustom(level, save, getTexture2D, prefabs);
		
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
	}
	
	/// <summary>
	/// Editable list of target item counts. Each entry gets a count field, a kind picker and, for
	/// kinds that have colors, a color picker.
	/// </summary>
	private static void EditItemCount(
		string caption,
		List<ItemCount> items,
		Action save,
		Func<GameObject, Texture2D> getTexture2D,
		GamePrefabs prefabs)
	{
		GUILayout.Label(Localization.Get(caption));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("+")) {
			items.Add(new ItemCount());
			save();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		foreach(var item in items) {
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("-")) {
				// The loop breaks right after Remove, because changing a List while foreach walks
				// it would throw on the next step.
				items.Remove(item);
				save();
				break;
			}
			IntField("Count", ref item.Count, save);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			EditItemKind(getTexture2D, prefabs, ref item.ItemKind, save);
			EditItemColor(getTexture2D, prefabs, item.ItemKind, ref item.Color, save);
		}
	}

	/// <summary>
	/// Same layout as EditItemCount, with an extra Interval field for each generator entry.
	/// </summary>
	private static void EditItemGenerator(
		string caption,
		List<ItemGeneratorConfig> items,
		Action save,
		Func<GameObject, Texture2D> getTexture2D,
		GamePrefabs prefabs)
	{
		GUILayout.Label(Localization.Get(caption));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("+")) {
			items.Add(new ItemGeneratorConfig());
			save();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		foreach(var item in items) {
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("-")) {
				// The loop breaks after removal for the same reason as in EditItemCount.
				items.Remove(item);
				save();
				break;
			}
			IntField("Count", ref item.Count, save);
			IntField("Interval", ref item.Interval, save);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			EditItemKind(getTexture2D, prefabs, ref item.ItemKind, save);
			EditItemColor(getTexture2D, prefabs, item.ItemKind, ref item.ColorKind, save);
		}
	}
	
	/// <summary>
	/// Per-kind caches for the color picker: the textures as a list and an array, plus maps between
	/// grid index and ColorKind. All four are filled together the first time a kind is shown.
	/// </summary>
	static Dictionary<ItemKind, List<Texture>> countKindsColor = new Dictionary<ItemKind, List<Texture>>();
	static Dictionary<ItemKind, Dictionary<ColorKind, int>> kindToIntColor = new Dictionary<ItemKind, Dictionary<ColorKind, int>>();
	static Dictionary<ItemKind, Dictionary<int, ColorKind>> intToKindColor = new Dictionary<ItemKind, Dictionary<int, ColorKind>>();
	static Dictionary<ItemKind, Texture[]> countKindsColorArray = new Dictionary<ItemKind, Texture[]>();
	
	/// <summary>
	/// Shows a 5-wide color grid only for kinds that CandyHelper says have a color. It writes the
	/// chosen ColorKind back through the ref and saves only when the grid index changes.
	/// </summary>
	private static void EditItemColor(
		Func<GameObject, Texture2D> getTexture2D,
		GamePrefabs prefabs,
		ItemKind kind,
		ref ColorKind color,
		Action save)
	{
		if (CandyHelper.HasColor(kind)) {
			List<Texture> itemCountKind;
			Dictionary<ColorKind, int> colorToIndex;
			Dictionary<int, ColorKind> indexToColor;
			Texture[] countItemArray;
			if (!countKindsColor.TryGetValue(kind, out itemCountKind)) {
				itemCountKind = new List<Texture>();
				countKindsColor[kind] = itemCountKind;
				
				colorToIndex = new Dictionary<ColorKind, int>();
				kindToIntColor[kind] = colorToIndex;
				
				indexToColor = new Dictionary<int, ColorKind>();
				intToKindColor[kind] = indexToColor;
				
				int i = 0;
				// One entry per ColorKind value in declaration order, so index i maps to the i-th
				// enum value.
				foreach(ColorKind c in Enum.GetValues(typeof(ColorKind))) {
					// Copies the loop variables so the lambda captures this pass's values.
					var kind1 = kind; var c1 = c;
					var asset = GetTexture(() => {
						return prefabs.GetPrefab(kind1, c1, false);
					}, string.Format("EditItemColor{0}x{1}", kind, c), prefabs, getTexture2D);
					itemCountKind.Add(asset);
					colorToIndex[c] = i;
					indexToColor[i] = c;
					i++;
				}
				countItemArray = itemCountKind.ToArray();
				countKindsColorArray[kind] = countItemArray;
			} else {
				colorToIndex = kindToIntColor[kind];
				indexToColor = intToKindColor[kind];
				countItemArray = countKindsColorArray[kind];
			}
			
			GUILayout.BeginHorizontal();
			int index = 0;
			// If the stored color has no entry, TryGetValue leaves index at 0, so the first color
			// is highlighted.
			colorToIndex.TryGetValue(color, out index);
			var newIndex = GUILayout.SelectionGrid(index, countItemArray, 5);
			indexToColor.TryGetValue(newIndex, out color);
			if (newIndex != index) {
				save();
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
	}

	/// <summary>
	/// Kind picker shared by every list. It is built once from GetAllowedItemKindsForTarget, using
	/// the prefabs passed on the first call, and is never rebuilt.
	/// </summary>
	private static void EditItemKind(Func<GameObject, Texture2D> getTexture2D, GamePrefabs prefabs, ref ItemKind kind, Action save)
	{
		if (countKinds == null) {
			countKinds = new List<Texture>();
			kindToInt = new Dictionary<ItemKind, int>();
			intToKind = new Dictionary<int, ItemKind>();
			
			var itemKinds = GetAllowedItemKindsForTarget();
			int i = 0;
			foreach(var itemKind in itemKinds) {
				var itemKind1 = itemKind;
				var asset = GetTexture(() => {
					return prefabs.GetPrefab(itemKind1, ColorKind.Random, true);
				}, string.Format("EditItemKind{0}", itemKind), prefabs, getTexture2D);
				countKinds.Add(asset);
				kindToInt[itemKind] = i;
				intToKind[i] = itemKind;
				i++;
			}
			countKindsArray = countKinds.ToArray();
		}

		GUILayout.BeginHorizontal();
		var index = 0;
		// A kind not in the allowed list highlights index 0, the None entry.
		kindToInt.TryGetValue(kind, out index);
		var newIndex = GUILayout.SelectionGrid(index, countKindsArray, 5);
		// If the user picks another entry, kind is overwritten through the ref before save runs.
		intToKind.TryGetValue(newIndex, out kind);
		if (newIndex != index) {
			save();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	static List<Texture> countKinds;
	static Dictionary<ItemKind, int> kindToInt;
	static Dictionary<int, ItemKind> intToKind;
	static Texture[] countKindsArray;
	
	/// <summary>
	/// Text field for an int. Outside the Unity editor, a leading flexible space right-aligns the
	/// row. Text that does not parse makes int.TryParse set value to 0 before check runs: with
	/// LimitNumberOfColors, typing "x" gives 0, which is clamped to 2. save runs only when the text
	/// differs from the current value's text.
	/// </summary>
	public static void IntField(string caption, ref int value, Action save, Func<int,int> check = null, bool wordWrap = true)
	{
		GUILayout.BeginHorizontal();
		if (!Application.isEditor) {
			GUILayout.FlexibleSpace();
		}
		var oldValue = value.ToString();
		GUILayout.Label(Localization.Get(caption));
		var newValue = GUILayout.TextField(oldValue);
		if (oldValue != newValue) {
			int.TryParse(newValue, out value);
			if (check != null) {
				value = check(value);
			}
			if (save != null) {
				save();
			}
		}
		// With wordWrap false, a trailing flexible space packs the row to the left.
		if (!wordWrap) {
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Toggle for a bool. It writes and saves only on change.
	/// </summary>
	public static void BoolField(string caption, ref bool value, Action save)
	{
		GUILayout.BeginHorizontal();
		if (!Application.isEditor) {
			GUILayout.FlexibleSpace();
		}
		var oldValue = value;
		var newValue = GUILayout.Toggle(oldValue, Localization.Get(caption));
		if (oldValue != newValue) {
			value = newValue;
			if (save != null) {
				save();
			}
		}
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Float version of IntField. Text that does not parse becomes 0 before check runs.
	/// </summary>
	public static void FloatField(string caption, ref float value, Action save, Func<float,float> check = null)
	{
		GUILayout.BeginHorizontal();
		if (!Application.isEditor) {
			GUILayout.FlexibleSpace();
		}
		var oldValue = value.ToString();
		GUILayout.Label(Localization.Get(caption));
		var newValue = GUILayout.TextField(oldValue);
		if (oldValue != newValue) {
			float.TryParse(newValue, out value);
			if (check != null) {
				value = check(value);
			}
			if (save != null) {
				save();
			}
		}
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// String field. check runs after assignment, so trimming such as LimitLength applies to the
	/// saved value.
	/// </summary>
	public static void StringField(string caption, ref string value, Action save, Func<string,string> check = null)
	{
		GUILayout.BeginHorizontal();
			if (!Application.isEditor) {
			GUILayout.FlexibleSpace();
		}
		var oldValue = value.ToString();
		GUILayout.Label(Localization.Get(caption));
		var newValue = GUILayout.TextField(oldValue);
		if (oldValue != newValue) {
			value = newValue;
			if (check != null) {
				value = check(value);
			}
			if (save != null) {
				save();
			}
		}
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Returns the cached texture for key, or builds it from getObj through getTexture2D. Nothing
	/// is cached when prefabs or the object is null, so Empty and Default brushes get null and fall
	/// back to text. A cached null makes the next lookup flush all textures and the palette through
	/// ReloadTextures, and that call still returns null.
	/// </summary>
	private static Texture2D GetTexture(
		Func<GameObject> getObj,
		string key,
		GamePrefabs prefabs,
		Func<GameObject, Texture2D> getTexture2D) {
		
		Texture2D value = null;
		
		if (!textures.TryGetValue(key, out value)) {
			if (prefabs != null) {
				var obj = getObj();
				if (obj != null) {
					value = getTexture2D(obj);			
					textures.Add(key, value);
				}
			}
		} else if (value == null) {
			ReloadTextures();
		}

		return value;
	}

	/// <summary>
	/// Lazily fills the brushes, then draws them as a grid along the right edge. The height uses
	/// ceiling division: 37 brushes at 4 per row and 40 px gives (37+3)/4 = 10 rows, which is 400
	/// px. The chosen index is copied into the current brush fields.
	/// </summary>
	static void DrawPalette(LevelConfig level, 
		Func<GameObject, Texture2D> getTexture2D,
		GamePrefabs prefabs,
		int cellSize,
		int paletteWidth,
		int brushPerRow,
		Vector2 rectSize) {
		
		if (brushes == null) { FillBrushes(getTexture2D, prefabs); }
		if (brushes != null) {
			selectedBrush = GUI.SelectionGrid(
				new Rect(
				                                     rectSize.x - paletteWidth,
				                                     0,
				                                     paletteWidth,
				                                     (brushes.Length + brushPerRow - 1) / brushPerRow * cellSize),
				selectedBrush,
				brushes,
				brushPerRow);
			currentBrush = brushKinds[selectedBrush];
			currentBrushColor = brushColors[selectedBrush];
			currentBrushCandy = brushCandies[selectedBrush];
		}
	}
	
	/// <summary>
	/// Four 32 px arrow buttons in a cross to the right of the grid. Left and right sit one cell
	/// apart at mid height, and up and down sit between them, half a cell above and below.
	/// </summary>
	private static void ShiftButtons(Action save, int cellSize) {
		if (GUI.Button(new Rect((MaxNumberOfColumns + 3.5f) * cellSize, cellSize * 1.25f, 32, 32), "→")) {
			ShiftRight();
			save();
		}
		
		if (GUI.Button(new Rect((MaxNumberOfColumns + 2.5f) * cellSize, cellSize * 1.25f, 32, 32), "←")) {
			ShiftLeft();
			save();
		}
		
		if (GUI.Button(new Rect((MaxNumberOfColumns + 3) * cellSize, cellSize * 0.75f, 32, 32), "↑")) {
			ShiftUp();
			save();
		}
		
		if (GUI.Button(new Rect((MaxNumberOfColumns + 3) * cellSize, cellSize * 1.75f, 32, 32), "↓")) {
			ShiftDown();
			save();
		}			
	}
	
	/// <summary>
	/// Scrolls the window right while offsetX is positive. At offset 0 it instead inserts a default
	/// cell at the front of every row, so the grid grows on the left.
	/// </summary>
	public static void ShiftRight() {
		if (currentSection.offsetX > 0) {
			--currentSection.offsetX;
		} else {
			foreach(var row in currentSection.rows) {
				row.cells.Insert(0, LevelConfigBoard.GetDefaultCell());
			}
		}
	}
	
	/// <summary>
	/// Scrolls the window left. When the visible width plus the new offset reaches row 0's length,
	/// every row gets one default cell appended. For example, with 9 columns, 10 cells and offset
	/// 1, 9+1 ≥ 10, so the rows grow to 11 cells.
	/// </summary>
	public static void ShiftLeft() {
		currentSection.offsetX++;
		if (GetNumberOfColumnsForRow(0) + currentSection.offsetX >= currentSection.rows[0].cells.Count) {
			foreach(var row in currentSection.rows) {
				row.cells.Add(LevelConfigBoard.GetDefaultCell());
			}
		}		
	}
	
	/// <summary>
	/// Scrolls the window down while offsetY is positive. At offset 0 it inserts an empty row at
	/// the top. Rows from the window start down are then padded with default cells to
	/// columns+offsetX, which also fills the new row.
	/// </summary>
	public static void ShiftDown() {
		if (currentSection.offsetY > 0) {
			--currentSection.offsetY;
		} else {
			var row = new Row();
			row.cells = new List<CellConfig>();
			currentSection.rows.Insert(0, row);
		}
		for(int i = currentSection.offsetY; i < currentSection.rows.Count; ++i) {
			while(currentSection.rows[i].cells.Count < GetNumberOfColumnsForRow(i) + currentSection.offsetX) {
				currentSection.rows[i].cells.Add(LevelConfigBoard.GetDefaultCell());
			}
		}
	}
	
	/// <summary>
	/// Scrolls the window up and appends empty rows until offsetY+numberOfRows is below the row
	/// count, which keeps one spare row. With 9 visible rows, 9 stored rows and offsetY 1, rows are
	/// added until there are 11. New rows are then padded like in ShiftDown.
	/// </summary>
	public static void ShiftUp() {
		currentSection.offsetY++;
		while(FixedHeight() &&
			currentSection.offsetY + currentSection.numberOfRows >= currentSection.rows.Count) {
			var row = new Row();
			row.cells = new List<CellConfig>();
			currentSection.rows.Add(row);
		}
		for(int i = currentSection.offsetY; i < currentSection.rows.Count; ++i) {
			while(currentSection.rows[i].cells.Count < GetNumberOfColumnsForRow(i) + currentSection.offsetX) {
				currentSection.rows[i].cells.Add(LevelConfigBoard.GetDefaultCell());
			}
		}
	}

	/// <summary>
	/// row is relative to the window. Only empty or Normal cells are changed. Random.Range with int
	/// bounds excludes the upper one, so colors run from 1 to numberOfColours.
	/// </summary>
	public static void RandomizeRow(int row, int numberOfColours) {
		foreach(var cell in currentSection.rows[row + currentSection.offsetY].cells) {
			if ((cell.startItem == ItemKind.None) || (cell.startItem == ItemKind.Normal)) {
				cell.startItem = ItemKind.Normal;
				cell.startColor = (ColorKind)UnityEngine.Random.Range(1, numberOfColours + 1);
			}
		}
	}

	public static void ClearRow(int i) {
		foreach(var cell in currentSection.rows[i + currentSection.offsetY].cells) {
			cell.Clear();
		}
	}

	public static void SetDefaultRow(int i) {
		foreach(var cell in currentSection.rows[i + currentSection.offsetY].cells) {
			cell.SetDefault();
		}
	}
	
	/// <summary>
	/// R, C and ? buttons just past the row's last column, half a cell apart, for randomize, clear
	/// and default.
	/// </summary>
	private static void RowButtons(LevelConfig level, Action save, int columnCount, int cellSize, int y) {
		if (GUI.Button(new Rect((columnCount + 0.5f) * cellSize, cellSize * (y + 0.25f), 32, 32), "R")) {
			RandomizeRow(y, level.numberOfColours);
			save();
		}
		if (GUI.Button(new Rect((columnCount + 1) * cellSize, cellSize * (y + 0.25f), 32, 32), "C")) {
			ClearRow(y);
			save();
		}
		if (GUI.Button(new Rect((columnCount + 1.5f) * cellSize, cellSize * (y + 0.25f), 32, 32), "?")) {
			SetDefaultRow(y);
			save();
		}
	}

	/// <summary>
	/// Draws the visible and can-move toggles for one cell of the selected tutorial step. The
	/// bounds checks skip cells outside a step that was sized before the grid changed. Only
	/// available cells get toggles, and the second toggle sits 20 px below the first.
	/// </summary>
	private static void TutorialEditor(LevelConfig level, 
		Action save,
		Color originalColor,
		int y,
		int x,
		CellConfig cell,
		int left,
		int top,
		int cellSize) {
		GUI.backgroundColor = originalColor;
		if (tutorialStep < level.tutorial.Count &&
			level.tutorial[tutorialStep].rows.Count > y &&
			level.tutorial[tutorialStep].rows[y].cells.Count > x) {
			var tutorialCell = level.tutorial[tutorialStep].rows[y].cells[x];
			if (cell.isAvalable) {
				var rect = new Rect(left, top, cellSize, 15);
				top += 20;
				var newBool = GUI.Toggle(rect, tutorialCell.isVisible, "visible");
				if (tutorialCell.isVisible != newBool) {
					tutorialCell.isVisible = newBool;
					save();
				}
				rect = new Rect(left, top, cellSize, 15);
				newBool = GUI.Toggle(rect, tutorialCell.canMove, "can move");
				if (tutorialCell.canMove != newBool) {
					tutorialCell.canMove = newBool;
					save();
				}
			}
		}
	}
	
	/// <summary>
	/// Clearing brushes makes the next DrawPalette call rebuild the palette. Clearing the texture
	/// cache forces every texture to be rebuilt.
	/// </summary>
	public static void ReloadTextures() {
		brushes = null;
		textures.Clear();
	}

	/// <summary>
	/// Converts window coordinates to stored ones. It returns null if the position is outside the
	/// visible window or past the stored rows and cells after offsetX/offsetY are added.
	/// </summary>
	public static CellConfig GetCell(int column, int row) {
		var x = column;
		var y = row;
		if (y < 0 || x < 0 || y >= currentSection.numberOfRows || x >= currentSection.numberOfColumns) {
			return null;
		}
		x += currentSection.offsetX;
		y += currentSection.offsetY;
		if (y < 0 || x < 0 || y >= currentSection.rows.Count ||  x >= currentSection.rows[y].cells.Count) {
			return null;
		}
		return currentSection.rows[y].cells[x];
	}
	
	/// <summary>
	/// True when the inclusive ranges [a1,a2] and [b1,b2] share a point: 2..3 and 3..5 meet at 3.
	/// </summary>
	static bool Crosses(int a1, int a2, int b1, int b2) {
		return Math.Max(a1, b1) <= Math.Min(a2, b2); 
	}
	
	/// <summary>
	/// Checks that an item placed at column,row fits in the window. The first dimension from
	/// GetCandyDimensions spans columns, the second spans rows. A 2×2 item at column 8 of 9 fails,
	/// since 8+2 &gt; 9. If it fits, the other cells it covers are cleared, and so is any other
	/// anchored item whose footprint overlaps it. None always passes.
	/// </summary>
	public static bool CheckItem(int column, int row, ItemKind kind) {
		if (kind != ItemKind.None) {
			int colSize, rowSize;
			CandyHelper.GetCandyDimensions(kind, out rowSize, out colSize);
			if (column + rowSize > currentSection.numberOfColumns || row + colSize > currentSection.numberOfRows) {
				return false;
			}
			
			for(int i = 0; i < rowSize; ++i) {
				for(int j = 0; j < colSize; ++j) {
					if (i != 0 || j != 0) {
						var cell = GetCell(column + i, row + j);
						if (cell != null) { cell.Clear(); }
					}
				}
			}
			
			// Scans every visible cell except the anchor and uses Crosses on both axes to find
			// overlapping multi-cell items.
			for(var i = 0; i < currentSection.numberOfRows; ++i) {
				for (var j = 0; j < GetNumberOfColumnsForRow(i); ++j) {
					if (j != column || i != row) {
						var cell = GetCell(j, i);
						if (cell != null && cell.startItem != ItemKind.None) {
							int cs, rs;
							CandyHelper.GetCandyDimensions(cell.startItem, out rs, out cs);
							if (Crosses(column, column + rowSize - 1, j, j + rs - 1) &&
								Crosses(row, row + colSize - 1, i, i + cs - 1)) {
								cell.Clear();
							}
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Rebuilds the palette in a fixed order: color variants of the listed candies, the fixed
	/// candies, cage, empty cage, available, empty and default. selectedBrush indexes into this
	/// order.
	/// </summary>
	static void FillBrushes(Func<GameObject, Texture2D> getTexture2D, GamePrefabs prefabs) {
		var brushList = new List<GUIContent>();
		
		brushKinds = new List<BrushKind>();
		brushColors = new List<ColorKind>();
		brushCandies = new List<ItemKind>();

		var jsonCandies = new List<ItemKind>(new [] {
			ItemKind.Normal,
			ItemKind.NormalX2,
			ItemKind.Harvest,
			ItemKind.PetBox,
			ItemKind.Balloon,
			ItemKind.Diamond,
			ItemKind.Obstacle,
			ItemKind.StaticObstacle,
		});
		foreach(var candy in jsonCandies) {
			foreach(ColorKind color in Enum.GetValues(typeof(ColorKind))) {
				// removeNull is true here, so color combinations without an editor texture or
				// prefab texture never appear.
				AddBrush(brushList,
					GetEditorTexture(prefabs, getTexture2D, candy, color),
					BrushKind.Candy,
					candy,
					color,
					true);
			}
		}

		var fixedCandies = new List<ItemKind>(new [] {
			ItemKind.Bomb, ItemKind.Key, ItemKind.Lock, ItemKind.Spring
		});
		foreach(var candy in fixedCandies) {
			AddBrush(brushList,
				getTexture2D,
				prefabs,
				prefabs.GetPrefab(candy, ColorKind.Random, false),
				BrushKind.Candy,
				candy,
				ColorKind.Random,
				false);
		}
		
		AddBrush(brushList,
			getTexture2D,
			prefabs,
			prefabs.cage,
			BrushKind.Cage,
			ItemKind.None,
			ColorKind.Random,
			false);
		AddBrush(brushList,
	         getTexture2D,
	         prefabs,
	         prefabs.emptyCage,
	         BrushKind.Candy,
	         ItemKind.EmptyCage,
	         ColorKind.Random,
	         false);
		AddBrush(brushList,
	         getTexture2D,
	         prefabs,
	         prefabs.available,
	         BrushKind.Available,
	         ItemKind.None,
	         ColorKind.Random,
	         false);
		// Empty and Default pass a null prefab, so they always show a localized text caption.
		AddBrush(brushList,
			getTexture2D,
			prefabs,
			null,
			BrushKind.Empty,
			ItemKind.None,
			ColorKind.Random,
			false);
		AddBrush(brushList,
			getTexture2D,
			prefabs,
			null,
			BrushKind.Default,
			ItemKind.None,
			ColorKind.Random,
			false);
		
		brushes = brushList.ToArray();
	}
	
	/// <summary>
	/// Applies a brush to one cell. The Available brush only toggles availability and returns.
	/// Every other brush first makes the cell available.
	/// </summary>
	private static void PaintCell(CellConfig cell, BrushKind brush, ItemKind candy, ColorKind color) {
		if (brush == BrushKind.Available) {
			cell.isAvalable = !cell.isAvalable;
			return;
		}
		cell.isAvalable = true;
		switch(brush) {
		case BrushKind.None:
			cell.Clear();
			break;
		case BrushKind.Empty:
			cell.startItem = ItemKind.None;
			break;
		case BrushKind.Cage:
			cell.cage = !cell.cage;
			break;
		case BrushKind.Candy:
			cell.startItem = candy;
			cell.startColor = color;
			// Putting a candy on a cell resets its cell kind to Normal whenever IsCellOverCandy
			// reports true.
			if (cell.IsCellOverCandy()) {
				cell.cellKind = CellKind.Normal;
			}
			break;
		case BrushKind.Default:
			cell.Clear();
			cell.startItem = ItemKind.Normal;
			cell.startColor = ColorKind.Random;
			break;
		default:
			Debug.LogError("Unknown currentBrush " + brush);
			break;
		}
	}

	private static void EditOptionCustom(LevelConfig level, Action save)
	{
		// Column count is clamped to 1–9.
		IntField("EditorNumberOfColumns", ref level.numberOfColumns, save, x => Mathf.Clamp(x, 1, 9));
	}

	private static void EditOptionsPostCustom(LevelConfig level, 
		Action save,
		Func<GameObject, Texture2D> getTexture2D,
		GamePrefabs prefabs)
	{
		EditItemCount("TargetCandies", level.TargetCandies, save, getTexture2D, prefabs);
		EditItemGenerator("ItemGenerator", level.ItemGenerator, save, getTexture2D, prefabs);
	}
	
	static List<ItemKind> GetAllowedItemKindsForTarget() {
		return new List<ItemKind>(new [] {
				ItemKind.None,
				ItemKind.Normal,
				ItemKind.NormalX2,
				ItemKind.Harvest,
				ItemKind.Bomb
		});
	}
	
	/// <summary>
	/// Creates a scene GameObject holding a new LevelConfig, 9×9 by default, with every cell
	/// available and starting with a Normal item.
	/// </summary>
	public static LevelConfig CreateNewLevel(int rows = 9, int columns = 9) {
		var go = new GameObject("Level");
		var level = go.AddComponent<LevelConfig>(); 
		level.numberOfColumns = columns;
		level.numberOfRows = rows;
		level.rows = new List<Row>();
		for(var i = 0; i < rows; ++i) {
			var row = new Row();
			row.cells = new List<CellConfig>();
			for(var j = 0; j < columns; ++j) {
				var cell = new CellConfig();
				cell.isAvalable = true;
				cell.startItem = ItemKind.Normal;
				row.cells.Add(cell);
			}
			level.rows.Add(row);
		}
		return level;
	}

    #region EditCells

    /// <summary>
    /// Draws the grid with absolute Rects below headerSize. Cells are 40 px times cellScale, so
    /// scale 1.1 gives 44. In Palette mode the palette is 4 cells wide. Unavailable cells are
    /// tinted grey, and the original background color is restored at the end.
    /// </summary>
    static void EditCells(LevelConfig level, Vector2 rectSize,
		Func<GameObject, Texture2D> getTexture2D,
		GamePrefabs prefabs,
		Action save,
		int headerSize) {
		var cellSize = (int)(40 * cellScale);
		var originalColor = GUI.backgroundColor;
		if (currentMode == LevelEditorMode.Palette) {
			DrawPalette(level, getTexture2D, prefabs, cellSize, cellSize * 4, 4, rectSize);
		}
		if (currentMode == LevelEditorMode.Shift) {
			ShiftButtons(save, cellSize);
		}
		for(int y = 0; y < currentSection.numberOfRows; ++y) {
			int columnCount = GetNumberOfColumnsForRow(y);
			for(int x = 0; x < columnCount; ++x) {
				var cell = GetCell(x, y);
				if (cell == null) {
					continue;
				}
				int left = x * cellSize;
				int top = headerSize + y * cellSize;
				GUI.backgroundColor = cell.isAvalable ? originalColor : new Color(0.5f, 0.5f, 0.5f);
				// GUI.Button comes first in the condition, so the button is drawn in every mode.
				// Painting happens only in Palette mode, after CheckItem has made room for the
				// item.
				if (GUI.Button(new Rect(left, top, cellSize, cellSize), string.Format("{0},{1} {2}", y, x, cell)) &&
					currentMode == LevelEditorMode.Palette &&
					CheckItem(x, y, currentBrushCandy)) {
					PaintCell(cell, currentBrush, currentBrushCandy, currentBrushColor);
					save();
				}
				if (currentMode == LevelEditorMode.Tutorial) {
					TutorialEditor(level, save, originalColor, y, x, cell, left, top, cellSize);
				}
			}
			if (currentMode == LevelEditorMode.Palette) {
				RowButtons(level, save, columnCount, cellSize, y);
			}
		}
		GUI.backgroundColor = originalColor;
	}
	#endregion

	/// <summary>
	/// Modes listed in the top menu, in display order.
	/// </summary>
	private static List<LevelEditorMode> GetAllowedEditorModes()
	{
		return new List<LevelEditorMode> {
			LevelEditorMode.Palette,
			LevelEditorMode.Shift,
			LevelEditorMode.Options,
		};
	}

	private static void DrawMainButtons(LevelConfig level, Action save)
	{
			if (GUILayout.Button("Row+")) {
			AddRow();
			save();
		}
		if (GUILayout.Button("Row-")) {
			RemoveRow();
			save();
		}
	}

	/// <summary>
	/// Number of colors is kept between 2 and 6.
	/// </summary>
	private static int LimitNumberOfColors(int x)
	{
		return Mathf.Clamp(x, 2, 6);
	}

	/// <summary>
	/// Prefers the dedicated editor texture from prefabs. Otherwise it renders the prefab through
	/// the shared cache, with the same kind-x-color key scheme as AddBrush.
	/// </summary>
	private static Texture2D GetEditorTexture(GamePrefabs prefabs,
		Func<GameObject, Texture2D> getTexture2D,
		ItemKind kind,
		ColorKind color)
	{
		var texture = prefabs.GetEditorTexture(kind, color, false);
		if (texture != null) {
			return texture;
		}

		var prefab = prefabs.GetPrefab(kind, color, false);

		var defaultTexture = GetTexture(() => prefab,
		                                string.Format("{0}x{1}", kind, color),
		                                prefabs,
		                                getTexture2D);
		return defaultTexture;
	}
	/// <summary>
	/// The level is also used as the edited section, so shifting and row edits change it directly.
	/// </summary>
	public static void OnLevelChanged(LevelConfig newLevel)
	{
		level = newLevel;
		currentSection = newLevel;
	}

	/// <summary>
	/// Every row has the same width, level.numberOfColumns, so level must already be set.
	/// </summary>
	public static int GetNumberOfColumnsForRow(int row) {
		return level.numberOfColumns;
	}
		
	private static bool FixedHeight() {
		return true;
	}

	/// <summary>
	/// Adds a row at the bottom and increases the visible row count with it.
	/// </summary>
	public static void AddRow() {
		var row = new Row(currentSection.rows.Count, currentSection.numberOfColumns);
		currentSection.rows.Add(row);
		currentSection.numberOfRows++;
	}

	public static void RemoveRow() {
		// Both the stored rows and the visible count must be positive, so neither can go negative.
		if (currentSection.rows.Count > 0 && currentSection.numberOfRows > 0) {
			currentSection.rows.RemoveAt(currentSection.rows.Count - 1);
			currentSection.numberOfRows--;
		}
	}
	
	public static int MaxNumberOfColumns
	{
		get 
		{ 
			return level.numberOfColumns; 
		}
	}

	/// <summary>
	/// Adds no extra header height.
	/// </summary>
	private static int DrawCustomHeader(Action save)
	{
		return 0;
	}

	private static void OnPlayCustom(GameLogic gl)
	{
	}
}
