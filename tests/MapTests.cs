/*
 * Tests for the hex map cover several behaviours: paths from FindInvertedPath, objects placed on
 * cells, hex distance, resizing a MapView in the editor, and putting the hero back on a saved
 * cell. Each test builds a MapView through MakeMap from an array of land cells. Private fields are
 * set by reflection, and the test edits single cells in the array first. Objects go on afterwards
 * through the view. Paths come back from the target to the start, so AssertWalk checks that the
 * start is the last entry and that each pair of neighbouring entries is one hex step apart.
 */
using System.Collections.Generic;
using System.Reflection;
using Model.Battle;
using Model.Battle.Map;
using UnityEngine;
using Xunit;

public sealed class MapTests : EngineTest
{
    /// <summary>
    /// Grids are Side by Side unless a size is passed. From and To share y = 2 at the two ends,
    /// four steps apart in a straight line.
    /// </summary>
    private const int Side = 5;
    private static readonly Vector2Int From = new Vector2Int(0, 2);
    private static readonly Vector2Int To = new Vector2Int(4, 2);

    /// <summary>
    /// Counts Touch calls, so a test can check whether the view passed a touch on to the object.
    /// </summary>
    private sealed class Pickup : ICellObject
    {
        public int Touches;
        public void Touch() => Touches++;
    }

    private static CellData[] LandCells(int side = Side)
    {
        // Only id is set here. Tests change type, neighbours or height on single cells before the
        // array goes to MakeMap.
        var cells = new CellData[side * side];
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] = new CellData { id = "land" };
        }
        return cells;
    }

    /// <summary>
    /// The array is indexed x * Side + y, so cell (1, 2) is entry 7. This only matches arrays that
    /// are Side cells wide.
    /// </summary>
    private static CellData Cell(CellData[] cells, int x, int y) => cells[x * Side + y];

    /// <summary>
    /// A map as the game has it: a MapView with its tiles settings, given its cells.
    /// </summary>
    private static MapView MakeMap(CellData[] cells, int side = Side)
    {
        var settings = ScriptableObject.CreateInstance<TilesSettings>();
        // The private tiles field is given an empty array by reflection, so the settings hold an
        // empty tile list rather than an unset field.
        typeof(TilesSettings).GetField("tiles", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(settings, new TilesSettings.TileSettings[0]);
        var view = new GameObject("map").AddComponent<MapView>();
        typeof(MapView).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, settings);
        view.SetData(new Vector2Int(side, side), cells);
        return view;
    }

    private static void AssertWalk(List<Vector2Int> path, int count)
    {
        Assert.Equal(count, path.Count);
        // An inverted path ends at the start cell, so the start is checked at the last index.
        Assert.Equal(From, path[^1]);
        for (int i = 1; i < path.Count; i++)
        {
            Assert.Equal(1, Map.CubeDistance(path[i - 1], path[i]));
        }
    }

    [Fact]
    public void The_shortest_path_lists_the_target_first()
    {
        var cells = LandCells();
        // Closed only for leaving (1, 2) eastwards: the walk westwards through it stays open.
        Cell(cells, 1, 2).neigbhors = NeigbhorsAvailable.All & ~NeigbhorsAvailable.East;

        var path = MakeMap(cells).Map.FindInvertedPath(To, From, TerrainType.Land);

        Assert.Equal(new[] { From, new Vector2Int(1, 2), new Vector2Int(2, 2), new Vector2Int(3, 2), To }, path);
    }

    [Theory]
    [InlineData("terrain")]
    [InlineData("object")]
    [InlineData("direction")]
    public void A_blocked_cell_or_direction_makes_the_hero_go_round(string blocker)
    {
        var cells = LandCells();
        if (blocker == "terrain") Cell(cells, 2, 2).type = TerrainType.Empty;
        if (blocker == "direction") Cell(cells, 1, 2).neigbhors = NeigbhorsAvailable.All & ~NeigbhorsAvailable.East;
        var view = MakeMap(cells);
        // The object is placed through the built view, not through the cell data, so it comes
        // after MakeMap.
        if (blocker == "object") view.SetObject(new Vector2Int(2, 2), new Pickup());

        var path = view.Map.FindInvertedPath(From, To, TerrainType.Land);

        // The straight way has 5 cells; a way round has 6.
        AssertWalk(path, 6);
        // Whichever way round is taken, the target still comes first.
        Assert.Equal(To, path[0]);
    }

    [Fact]
    public void A_path_to_an_object_ends_next_to_it()
    {
        var view = MakeMap(LandCells());
        view.SetObject(To, new Pickup());

        var path = view.Map.FindInvertedPath(From, To, TerrainType.Land);

        // With an object on To, the walk stops on (3, 2), the cell before it. So the path holds 4
        // cells, not 5.
        AssertWalk(path, 4);
        Assert.Equal(new Vector2Int(3, 2), path[0]);
    }

    /// <summary>
    /// (4, 2) lies beyond the cut column; (4, 7) lies outside the map's y range of 0 to 4.
    /// </summary>
    [Theory]
    [InlineData(4, 2)]
    [InlineData(4, 7)]
    public void With_no_way_the_path_holds_the_start_alone(int x, int y)
    {
        var cells = LandCells();
        // Column x = 2 is set to None for every y, which cuts From off from every cell with x
        // above 2.
        for (int i = 0; i < Side; i++)
        {
            Cell(cells, 2, i).type = TerrainType.None;
        }

        var path = MakeMap(cells).Map.FindInvertedPath(From, new Vector2Int(x, y), TerrainType.Land);

        Assert.Equal(new[] { From }, path);
    }

    [Fact]
    public void Cells_off_the_map_hold_no_objects()
    {
        var view = MakeMap(LandCells());
        var pickup = new Pickup();
        var offMap = new Vector2Int(-1, 3);

        // Setting, touching and clearing off-map cells must not throw. The map's indexer still
        // answers for (-1, 3), with no object on it.
        view.SetObject(offMap, pickup);
        view.TouchObject(offMap);
        view.ClearObject(new Vector2Int(Side, 0));

        Assert.Null(view.Map[offMap].CellObject);
        Assert.Equal(0, pickup.Touches);
    }

    /// <summary>
    /// These cases pin the hex layout. From (2, 2), a move to x + 1 with y - 1 is one step, but a
    /// move to x + 1 with y + 1 is two.
    /// </summary>
    [Theory]
    [InlineData(2, 2, 3, 1, 1)]
    [InlineData(2, 2, 3, 3, 2)]
    [InlineData(0, 4, 4, 0, 4)]
    public void CubeDistance_counts_hex_steps(int ax, int ay, int bx, int by, int steps)
    {
        Assert.Equal(steps, Map.CubeDistance(new Vector2Int(ax, ay), new Vector2Int(bx, by)));
    }

    [Fact]
    public void Resizing_in_the_editor_keeps_the_old_cells_gives_new_rows_defaults_and_replaces_the_tiles()
    {
        // Set and Invoke reach private fields and methods by name. OnValidate is the Unity message
        // for a changed inspector value, and here it is called right after size is set directly.
        void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        void Invoke(object target, string method) => target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, null);
        MapView view = null;
        Engine.MakePrefabs(() =>
        {
            var settings = ScriptableObject.CreateInstance<TilesSettings>();
            Set(settings, "tilesToAdd", new[] { new GameObject("land") });
            Set(settings, "tiles", new TilesSettings.TileSettings[0]);
            Invoke(settings, "UpdateSettings");
            view = new GameObject("map").AddComponent<MapView>();
            Set(view, "settings", settings);
            view.SetData(new Vector2Int(2, 2), LandCells(2));
            // Cell (1, 0) gets height 3 before the resize, so the test can see whether old cells
            // survive growing from 2 by 2 to 2 by 3.
            view[1, 0].height = 3;
            Set(view, "size", new Vector2Int(2, 3));
            Invoke(view, "OnValidate");
        });

        // The old cell keeps height 3, and (0, 2), which exists only in the new third y, holds 0.
        Assert.Equal((3, 0), (view[1, 0].height, view[0, 2].height));
        Assert.Equal(4, view.transform.childCount);
    }

    [Fact]
    public void Hero_comes_back_to_a_saved_cell_with_x_0()
    {
        var view = MakeMap(LandCells(10), 10);
        var state = new GameObject("state").AddComponent<MapObjectsState>();
        // A saved x of 0 is the case under test: the hero must end on (0, 6), not stay on its own
        // coord (5, 5).
        state["hero.x"] = 0;
        state["hero.y"] = 6;
        var hero = new GameObject("hero").AddComponent<Hero>();
        typeof(Hero).GetField("coord", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hero, new Vector2Int(5, 5));

        Frames(1);

        Assert.Equal(view.CellCoordToPosition(new Vector2Int(0, 6)), hero.Position);
    }
}
