// Stands in for the engine's player (Unity can't run here): it makes the assets and scenes and plays typed input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Banner;
using Model.Battle;
using Profile;
using TMPro;
using UI;
using UI.Screen;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The engine player's part: the assets as the editor saved them, the build list of scenes, the first load.
/// </summary>
public static partial class Game
{
    /// <summary>
    /// Filled once by MakeAssets and only read after that: the scene methods wire these same
    /// instances into every scene they build.
    /// </summary>
    public static UIController Screens { get; private set; }
    public static SceneLoader Loader { get; private set; }
    public static ProfileController Profile { get; private set; }
    public static TilesSettings Tiles { get; private set; }
    public static SquadsConfiguration Squads { get; private set; }
    public static TextEffectController Effects { get; private set; }
    public static BannerSettings Banners { get; private set; }

    /// <summary>
    /// The cloud prefab goes to each level's MapClouds, and the one Standard material is shared by
    /// every unit body and banner renderer.
    /// </summary>
    private static GameObject cloudPrefab;
    private static Material material;

    /// <summary>
    /// Makes the assets and the build list, then loads scene 0 and shows its first frame.
    /// </summary>
    public static void Start()
    {
        // Must run before any scene loads, since the scene methods read the assets it fills.
        Engine.MakePrefabs(MakeAssets);
        // Build indices follow call order, so MainMenu is 0 and LoadScene(0) opens the menu; these
        // names are also the strings that buttons and portals pass.
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("Level1", Level1);
        Engine.AddScene("Level2", Level2);
        Engine.AddScene("Battle", Battle);
        Engine.AddScene("LegacyBattle", LegacyBattle);
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    private static void MakeAssets()
    {
        Profile = ScriptableObject.CreateInstance<ProfileController>();
        material = new Material(Shader.Find("Standard"));

        var loading = Obj("LoadingScreen");
        var fade = loading.AddComponent<CanvasGroup>();
        // The fill image is a child object, while the CanvasGroup sits on the screen itself; the
        // LoadingScreen component, not its GameObject, becomes the loader's prefab.
        var loadingScreen = Set(loading.AddComponent<LoadingScreen>(), ("progressImage", Obj("Progress", loading).AddComponent<Image>()), ("imageCanvasGroup", fade));
        Loader = Set(ScriptableObject.CreateInstance<SceneLoader>(), ("loaderScreenPrefab", loadingScreen));

        var menu = Obj("MainMenuScreen");
        var menuScreen = menu.AddComponent<MainMenuScreen>();
        // The argument is stored with the listener, so a click calls StartLevel with Level1, which
        // must match a scene name added in Start.
        UnityEventTools.AddStringPersistentListener(Button("Level1Button", menu).onClick, menuScreen.StartLevel, "Level1");
        UnityEventTools.AddStringPersistentListener(Button("LegacyBattleButton", menu).onClick, menuScreen.StartLevel, "LegacyBattle");
        UnityEventTools.AddVoidPersistentListener(Button("ClearSaveButton", menu).onClick, menuScreen.ClearSave);
        UnityEventTools.AddVoidPersistentListener(Button("ExitButton", menu).onClick, menuScreen.Exit);

        var game = Obj("GameScreen");
        Set(game.AddComponent<GameScreen>(), ("gameStatus", Label("GameStatus", game)), ("profile", Profile), ("exitToMenuButton", Button("ExitToMenuButton", game)));

        var battle = Obj("BattleScreen");
        Set(battle.AddComponent<BattleScreen>(), ("retreat", Button("RetreatButton", battle)), ("start", Button("StartBattleButton", battle)));

        Screens = ScriptableObject.CreateInstance<UIController>();
        // ScreenReference is a private nested type, so it is found by reflection and built through
        // Activator.CreateInstance(type, true), which accepts a non-public constructor.
        var reference = typeof(UIController).GetNestedType("ScreenReference", BindingFlags.NonPublic);
        // ArrayOf builds a true ScreenReference[], since SetValue would reject an object[]; each
        // screen GameObject becomes a LazyLoadReference, in the order menu, game, battle.
        Set(Screens, ("screens", ArrayOf(reference, new[] { menu, game, battle }.Select(screen => Set(Activator.CreateInstance(reference, true), ("screenReference", (LazyLoadReference<GameObject>)screen))))));
        // Runs UIController's private OnValidate as the editor would; it must follow the Set above
        // so it sees the filled screens array.
        Editor(Screens, "OnValidate");

        var effect = Obj("TextEffect");
        Effects = Set(ScriptableObject.CreateInstance<TextEffectController>(), ("effectPrefab", Set(effect.AddComponent<TextEffect>(), ("label", effect.AddComponent<TMP_Text>()))));

        var downhill = Obj("Downhill");
        var rocks = Obj("BorderRocks");
        GameObject Tile(string id, TerrainType type)
        {
            var tile = Obj(id);
            // All tiles share one downhill object and one border-rocks object, and each tile gets
            // its own empty borders list.
            Set(tile.AddComponent<CellView>(), ("type", type), ("downhillPrefab", downhill), ("borderRocksPrefab", rocks), ("borders", new List<GameObject>()));
            return tile;
        }
        // The ids grass and water are the ones Level writes into map cells; tiles starts empty,
        // and UpdateSettings runs only after tilesToAdd is set.
        Tiles = Set(ScriptableObject.CreateInstance<TilesSettings>(), ("tilesToAdd", new[] { Tile("grass", TerrainType.Land), Tile("water", TerrainType.Empty) }), ("tiles", new TilesSettings.TileSettings[0]));
        Editor(Tiles, "UpdateSettings");

        cloudPrefab = Obj("Cloud");

        var arrow = Obj("Arrow");
        // Only the archers get the arrow; the squad ids made here are the ones Level1, its pickup
        // and LegacyBattle ask for by name.
        var warriors = Squad("small_warriors", "Warriors", Unit("Warrior", null), Upgrade(UnitType.Warrior, UnitSize.Small, 0.5f, 2f));
        var archers = Squad("med_archers", "Archers", Unit("Archer", arrow), Upgrade(UnitType.Shooter, UnitSize.Medium, 4f, 1.5f));
        var horsemen = Squad("med_horsemen", "Horsemen", Unit("Horseman", null), Upgrade(UnitType.Horseman, UnitSize.Medium, 0.6f, 3f));
        // Warriors doubles as the default prefab, and OnValidate runs only after all three fields
        // are set.
        Squads = Set(ScriptableObject.CreateInstance<SquadsConfiguration>(), ("squads", new SquadsConfiguration.SquadConfiguration[0]), ("defaultSquadPrefab", warriors), ("squadPrefabsToImport", new List<SquadController> { warriors, archers, horsemen }));
        Editor(Squads, "OnValidate");

        GameObject Flag(string name)
        {
            var flag = Obj(name);
            var renderer = flag.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = material;
            Set(flag.AddComponent<BannerGenerator>(), ("meshFilter", flag.AddComponent<MeshFilter>()), ("meshRenderer", renderer));
            return flag;
        }
        Banners = Set(ScriptableObject.CreateInstance<BannerSettings>(), ("main", new[] { new BannerSymbolParams() }), ("symbol", new[] { new BannerSymbolParams() }), ("bannerPrefabs", new[] { Flag("BlueBanner"), Flag("RedBanner") }));
    }

    private static UnitView Unit(string name, GameObject arrow)
    {
        var unit = Obj(name);
        var body = unit.AddComponent<MeshRenderer>();
        body.sharedMaterial = material;
        // A null arrow gives a melee unit with a plain WeaponEffect; otherwise an
        // ArcherWeaponEffect gets the arrow's transform.
        var weapon = arrow == null ? unit.AddComponent<WeaponEffect>() : Set(unit.AddComponent<ArcherWeaponEffect>(), ("arrowPrefab", arrow.transform));
        return Set(unit.AddComponent<UnitView>(), ("size", 0.1f), ("weaponEffect", weapon), ("renderers", new[] { body }));
    }

    private static UpgradesData Upgrade(UnitType type, UnitSize size, float attackRange, float speed)
    {
        // Only type, size, range and speed vary: archers, for example, get range 4 and speed 1.5.
        // All squads share base damage of 20 to 40 and deltas of 10 lives, 2 to 4 damage, and zero
        // range, speed and reload.
        return Set(new UpgradesData(),
            ("unitBase", Set(new UnitData(), ("type", type), ("size", size), ("attackRange", attackRange), ("speed", speed))),
            ("unitDelta", Set(new UnitData(), ("maxLives", 10), ("attackRange", 0f), ("speed", 0f))),
            ("weaponBase", Set(new WeaponData(), ("minDamage", 20), ("maxDamage", 40))),
            ("weaponDelta", Set(new WeaponData(), ("reloadTime", new Range(0f, 0f)), ("minDamage", 2), ("maxDamage", 4))));
    }

    private static SquadController Squad(string id, string viewName, UnitView unit, UpgradesData upgrade)
    {
        var squad = Obj(id);
        var box = squad.AddComponent<BoxCollider>();
        // A centre of 0.25 and a height of 0.5 put the box from y 0 to 0.5, so it stands on the
        // ground; this box is what Physics.Raycast hits for the squad.
        box.center = new Vector3(0f, 0.25f, 0f);
        box.size = new Vector3(0.8f, 0.5f, 0.8f);
        var controller = Set(squad.AddComponent<SquadController>(), ("id", id), ("viewName", viewName), ("level", 1), ("upgrade", upgrade), ("unitPrefab", unit), ("cellSize", new Vector2(0.25f, 0.25f)));
        Editor(controller, "GenerateGrid");
        return controller;
    }

    /// <summary>
    /// A new object, under parent when one is given.
    /// </summary>
    private static GameObject Obj(string name, GameObject parent = null)
    {
        var gameObject = new GameObject(name);
        if (parent != null)
        {
            gameObject.transform.SetParent(parent.transform);
        }
        return gameObject;
    }

    private static Button Button(string name, GameObject parent = null) => Obj(name, parent).AddComponent<Button>();

    private static TMP_Text Label(string name, GameObject parent) => Obj(name, parent).AddComponent<TMP_Text>();

    /// <summary>
    /// Sets serialized fields, private ones too, as the engine's loader does.
    /// </summary>
    private static T Set<T>(T target, params (string name, object value)[] fields)
    {
        // GetField finds instance fields of the runtime type, public or not, but not the private
        // fields of a base class. A missing name gives null and a NullReferenceException, and a
        // value the field can't hold gives an ArgumentException. A struct target is boxed for
        // SetValue, so the copy that is returned keeps none of the changes.
        foreach (var (name, value) in fields)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
        return target;
    }

    /// <summary>
    /// An array of a type the player can't name (a private serialized class).
    /// </summary>
    private static Array ArrayOf(Type type, IEnumerable<object> items)
    {
        // ToArray runs the Select once. CopyTo throws InvalidCastException for an element that
        // isn't of the array's type, and an empty sequence gives an empty array.
        var made = items.ToArray();
        var array = Array.CreateInstance(type, made.Length);
        made.CopyTo(array, 0);
        return array;
    }

    /// <summary>
    /// Runs an editor step: a project's own private editor method.
    /// </summary>
    private static void Editor(object target, string method)
    {
        // Only non-public instance methods are found, so a public method of that name gives null
        // and a NullReferenceException. The method must take no parameters, and anything it throws
        // comes wrapped in TargetInvocationException.
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
    }
}
