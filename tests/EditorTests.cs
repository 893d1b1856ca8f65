/*
 * The editor scene is loaded with no saved editor level, and the editor is then driven through the
 * stub GUI. Each click or typed value is queued and consumed in the next OnGUI pass, and the
 * result is read back from the JSON the editor stores under "editor_level" in PlayerPrefs. The
 * other tests call EditorGui's static methods directly and check cells and serialisation without
 * the GUI.
 */
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

public class EditorTests
{
    /// <summary>
    /// Deletes the saved editor level before loading the scene, so no test sees a level another
    /// test saved. The reload at the end of the first test shows that a saved level does come back.
    /// </summary>
    public EditorTests()
    {
        Game.Start();
        PlayerPrefs.DeleteKey("editor_level");
        ScenesLogic.LoadEditorButton();
        Game.Run();
    }

    /// <summary>
    /// Queues a click on the n-th control with this text, then runs frames until idle, so the click
    /// is taken in the next OnGUI pass and whatever it saves is written first.
    /// </summary>
    static void Click(string text, int n = 1)
    {
        GUI.Click(text, n);
        Game.Run();
    }

    /// <summary>
    /// Queues the text for the field that follows this label and runs frames, so the value is
    /// applied and saved before the test reads it.
    /// </summary>
    static void Type(string label, string text)
    {
        GUI.Type(label, text);
        Game.Run();
    }

    static JsonObject Saved()
    {
        return JsonObject.Parse(PlayerPrefs.GetString("editor_level"));
    }

    /// <summary>
    /// In the saved JSON, "rows" is an array whose entries are arrays of cell objects, indexed
    /// first by row and then by column.
    /// </summary>
    static JsonObject SavedCell(int row, int column)
    {
        return Saved().GetArray("rows")[row].Array[column].Obj;
    }

    [Fact]
    public void EditsInOptionsAndPaintedCellsReachTheSavedLevel()
    {
        // Scene 4 is the one LoadEditorButton loads.
        Assert.Equal(4, Application.loadedLevel);
        Click("Options");
        Type("Moves", "33");
        Assert.Equal(33, Saved().GetNumber("MoveLimit"));
        Click("Palette");
        Click("Bomb");
        // Cell buttons show the coordinates, the start item and the colour, so this text picks the
        // top-left cell while it still holds a Normal item with a random colour.
        Click("0,0 Normal Random");
        Assert.Equal("Bomb", SavedCell(0, 0).GetString("startItem"));
        Click("Options");
        // "+" adds a target entry, and the Bomb click that follows sets that entry's ItemKind.
        Click("+");
        Click("Bomb");
        Assert.Equal("Bomb", Saved().GetArray("TargetCandies")[0].Obj.GetString("ItemKind"));
        Click("Palette");
        // Row+ takes the board to 10 rows, and the row count and numberOfRows are saved together.
        Click("Row+");
        Assert.Equal(10, Saved().GetArray("rows").Length);
        Assert.Equal(10, Saved().GetNumber("numberOfRows"));

        ScenesLogic.LoadEditorButton();
        Game.Run();
        // After a reload, the top-left cell's button reads "0,0 Bomb", which shows the painted
        // cell came back from the saved level.
        Assert.Contains("[Button 0,0 Bomb]", string.Join(" ", GUI.screen));
    }

    [Fact]
    public void OptionsAreKeptWithinTheirLimits()
    {
        // Out-of-range values are clamped rather than refused. A 45-character author is cut to 40,
        // 9 colours become 6, 12 columns become 9, and 1 colour is raised to 2.
        Click("Options");
        Type("Author", new string('a', 45));
        Type("Colours", "9");
        Type("Columns", "12");
        Assert.Equal(40, Saved().GetString("author").Length);
        Assert.Equal(6, Saved().GetNumber("numberOfColours"));
        Assert.Equal(9, Saved().GetNumber("numberOfColumns"));
        Type("Colours", "1");
        Assert.Equal(2, Saved().GetNumber("numberOfColours"));
    }

    [Fact]
    public void AnItemMustFitOnTheBoardAndClearsTheCellsItCovers()
    {
        // Cells are addressed column first, then row. A PetBox at column 8 would cover column 9,
        // which lies off a 9-column board (GetCell(9, 0) is null), so the check fails. At (0, 0)
        // the PetBox covers columns 0 to 1 and rows 0 to 1 and sets those cells to None, while (2,
        // 0) keeps its Normal item.
        Assert.False(EditorGui.CheckItem(8, 0, ItemKind.PetBox));
        Assert.True(EditorGui.CheckItem(7, 7, ItemKind.Bomb));
        Assert.True(EditorGui.CheckItem(0, 0, ItemKind.PetBox));
        Assert.Equal(ItemKind.None, EditorGui.GetCell(1, 1).startItem);
        Assert.Equal(ItemKind.None, EditorGui.GetCell(0, 1).startItem);
        Assert.Equal(ItemKind.Normal, EditorGui.GetCell(2, 0).startItem);
        Assert.Null(EditorGui.GetCell(9, 0));

        // Builds a new level, makes it current, and widens its column count to 5 directly. A Bomb
        // at the corner still passes the check.
        var level = EditorGui.CreateNewLevel(2, 3);
        EditorGui.OnLevelChanged(level);
        level.numberOfColumns = 5;
        Assert.True(EditorGui.CheckItem(0, 0, ItemKind.Bomb));
    }

    [Fact]
    public void ShiftsMoveTheShownPartOrGrowTheBoard()
    {
        // A Key placed at (0, 0) moves one column with ShiftRight and one row with ShiftDown. Each
        // opposite shift brings it back to (0, 0).
        EditorGui.GetCell(0, 0).startItem = ItemKind.Key;
        EditorGui.ShiftRight();
        Assert.Equal(ItemKind.Key, EditorGui.GetCell(1, 0).startItem);
        EditorGui.ShiftLeft();
        Assert.Equal(ItemKind.Key, EditorGui.GetCell(0, 0).startItem);
        EditorGui.ShiftDown();
        Assert.Equal(ItemKind.Key, EditorGui.GetCell(0, 1).startItem);
        EditorGui.ShiftUp();
        Assert.Equal(ItemKind.Key, EditorGui.GetCell(0, 0).startItem);
    }

    [Fact]
    public void ALevelSurvivesItsJson()
    {
        // The level fills the nested parts of the format: author, win condition, a caged and
        // coloured cell, a target, a generator and a tutorial step.
        var level = EditorGui.CreateNewLevel(2, 3);
        level.author = "Ann";
        level.WinCondition = WinCondition.Jelly;
        level.rows[1].cells[2].cage = true;
        level.rows[1].cells[2].startColor = ColorKind.Blue;
        level.TargetCandies.Add(new ItemCount { ItemKind = ItemKind.Harvest, Count = 4 });
        level.ItemGenerator.Add(new ItemGeneratorConfig { ItemKind = ItemKind.Bomb, Interval = 5 });
        level.tutorial.Add(new TutorialStep { rows = new System.Collections.Generic.List<TutorialRow> { new TutorialRow { cells = new System.Collections.Generic.List<TutorialCell> { new TutorialCell { canMove = true } } } } });
        var json = level.Serialize();
        var copy = LevelConfig.Deserialize(json, new GameObject().AddComponent<LevelConfig>());
        // Deserialising into a fresh LevelConfig and serialising again must give the same JSON
        // string, so no field is lost or reordered.
        Assert.Equal(json, copy.Serialize());
        Assert.True(copy.rows[1].cells[2].cage);
        // An empty string gives null instead of filling the LevelConfig passed in.
        Assert.Null(LevelConfig.Deserialize(string.Empty, copy));
    }
}
