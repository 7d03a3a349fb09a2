// Stands in for the engine's player (Unity can't run here): it makes the assets and scenes and plays typed input.
using System;
using System.Linq;
using System.Reflection;
using Banner;
using Model.Battle;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The build list's scenes, made in code as the scene files would hold them.
/// </summary>
public static partial class Game
{
    /// <summary>
    /// A half turn about y: the red squads in LegacyBattle, at positive z, face the blue ones at
    /// negative z.
    /// </summary>
    private static readonly Quaternion FacingBack = Quaternion.Euler(0f, 180f, 0f);

    private static void MainMenu()
    {
        // The menu scene holds only this state object, wired to the shared screens and loader.
        Set(Obj("MainMenuState").AddComponent<MainMenuState>(), ("uiController", Screens), ("sceneLoader", Loader));
    }

    private static void Level1()
    {
        // Cells are (x, y) on the 10 by 10 map; the hero starts at (4, 4), clear of every hill and
        // water cell.
        var (map, state) = Level("Level1", V(4, 4), new[] { V(4, 7), V(3, 8), V(4, 8) }, new[] { V(5, 6), V(6, 5), V(6, 6) });
        // ResourceData is private to MapCollectable, so its items are made by reflection;
        // small_warriors is a squad id from MakeAssets.
        var resource = typeof(MapCollectable).GetNestedType("ResourceData", BindingFlags.NonPublic);
        var items = ArrayOf(resource, new[] { ("gold", 100), ("ru", 20), ("re", 5), ("small_warriors", 1) }
            .Select(item => Set(Activator.CreateInstance(resource, true), ("id", item.Item1), ("value", item.Item2))));
        Set(Obj("Pickup").AddComponent<MapCollectable>(), ("map", map), ("levelState", state), ("profile", Profile), ("effectController", Effects),
            ("id", "obj.pickup"), ("items", items), ("coord", V(6, 3)));
        Set(Obj("WatchTower").AddComponent<MapWatchTower>(), ("map", map), ("coord", V(1, 7)));
        // Portal targets must match scene names added in Start; Level2's portal leads back here.
        Portal(map, state, "Level2", V(7, 2));

        // Position ids 1 and 2 get squad ids that SquadsConfiguration was given in MakeAssets.
        var enemy = Set(new ArmyDescription(), ("enemyName", "Red army"), ("squads", new[]
        {
            Set(new SquadPosition(), ("positionId", 1), ("squadId", "small_warriors")),
            Set(new SquadPosition(), ("positionId", 2), ("squadId", "med_archers")),
        }));
        var army = Obj("Army");
        Set(army.AddComponent<EnemyArmy>(), ("map", map), ("levelState", state), ("playerProfile", Profile), ("sceneLoader", Loader),
            ("enemy", enemy), ("id", "e.army"), ("coord", V(7, 5)));
        var banner = Obj("Banner", army);
        banner.transform.localPosition = Vector3.up;
        // Index 1 of the settings' prefabs is copied under the Banner child, one unit above the
        // army's origin.
        var flag = Object.Instantiate(Banners.Prefabs[1], banner.transform);
        // Unity's Instantiate adds a (Clone) suffix, so the copy is given back the prefab's plain
        // name.
        flag.name = Banners.Prefabs[1].name;
        // The generator is taken from the copy, not the prefab, so the controller drives the
        // object it shows.
        Set(banner.AddComponent<BannerController>(), ("settings", Banners), ("viewObject", flag), ("generator", flag.GetComponent<BannerGenerator>()), ("selected", true));
        // The army is turned last, and the banner, as its child, turns with it.
        army.transform.rotation = Quaternion.Euler(0f, 120f, 0f);
    }

    private static void Level2()
    {
        var (map, state) = Level("Level2", V(5, 5), new[] { V(3, 8), V(4, 8) }, new[] { V(6, 6), V(7, 6) });
        Portal(map, state, "Level1", V(3, 7));
    }

    /// <summary>
    /// A 10x10 map of grass (MapView's default outline cut), with hills one step high and water, its
    /// ground, state, hero, camera, level and fog.
    /// </summary>
    private static (MapView, MapObjectsState) Level(string levelId, Vector2Int heroCell, Vector2Int[] hills, Vector2Int[] water)
    {
        var ground = Obj("HeightMap");
        ground.transform.position = new Vector3(-5.5f, 0f, -4.8f);
        ground.AddComponent<MeshFilter>();
        var heightMap = Set(ground.AddComponent<TriangularHeightMap>(), ("size", new Vector2Int(21, 21)));

        var map = Set(Obj("Map").AddComponent<MapView>(), ("settings", Tiles), ("heightMap", heightMap));
        Editor(map, "OnValidate");
        // The cells are copied into a flat array in x-major order: cell (x, y) sits at x * Size.y
        // + y, so on a 10 by 10 map cell (3, 8) is at index 38.
        var cells = new CellData[map.Size.x * map.Size.y];
        for (var x = 0; x < map.Size.x; x++)
        {
            for (var y = 0; y < map.Size.y; y++)
            {
                var cell = cells[x * map.Size.y + y] = map[x, y];
                // Land cells take the tile id grass and all others get null, matching the ids of
                // the tiles made in MakeAssets.
                cell.id = cell.type == TerrainType.Land ? "grass" : null;
            }
        }
        // Hills are set before water, so a cell in both lists would end up as water with height 1.
        foreach (var hill in hills)
        {
            map[hill].height = 1;
        }
        foreach (var lake in water)
        {
            map[lake].type = TerrainType.Empty;
            map[lake].id = "water";
        }
        map.SetData(map.Size, cells);

        var state = Set(Obj("MapState").AddComponent<MapObjectsState>(), ("levelId", levelId));
        var marker = Obj("TargetMarker");
        // The hero, the level objects and the clouds all get the same map and MapObjectsState.
        var hero = Set(Obj("Hero").AddComponent<Hero>(), ("map", map), ("levelState", state), ("coord", heroCell), ("moveTargetMarker", marker.transform), ("cellMoveTime", 0.5f));
        var camera = CameraRig(new Vector3(45f, 0f, 0f), Vector3.zero);
        Set(Obj("LevelState").AddComponent<LevelState>(), ("hero", hero), ("uiController", Screens), ("playerProfile", Profile), ("cameraController", camera));
        Set(Obj("Clouds").AddComponent<MapClouds>(), ("map", map), ("profile", Profile), ("sceneLoader", Loader), ("levelState", state),
            ("cloudPrefabs", new[] { cloudPrefab.transform }), ("size", map.Size));
        // Returned so that Level1 and Level2 can wire their portals, pickup and army to this same
        // map and state.
        return (map, state);
    }

    private static void Portal(MapView map, MapObjectsState state, string target, Vector2Int coord)
    {
        Set(Obj("Portal").AddComponent<MapPortal>(), ("map", map), ("profile", Profile), ("sceneLoader", Loader), ("levelState", state), ("targetWorld", target), ("coord", coord));
    }

    /// <summary>
    /// The player's squads stand at +z facing the enemy at -z; the camera looks at them from behind the reserve.
    /// </summary>
    private static void Battle()
    {
        // The grids sit at z 2 for the player, -3 for the enemy and 5 for the reserve; the two
        // battle grids are 4 by 4 and the reserve is 1 by 3.
        var camera = CameraRig(new Vector3(50f, 180f, 0f), new Vector3(0f, 0f, 1f));
        var reserve = Obj("Reserve");
        // The reserve grid is made under the same object passed as reserveObject, so it moves and
        // activates with that object.
        Set(Obj("BattleState").AddComponent<BattleState>(), ("sceneLoader", Loader), ("uiController", Screens), ("cameraController", camera),
            ("playerProfile", Profile), ("squadsConfiguration", Squads),
            ("playerGrid", Grid("PlayerGrid", null, new Vector3(0f, 0f, 2f), new Vector2Int(4, 4))),
            ("enemyGrid", Grid("EnemyGrid", null, new Vector3(0f, 0f, -3f), new Vector2Int(4, 4))),
            ("reserveGrid", Grid("ReserveGrid", reserve, new Vector3(0f, 0f, 5f), new Vector2Int(1, 3))),
            ("reserveObject", reserve), ("selectionMarker", Obj("SelectionMarker")), ("canPlaceMarker", Obj("CanPlaceMarker")), ("canNotPlaceMarker", Obj("CanNotPlaceMarker")));
    }

    private static GridView Grid(string name, GameObject parent, Vector3 position, Vector2Int size)
    {
        var grid = Set(Obj(name, parent).AddComponent<GridView>(), ("size", size));
        grid.transform.position = position;
        grid.Generate();
        return grid;
    }

    private static void LegacyBattle()
    {
        var camera = CameraRig(new Vector3(45f, 0f, 0f), Vector3.zero);
        Set(Obj("LegacyBattleUI").AddComponent<LegacyBattleUI>(), ("start", Button("StartButton")), ("restart", Button("RestartButton")), ("cameraController", camera));
        // Blue is faction 0 at negative z, facing +z; red is faction 1 at z 2.5, turned by
        // FacingBack.
        PlaceSquad("BlueWarriors", "small_warriors", 0, new Vector3(-1.5f, 0f, -2.5f), Quaternion.identity);
        PlaceSquad("BlueArchers", "med_archers", 0, new Vector3(0.5f, 0f, -3.5f), Quaternion.identity);
        PlaceSquad("RedWarriors", "small_warriors", 1, new Vector3(-0.5f, 0f, 2.5f), FacingBack);
        PlaceSquad("RedHorsemen", "med_horsemen", 1, new Vector3(1.5f, 0f, 2.5f), FacingBack);
    }

    private static void PlaceSquad(string name, string id, int factionId, Vector3 position, Quaternion rotation)
    {
        // GetSquadPrefab takes the squad ids from MakeAssets; the copy is then named, placed and
        // given its faction.
        var squad = Object.Instantiate(Squads.GetSquadPrefab(id));
        squad.name = name;
        squad.transform.SetPositionAndRotation(position, rotation);
        squad.SetFaction(factionId);
    }

    /// <summary>
    /// A CameraController rig with its camera 10 units back, the distance the screens zoom from.
    /// </summary>
    private static CameraController CameraRig(Vector3 angles, Vector3 position)
    {
        // The camera is a child 10 units back along the rig's local -z, so turning the rig swings
        // the camera around the rig's position.
        var rig = Obj("CameraRig");
        rig.transform.position = position;
        var camera = Obj("Camera", rig).AddComponent<Camera>();
        camera.transform.localPosition = new Vector3(0f, 0f, -10f);
        return Set(rig.AddComponent<CameraController>(), ("controlCamera", camera), ("cameraEulerAngles", angles));
    }

    private static Vector2Int V(int x, int y) => new Vector2Int(x, y);
}
