/*
 * Defines the level data that the editor and the game share, and its JSON form. A LevelConfig is a
 * Section component. It holds rows of CellConfig plus limits, three score targets, target candies,
 * item generators and tutorial masks. Serialize writes all of it to one JSON string, and
 * Deserialize fills a given component back from that string. Enum values travel as their names and
 * are read back through Parse, so a missing or unknown name becomes the enum's zero member.
 * Campaign and Index are not part of the JSON; whoever loads the level sets them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public enum ItemKind {
	None = 0,
	Normal,
	NormalX2,
	Harvest,
	PetBox,
	Balloon,
	Diamond,
	Obstacle,
	StaticObstacle,
	Bomb,
	Key,
	Lock,
	Spring,
	EmptyCage
};

public enum ColorKind {
	Random = 0,
	Red,
	Green,
	Blue,
	Yellow,
	Purple,
	Orange
};

public enum CellKind {
	Normal = 0,
	Jelly,
	DoubleJelly,
	Stone
};

public enum WinCondition {
	None = 0,
	Score,
	TargetCandies,
	Jelly
};

public static class CandyHelper
{
	/// <summary>
	/// Only Normal, NormalX2 and Balloon count as coloured. CellConfig.ToString and
	/// GamePrefabs.GetPrefab add the colour to the name only for these kinds.
	/// </summary>
	public static bool HasColor(ItemKind kind) {
		return kind == ItemKind.Normal || kind == ItemKind.NormalX2 || kind == ItemKind.Balloon;
	}

	// Cells an item takes: columns (rowSize) and rows (colSize).
	public static void GetCandyDimensions(ItemKind kind, out int rowSize, out int colSize) {
		// A PetBox spans 2 by 2 cells; every other kind, None included, spans 1 by 1.
		rowSize = colSize = kind == ItemKind.PetBox ? 2 : 1;
	}
}

public class CellConfig
{
	public bool isAvalable;
	public ItemKind startItem;
	public ColorKind startColor;
	public bool cage;
	public CellKind cellKind;

	/// <summary>
	/// Resets the contents to the zero members, which are also what Serialize leaves out, but keeps
	/// isAvalable as it is.
	/// </summary>
	public void Clear() {
		startItem = ItemKind.None;
		startColor = ColorKind.Random;
		cage = false;
		cellKind = CellKind.Normal;
	}

	public void SetDefault() {
		// Clear runs first so that a stone, cage or colour from before does not survive. The
		// result is an available cell with a Normal candy of Random colour.
		Clear();
		isAvalable = true;
		startItem = ItemKind.Normal;
	}

	// A stone covers the cell, so no candy can stand on it.
	public bool IsCellOverCandy() {
		return cellKind == CellKind.Stone;
	}

	public override string ToString() {
		if (!isAvalable) {
			return "-";
		}
		// Example: an available Normal Red cell with a cage on Jelly reads "Normal Red Cage
		// Jelly". An available plain cell with no item reads "Empty", and a Key reads "Key"
		// because uncoloured kinds drop the colour.
		var text = startItem == ItemKind.None ? "Empty" : CandyHelper.HasColor(startItem) ? startItem + " " + startColor : startItem.ToString();
		return text + (cage ? " Cage" : "") + (cellKind != CellKind.Normal ? " " + cellKind : "");
	}
}

public class Row
{
	public List<CellConfig> cells;

	/// <summary>
	/// Leaves cells null; Deserialize assigns the list right after constructing.
	/// </summary>
	public Row() {
	}

	public Row(int index, int columns) {
		cells = new List<CellConfig>();
		for(var i = 0; i < columns; ++i) {
			// Each cell is its own default instance: available, a Normal candy and a Random
			// colour.
			cells.Add(LevelConfigBoard.GetDefaultCell());
		}
	}
}

public static class LevelConfigBoard
{
	public static CellConfig GetDefaultCell() {
		var cell = new CellConfig();
		cell.SetDefault();
		return cell;
	}
}

// The board being edited: its rows and the part of them that is shown.
public class Section : MonoBehaviour
{
	public List<Row> rows = new List<Row>();
	/// <summary>
	/// Kept apart from rows.Count. Serialize writes both, and Deserialize reads them back as
	/// written while rebuilding rows from the array.
	/// </summary>
	public int numberOfRows;
	public int numberOfColumns;
	public int offsetX;
	public int offsetY;
}

public class TutorialStep
{
	public List<TutorialRow> rows;
}

public class TutorialRow
{
	public List<TutorialCell> cells;
}

public class TutorialCell
{
	public bool isVisible;
	public bool canMove;
}

public class ItemCount
{
	public ItemKind ItemKind;
	public ColorKind Color;
	public int Count;
}

public class ItemGeneratorConfig
{
	public ItemKind ItemKind;
	public ColorKind ColorKind;
	public int Count;
	public int Interval;
}

public class LevelConfig : Section
{
	public Campaign Campaign;
	public int Index;
	public string Name = "New level";
	public string id;
	public string author = string.Empty;
	public string authorEmail = string.Empty;
	public string description = string.Empty;
	public int MoveLimit = 20;
	public int TimeLimit;
	public int numberOfColours = 5;
	public int TargetScore = 1000;
	public int TargetScore2 = 2000;
	public int TargetScore3 = 3000;
	public WinCondition WinCondition = WinCondition.Score;
	public List<ItemCount> TargetCandies = new List<ItemCount>();
	public List<ItemGeneratorConfig> ItemGenerator = new List<ItemGeneratorConfig>();
	public List<TutorialStep> tutorial = new List<TutorialStep>();

	public string FullName {
		// Example: Campaign Meadow, Index 3 and Name "New level" give "Meadow 3: New level".
		get { return string.Format("{0} {1}: {2}", Campaign, Index, Name); }
	}

	/// <summary>
	/// One star needs TargetScore and two need TargetScore2; any other count, 0 and 3 included,
	/// falls to TargetScore3.
	/// </summary>
	public int GetNeededScoreFor(int stars) {
		switch(stars) {
		case 1: return TargetScore;
		case 2: return TargetScore2;
		default: return TargetScore3;
		}
	}

	public string GetScene() {
		return "Game";
	}

	public string Serialize() {
		var source = new JsonObject();
		source.Add("id", id);
		source.Add("Name", Name);
		source.Add("author", author);
		source.Add("authorEmail", authorEmail);
		source.Add("description", description);
		source.Add("MoveLimit", MoveLimit);
		source.Add("TimeLimit", TimeLimit);
		source.Add("numberOfColours", numberOfColours);
		source.Add("numberOfColumns", numberOfColumns);
		source.Add("numberOfRows", numberOfRows);
		source.Add("offsetX", offsetX);
		source.Add("offsetY", offsetY);
		source.Add("TargetScore", TargetScore);
		source.Add("TargetScore2", TargetScore2);
		source.Add("TargetScore3", TargetScore3);
		// Enums are written by name, so renaming an enum member makes older JSON load that value
		// as the zero member.
		source.Add("WinCondition", WinCondition.ToString());
		var rowsJson = new JSONArray();
		foreach(var row in rows) {
			var cellsJson = new JSONArray();
			foreach(var cell in row.cells) {
				var cellJson = new JsonObject();
				// What is left out is the default: no item, a random colour, no cage, a normal cell.
				cellJson.Add("isAvalable", cell.isAvalable);
				if (cell.startItem != ItemKind.None) {
					cellJson.Add("startItem", cell.startItem.ToString());
				}
				if (cell.startColor != ColorKind.Random) {
					cellJson.Add("startColor", cell.startColor.ToString());
				}
				if (cell.cage) {
					cellJson.Add("cage", true);
				}
				if (cell.cellKind != CellKind.Normal) {
					cellJson.Add("cellKind", cell.cellKind.ToString());
				}
				cellsJson.Add(cellJson);
			}
			rowsJson.Add(cellsJson);
		}
		source.Add("rows", rowsJson);
		var targets = new JSONArray();
		foreach(var item in TargetCandies) {
			var itemJson = new JsonObject();
			itemJson.Add("ItemKind", item.ItemKind.ToString());
			// Unlike the cell fields, target and generator colours are always written, Random
			// included.
			itemJson.Add("Color", item.Color.ToString());
			itemJson.Add("Count", item.Count);
			targets.Add(itemJson);
		}
		source.Add("TargetCandies", targets);
		var generators = new JSONArray();
		foreach(var item in ItemGenerator) {
			var itemJson = new JsonObject();
			itemJson.Add("ItemKind", item.ItemKind.ToString());
			itemJson.Add("ColorKind", item.ColorKind.ToString());
			itemJson.Add("Count", item.Count);
			itemJson.Add("Interval", item.Interval);
			generators.Add(itemJson);
		}
		source.Add("ItemGenerator", generators);
		// Tutorial steps nest three arrays deep: step, then row, then cell, and each cell is a
		// pair of flags.
		var steps = new JSONArray();
		foreach(var step in tutorial) {
			var stepRows = new JSONArray();
			foreach(var row in step.rows) {
				var stepCells = new JSONArray();
				foreach(var cell in row.cells) {
					var cellJson = new JsonObject();
					cellJson.Add("isVisible", cell.isVisible);
					cellJson.Add("canMove", cell.canMove);
					stepCells.Add(cellJson);
				}
				stepRows.Add(stepCells);
			}
			steps.Add(stepRows);
		}
		source.Add("tutorial", steps);
		return source.ToString();
	}

	// Fills config from the JSON that Serialize writes; null where the text is not a level.
	public static LevelConfig Deserialize(string json, LevelConfig config) {
		var source = JsonObject.Parse(json);
		if (source == null) {
			return null;
		}
		config.id = source.GetString("id");
		// A missing Name keeps what the passed config already had. A missing id sets null, and the
		// three text fields fall back to empty.
		config.Name = source.GetString("Name") ?? config.Name;
		config.author = source.GetString("author") ?? string.Empty;
		config.authorEmail = source.GetString("authorEmail") ?? string.Empty;
		config.description = source.GetString("description") ?? string.Empty;
		// The numbers are cast to int, which drops any fraction toward zero.
		config.MoveLimit = (int)source.GetNumber("MoveLimit");
		config.TimeLimit = (int)source.GetNumber("TimeLimit");
		config.numberOfColours = (int)source.GetNumber("numberOfColours");
		config.numberOfColumns = (int)source.GetNumber("numberOfColumns");
		config.numberOfRows = (int)source.GetNumber("numberOfRows");
		config.offsetX = (int)source.GetNumber("offsetX");
		config.offsetY = (int)source.GetNumber("offsetY");
		config.TargetScore = (int)source.GetNumber("TargetScore");
		config.TargetScore2 = (int)source.GetNumber("TargetScore2");
		config.TargetScore3 = (int)source.GetNumber("TargetScore3");
		// A missing or unknown name yields WinCondition.None, not the Score that a new LevelConfig
		// starts with.
		config.WinCondition = Parse<WinCondition>(source.GetString("WinCondition"));
		// Each list is replaced, not appended to, so reusing a config drops its earlier rows,
		// targets, generators and tutorial.
		config.rows = new List<Row>();
		// A missing array reads as empty. Each element is itself an array of cell objects,
		// matching what Serialize writes.
		foreach(var rowJson in source.GetArray("rows") ?? new JSONArray()) {
			var row = new Row();
			row.cells = new List<CellConfig>();
			foreach(var cellJson in rowJson.Array) {
				var cell = new CellConfig();
				cell.isAvalable = cellJson.Obj.GetBoolean("isAvalable");
				// Keys that Serialize left out come back as the zero members None, Random and
				// Normal, which are the same defaults it skipped.
				cell.startItem = Parse<ItemKind>(cellJson.Obj.GetString("startItem"));
				cell.startColor = Parse<ColorKind>(cellJson.Obj.GetString("startColor"));
				cell.cage = cellJson.Obj.GetBoolean("cage");
				cell.cellKind = Parse<CellKind>(cellJson.Obj.GetString("cellKind"));
				row.cells.Add(cell);
			}
			config.rows.Add(row);
		}
		config.TargetCandies = new List<ItemCount>();
		foreach(var itemJson in source.GetArray("TargetCandies") ?? new JSONArray()) {
			var item = new ItemCount();
			item.ItemKind = Parse<ItemKind>(itemJson.Obj.GetString("ItemKind"));
			item.Color = Parse<ColorKind>(itemJson.Obj.GetString("Color"));
			item.Count = (int)itemJson.Obj.GetNumber("Count");
			config.TargetCandies.Add(item);
		}
		config.ItemGenerator = new List<ItemGeneratorConfig>();
		foreach(var itemJson in source.GetArray("ItemGenerator") ?? new JSONArray()) {
			var item = new ItemGeneratorConfig();
			item.ItemKind = Parse<ItemKind>(itemJson.Obj.GetString("ItemKind"));
			item.ColorKind = Parse<ColorKind>(itemJson.Obj.GetString("ColorKind"));
			item.Count = (int)itemJson.Obj.GetNumber("Count");
			item.Interval = (int)itemJson.Obj.GetNumber("Interval");
			config.ItemGenerator.Add(item);
		}
		config.tutorial = new List<TutorialStep>();
		foreach(var stepJson in source.GetArray("tutorial") ?? new JSONArray()) {
			var step = new TutorialStep();
			step.rows = new List<TutorialRow>();
			foreach(var rowJson in stepJson.Array) {
				var row = new TutorialRow();
				row.cells = new List<TutorialCell>();
				foreach(var cellJson in rowJson.Array) {
					var cell = new TutorialCell();
					cell.isVisible = cellJson.Obj.GetBoolean("isVisible");
					cell.canMove = cellJson.Obj.GetBoolean("canMove");
					row.cells.Add(cell);
				}
				step.rows.Add(row);
			}
			config.tutorial.Add(step);
		}
		return config;
	}

	/// <summary>
	/// TryParse's result is ignored. On a null or unknown name, result stays default(T), the member
	/// with value 0.
	/// </summary>
	static T Parse<T>(string value) where T : struct {
		T result;
		Enum.TryParse(value, out result);
		return result;
	}
}
