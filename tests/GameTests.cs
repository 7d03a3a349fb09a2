/*
 * Plays the game end to end from scene 0 by sending typed commands through Commands.Run, the way a
 * player would. Play treats any non-null reply as a failure, while queries such as look and where
 * return text that the tests parse. Clicks and drags aim at the pixel that `where` reports for an
 * object name or a world point, so input lands where the target appears on screen. EnterLevel,
 * EnterBattle and Revisit chain clicks with waits long enough for the scene loads. The tests then
 * check scene names, Game.Profile and the save files under Application.persistentDataPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Banner;
using Model.Battle;
using Profile;
using UI.Screen;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The game's jobs 1-19, each played from scene 0 through the player's typed commands.
/// </summary>
public sealed class GameTests : EngineTest
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts from a fresh Game.Start.
    /// </summary>
    public GameTests() => Game.Start();

    [Fact]
    public void MainMenuShowsOnSceneZero()
    {
        Assert.Equal("MainMenu", Scene);
        Assert.IsType<MainMenuScreen>(Game.Screens.CurrentScreen);
        Assert.Contains("screen MainMenuScreen", Commands.Run("look"));
    }

    /// <summary>
    /// At 0.2 s the fade is partway, with alpha strictly between 0.05 and 0.95, and the menu scene
    /// is still active, so the load waits for the fade in. After 2 s more, Level1 is loaded and the
    /// loading screen is inactive with alpha 0.
    /// </summary>
    [Fact]
    public void StartLevelFadesTheLoadingScreenAroundTheLoad()
    {
        Play("click Level1Button", "wait 0.2");
        var fade = Object.FindObjectOfType<LoadingScreen>().GetComponent<CanvasGroup>();
        Assert.InRange(fade.alpha, 0.05f, 0.95f);
        Assert.Equal("MainMenu", Scene);
        Play("wait 2");
        Assert.Equal("Level1", Scene);
        Assert.False(fade.gameObject.activeSelf);
        Assert.Equal(0f, fade.alpha);
    }

    [Fact]
    public void ClearSaveDeletesProfileAndLevelStates()
    {
        EnterLevel();
        ClickAt("Pickup");
        Play("wait 1", "click ExitToMenuButton", "wait 0.1");
        // The files are counted recursively here; ClearSave must then remove every file, not just
        // the top-level profile.
        Assert.Equal(2, Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories).Length);
        Play("click ClearSaveButton");
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories));
        Assert.Null(Game.Profile.Player.Map);
        EnterLevel();
        Assert.Contains("GameStatus: 0|0|0", Commands.Run("look"));
    }

    [Fact]
    public void ExitQuits()
    {
        Play("click ExitButton");
        // Clicking ExitButton must stop the engine loop.
        Assert.False(Engine.Running);
    }

    [Fact]
    public void EnteringAMapSavesItCentresTheCameraAndShowsResources()
    {
        EnterLevel();
        Assert.Equal("Level1", Game.Profile.Player.Map);
        // Directory.GetFiles without a search option lists only the top level, and Single requires
        // exactly one saved file there.
        Assert.Contains("\"Level1\"", File.ReadAllText(Directory.GetFiles(Application.persistentDataPath).Single()));
        Assert.True(Vector3.Distance(Find<Hero>().Position, Find<CameraController>().transform.position) < 0.001f);
        Assert.Contains("GameStatus: 0|0|0", Commands.Run("look"));
    }

    [Fact]
    public void HeroWalksTheShortestLandPathAndComesBackToItsCell()
    {
        EnterLevel();
        var (map, state) = (Find<MapView>(), Find<MapObjectsState>());
        var steps = new List<Vector2Int>();
        // The expected steps include moves along x only, such as (4,7) to (5,7). An update with id
        // "hero.y" must therefore arrive at every step even when y is unchanged, with hero.x
        // already set.
        state.OnUpdate += (id, _) =>
        {
            if (id == "hero.y")
            {
                steps.Add(new Vector2Int(state["hero.x"], state["hero.y"]));
            }
        };
        ClickCell(6, 7);
        var marker = Named("TargetMarker").Single();
        Play("wait 3");
        Assert.False(marker.gameObject.activeSelf);
        Assert.Equal(new[] { V(4, 5), V(4, 6), V(4, 7), V(5, 7), V(6, 7) }, steps);
        Assert.All(steps, cell => Assert.Equal(TerrainType.Land, map[cell].type));
        // After leaving and re-entering the level, the hero must start on the cell it walked to,
        // so its position is saved.
        Revisit();
        Assert.True(Vector3.Distance(Find<MapView>().CellCoordToPosition(V(6, 7)), Find<Hero>().Position) < 0.001f);
    }

    [Fact]
    public void FogOpensAroundTheWalkingHeroAndStaysOpen()
    {
        EnterLevel();
        var state = Find<MapObjectsState>();
        var cloud = Cloud(6, 7);
        // c4_4 is open at the start while c6_7 is still fogged.
        Assert.Equal((1, 0), (state["c4_4"], state["c6_7"]));
        ClickCell(6, 7);
        Play("wait 3.5");
        Assert.Equal(1, state["c6_7"]);
        Assert.False(cloud.gameObject.activeSelf);
        Revisit();
        // After a revisit there is no active cloud over (6,7), while the cloud over the unvisited
        // (9,1) is still active.
        Assert.Null(Cloud(6, 7));
        Assert.NotNull(Cloud(9, 1));
    }

    [Fact]
    public void PickupAddsItemsSavesShowsAnEffectAndStaysCollected()
    {
        EnterLevel();
        var pickup = Named("Pickup").Single().gameObject;
        Assert.Equal(0, Find<MapCollectable>().FactionId);
        ClickAt("Pickup");
        Play("wait 1");
        // Reading the four profile entries: 100 gold, 20 ru, 5 re and one small_warriors squad.
        Assert.Equal((100, 20, 5, 1), (Game.Profile.Player["gold"], Game.Profile.Player["ru"], Game.Profile.Player["re"], Game.Profile.Player["small_warriors"]));
        // The exact text "gold": 100, with its space, must appear in the single saved file.
        Assert.Contains("\"gold\": 100", File.ReadAllText(Directory.GetFiles(Application.persistentDataPath).Single()));
        var look = Commands.Run("look");
        Assert.Contains("GameStatus: 100|20|5", look);
        Assert.Contains("gold: 100|ru: 20|re: 5|small_warriors: 1", look);
        Assert.False(pickup.activeSelf);
        Revisit();
        // The collected pickup must stay gone after re-entering, so its state is restored from the
        // save.
        Assert.Equal("no active Pickup", Commands.Run("where Pickup"));
    }

    [Fact]
    public void WatchTowerOpensTheFogAroundIt()
    {
        EnterLevel();
        var state = Find<MapObjectsState>();
        Assert.Equal((0, 0), (state["c0_9"], Find<MapWatchTower>().FactionId));
        ClickAt("WatchTower");
        Play("wait 2");
        Assert.Equal(1, state["c0_9"]);
    }

    [Fact]
    public void PortalLoadsItsTargetMapAndRecordsIt()
    {
        EnterLevel();
        Assert.Equal(0, Find<MapPortal>().FactionId);
        ClickAt("Portal");
        // At 1.3 s the scene is still Level1 but the profile already records Level2, so the target
        // map is saved before the load finishes.
        Play("wait 1.3");
        Assert.Equal(("Level1", "Level2"), (Scene, Game.Profile.Player.Map));
        Play("wait 3");
        Assert.Equal("Level2", Scene);
        ClickAt("Portal");
        Play("wait 4");
        Assert.Equal(("Level1", "Level1"), (Scene, Game.Profile.Player.Map));
    }

    [Fact]
    public void EnemyArmyStoresItsLineupAndStaysReadyAfterARetreat()
    {
        EnterBattle();
        // Entries are sorted by slot key: slot 1 holds small_warriors and slot 2 holds
        // med_archers.
        Assert.Equal(new[] { "1 small_warriors", "2 med_archers" }, Game.Profile.Player.EnemySquad.OrderBy(squad => squad.Key).Select(squad => $"{squad.Key} {squad.Value.id}"));
        Play("click RetreatButton", "wait 3");
        Assert.Equal("Level1", Scene);
        Assert.StartsWith("Army ", Commands.Run("where Army"));
        Assert.Equal(0, Find<EnemyArmy>().FactionId);
        // A retreat leaves the army on the map under faction 0 and clears the stored enemy lineup
        // to null.
        Assert.Null(Game.Profile.Player.EnemySquad);
    }

    [Fact]
    public void CameraPansZoomsAndClampsOnBattleAndMap()
    {
        // A 40 px drag with button 1 must move the rig in x. A drag across most of the screen must
        // stop with |x| at exactly 5. Scrolling sets the camera's local z, and a scroll of 100
        // must stop at -10. The same checks run on the battle scene and on the map.
        void PanZoomClamp()
        {
            var rig = Find<CameraController>().transform;
            var start = rig.position;
            Play("mouse 640 360", "press 1", "mouse 600 360", "wait 0.05", "release 1");
            Assert.NotEqual(start.x, rig.position.x, 2);
            Play("mouse 1250 360", "press 1", "mouse 20 360", "wait 0.05", "release 1");
            Assert.Equal(5f, Math.Abs(rig.position.x));
            Play("scroll -4");
            Assert.Equal(-8f, Camera.main.transform.localPosition.z, 3);
            Play("scroll 100");
            Assert.Equal(-10f, Camera.main.transform.localPosition.z, 3);
        }
        EnterBattle();
        PanZoomClamp();
        Play("click RetreatButton", "wait 3");
        PanZoomClamp();
    }

    [Fact]
    public void ExitToMenuLoadsBuildIndexZero()
    {
        EnterLevel();
        Play("click ExitToMenuButton", "wait 0.1");
        Assert.Equal("MainMenu", Scene);
        Assert.IsType<MainMenuScreen>(Game.Screens.CurrentScreen);
    }

    [Fact]
    public void LineupDragsAreSavedToTheProfile()
    {
        EnterLevel();
        ClickAt("Pickup");
        Play("wait 1");
        EnterBattle(false);
        var grid = Object.FindObjectsOfType<GridView>().ToDictionary(view => view.name);
        var (reserve, field, enemy) = (grid["ReserveGrid"], grid["PlayerGrid"], grid["EnemyGrid"]);
        // Each grid index gives a world point, and SquadAt reads the squad id standing there, or
        // null when the spot is empty.
        Assert.Equal(new[] { "small_warriors", null, null, "med_archers", null, "med_horsemen", "small_warriors", null, "small_warriors", "med_archers" },
            new[] { reserve[0], reserve[1], reserve[2], field[0], field[1], field[2], field[3], enemy[0], enemy[1], enemy[2] }.Select(point => SquadAt(point)?.Id));

        Drag(reserve[0], field[1]);
        // Reserve slot 0 still shows small_warriors after one squad is dragged out of it.
        Assert.Equal(("small_warriors", "small_warriors"), (SquadAt(field[1]).Id, SquadAt(reserve[0]).Id));
        Drag(field[1], field[5]);
        Assert.Equal(("small_warriors", null), (SquadAt(field[5]).Id, SquadAt(field[1])?.Id));
        Drag(field[5], reserve[2]);
        Drag(field[0], field[2]);
        Play("wait 0.5");
        // Dropping field[0] onto the occupied field[2] leaves med_archers in place. The squad
        // dropped on reserve[2] does not stay in that slot.
        Assert.Equal(("med_archers", null), (SquadAt(field[0]).Id, SquadAt(reserve[2])?.Id));
        // A new ProfileController is read rather than Game.Profile, so the lineup must have
        // reached what a new instance loads.
        var saved = ScriptableObject.CreateInstance<ProfileController>().Player.PlayerSquad;
        Assert.Equal(new[] { "0 med_archers", "2 med_horsemen", "3 small_warriors" }, saved.OrderBy(squad => squad.Key).Select(squad => $"{squad.Key} {squad.Value.id}"));
    }

    [Fact]
    public void BattleWakesTheUnitsFightsAndRecordsTheWin()
    {
        EnterBattle();
        Play("click StartBattleButton");
        Assert.All(Object.FindObjectsOfType<UnitView>(), unit => Assert.True(unit.enabled));
        // 45 units are expected, as 5 × 9.
        Assert.Equal(5 * 9, Object.FindObjectsOfType<UnitView>().Length);
        var arrows = false;
        // Polls in 0.1 s steps for up to 600 steps, that is 60 s of game time, and stops as soon
        // as a win is recorded. Arrows only need to be seen at one of the polls.
        for (var i = 0; i < 600 && Game.Profile.Player["win"] == 0; i++)
        {
            Play("wait 0.1");
            arrows |= Named("Arrow(Clone)").Any();
        }
        Assert.True(arrows);
        Assert.Equal(1, Game.Profile.Player["win"]);
        Play("wait 3");
        Assert.Equal("Level1", Scene);
        Revisit();
        Assert.Equal("no active Army", Commands.Run("where Army"));
    }

    [Fact]
    public void RetreatGoesBackToTheMapWithNoBattle()
    {
        EnterBattle();
        Play("click RetreatButton");
        // Units are disabled right on the retreat click, before the scene changes.
        Assert.All(Object.FindObjectsOfType<UnitView>(), unit => Assert.False(unit.enabled));
        Play("wait 3");
        Assert.Equal(("Level1", 0), (Scene, Game.Profile.Player["win"]));
    }

    [Fact]
    public void MapLaysTilesWithBordersAndRaisesTheGround()
    {
        EnterLevel();
        var map = Find<MapView>();
        // A tile is matched by its raised position, the cell centre at that cell's height, within
        // 0.001.
        CellView Tile(int x, int y) => Object.FindObjectsOfType<CellView>().Single(tile => Vector3.Distance(tile.transform.position, map.CellCoordToPosition(V(x, y), map.GetHeight(V(x, y)))) < 0.001f);
        int Borders(CellView tile, string name) => Object.FindObjectsOfType<Transform>().Count(border => border.parent == tile.transform && border.name == name);
        Assert.Equal(70, Object.FindObjectsOfType<CellView>().Length);
        // Water is named "water" but reports TerrainType.Empty, and grass at (4,7) sits at height
        // 0.2.
        Assert.Equal(("grass", 0.2f, "water", TerrainType.Empty), (Tile(4, 7).name, Tile(4, 7).transform.position.y, Tile(5, 6).name, Tile(5, 6).TerrainType));
        Assert.Equal((4, 0), (Borders(Tile(4, 7), "Downhill(Clone)"), Borders(Tile(4, 7), "BorderRocks(Clone)")));
        Assert.Equal((0, 3), (Borders(Tile(0, 5), "Downhill(Clone)"), Borders(Tile(0, 5), "BorderRocks(Clone)")));
        // A point 0.3 and 0.2 off the centre of (6,7) must still map back to that cell.
        Assert.Equal(V(6, 7), map.PositionToCellCoord(map.CellCoordToPosition(V(6, 7)) + new Vector3(0.3f, 0f, 0.2f)));
        Assert.Equal(0.2f, Find<TriangularHeightMap>().GetComponent<MeshFilter>().sharedMesh.vertices.Max(vertex => vertex.y), 3);
    }

    [Fact]
    public void LegacyBattleDragsSnapsPansStartsAndRestarts()
    {
        Play("click LegacyBattleButton", "wait 2");
        var blue = Named("BlueWarriors").Single().GetComponent<SquadController>();
        // A drop at (0.3, -1.3) must snap exactly to (0.5, -1.5), since Assert.Equal on Vector3 is
        // exact.
        Drag(blue.Position, new Vector3(0.3f, 0f, -1.3f));
        Assert.Equal(new Vector3(0.5f, 0f, -1.5f), blue.Position);
        var rig = Find<CameraController>().transform;
        var start = rig.position;
        // Dragging empty ground from x 3 to x 2 must move the rig about 1 in the opposite
        // direction, so the ground follows the cursor.
        Drag(new Vector3(3f, 0f, 0f), new Vector3(2f, 0f, 0f));
        Assert.Equal(1f, rig.position.x - start.x, 1);
        Play("click StartButton");
        Assert.All(Object.FindObjectsOfType<UnitView>(), unit => Assert.True(unit.enabled));
        Play("click RestartButton", "wait 0.1");
        // Restart reloads the battle: the old squad counts as destroyed, and a new BlueWarriors
        // stands at its starting point with units disabled.
        Assert.True(blue == null);
        Assert.Equal(new Vector3(-1.5f, 0f, -2.5f), Named("BlueWarriors").Single().position);
        Assert.All(Object.FindObjectsOfType<UnitView>(), unit => Assert.False(unit.enabled));
    }

    [Fact]
    public void BannerBuildsItsMeshFacesTheCameraAndBobs()
    {
        EnterLevel();
        var banner = Find<BannerController>();
        var flag = banner.GetComponentInChildren<BannerGenerator>();
        Assert.Equal(4, flag.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        var material = flag.GetComponent<MeshRenderer>().sharedMaterial;
        // The three colours are checked in order: main white, secondary blue, symbol red.
        Assert.Equal((Color.white, Color.blue, Color.red), (material.GetColor("_Color"), material.GetColor("_SecondaryColor"), material.GetColor("_SymbolColor")));
        // The banner's forward must equal the camera's forward with its y part removed and then
        // normalized, so the banner faces the camera only around the vertical axis.
        var look = Camera.main.transform.forward;
        look.y = 0f;
        Assert.True(Vector3.Distance(look.normalized, banner.transform.forward) < 0.001f);
        var height = flag.transform.localPosition.y;
        Play("wait 0.15");
        Assert.NotEqual(height, flag.transform.localPosition.y);
    }

    private static string Scene => SceneManager.GetActiveScene().name;

    private static Vector2Int V(int x, int y) => new Vector2Int(x, y);

    private static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    private static IEnumerable<Transform> Named(string name) => Object.FindObjectsOfType<Transform>().Where(found => found.name == name);

    private static void Play(params string[] lines)
    {
        foreach (var line in lines)
        {
            // Action commands reply null. Any text back, such as an error, fails the test at that
            // command.
            Assert.Null(Commands.Run(line));
        }
    }

    private static void EnterLevel() => Play("click Level1Button", "wait 2");

    /// <summary>
    /// Pass false when Level1 is already entered, as the lineup test does after its pickup.
    /// </summary>
    private static void EnterBattle(bool enterLevel = true)
    {
        if (enterLevel)
        {
            EnterLevel();
        }
        ClickAt("Army");
        Play("wait 5");
        Assert.Equal("Battle", Scene);
    }

    /// <summary>
    /// Back to the menu and into Level1 again.
    /// </summary>
    private static void Revisit() => Play("click ExitToMenuButton", "wait 0.1", "click Level1Button", "wait 2");

    /// <summary>
    /// The pixel that `where` gives for an object's name or a world point.
    /// </summary>
    private static string Pixel(string where) => string.Join(' ', Commands.Run("where " + where).Split('\n')[0].Split(' ').TakeLast(2));

    /// <summary>
    /// Formats invariantly, so a culture that writes decimal commas still produces coordinates the
    /// command can read.
    /// </summary>
    private static string Pixel(Vector3 point) => Pixel(FormattableString.Invariant($"{point.x} {point.y} {point.z}"));

    private static void ClickAt(string name) => Play("mouse " + Pixel(name), "press 0", "release 0");

    private static void ClickCell(int x, int y) => Play("mouse " + Pixel(Find<MapView>().CellCoordToPosition(V(x, y))), "press 0", "release 0");

    /// <summary>
    /// The 0.05 s wait between the move and the release gives the drag at least one frame at the
    /// target before the button is released.
    /// </summary>
    private static void Drag(Vector3 from, Vector3 to) => Play("mouse " + Pixel(from), "press 0", "mouse " + Pixel(to), "wait 0.05", "release 0");

    /// <summary>
    /// Matches within 0.001. SingleOrDefault throws if two squads share a point and returns null
    /// when none is there.
    /// </summary>
    private static SquadController SquadAt(Vector3 point) => Object.FindObjectsOfType<SquadController>().SingleOrDefault(squad => Vector3.Distance(squad.Position, point) < 0.001f);

    /// <summary>
    /// Finds an active cloud one unit above the cell centre, or null when that cell has no visible
    /// cloud.
    /// </summary>
    private static Transform Cloud(int x, int y) => Named("Cloud(Clone)").FirstOrDefault(cloud => cloud.gameObject.activeInHierarchy && Vector3.Distance(cloud.position, Find<MapView>().CellCoordToPosition(V(x, y)) + Vector3.up) < 0.001f);
}
