/*
 * Tests that build small scenes and assets by hand and check the banner, projects panel, faction
 * income and screen controller components one at a time. Every fixture is wired through Set, which
 * writes non-public instance fields by reflection. BannerScene and PingUI register prefabs with
 * Engine.MakePrefabs and scenes with Engine.AddScene, then load scene 0. Objects made inside a
 * scene callback are only read after that load. Results are checked after stepping frames, so the
 * order "act, then Frames or Engine.Frame, then assert" matters wherever a component updates per
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Banner;
using UI;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The message the screen under test accepts; a string sent instead must be refused.
/// </summary>
public sealed class Ping { }

/// <summary>
/// Show(new PingPresenter()) and Hide&lt;PingPresenter&gt;() pick out PingScreen by this type.
/// </summary>
public sealed class PingPresenter { }

/// <summary>A screen a caller of the UI library hands in: it takes Ping messages.</summary>
public sealed class PingScreen : AnimatedBaseScreen<PingPresenter>, IMessageHandler<Ping>
{
    /// <summary>
    /// Holds every Ping in arrival order. The messaging test expects exactly one entry, so a
    /// refused message must never reach this list.
    /// </summary>
    public readonly List<Ping> Received = new List<Ping>();

    /// <summary>
    /// Left empty: these tests only check which screen is shown and which messages reach it.
    /// </summary>
    public override void OnShow(PingPresenter presenter) { }

    /// <summary>
    /// Returning true is what lets UIController.SendMessage report success to the caller.
    /// </summary>
    public bool SendMessage(Ping message)
    {
        Received.Add(message);
        return true;
    }
}

public class ComponentTests : EngineTest
{
    /// <summary>
    /// GetField with Instance|NonPublic finds only instance fields that are not public and are
    /// declared on the object's own type, not private fields of a base class. A misspelt or missing
    /// name makes GetField return null, and the SetValue call then throws.
    /// </summary>
    private static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    // Job 20: a scene holding a BannerController whose settings give each faction its own banner prefab.
    private static BannerController BannerScene(out BannerSettings settings)
    {
        // A 4×4 texture. The main sprite covers all of it and the symbol sprite covers the 2×2
        // lower left corner, so the symbol UVs come out at half the main ones.
        var texture = new Texture2D(4, 4);
        var made = ScriptableObject.CreateInstance<BannerSettings>();
        // Two palette colours are enough for the two factions, ids 0 and 1, that the tests ask
        // for.
        Set(made, "colorPallete", new[] { Color.red, Color.blue });
        Set(made, "main", new[] { new BannerSymbolParams { Sprite = Sprite.Create(texture, new Rect(0, 0, 4, 4), Vector2.zero), Fit = BannerSymbolFit.Full } });
        Set(made, "symbol", new[] { new BannerSymbolParams { Sprite = Sprite.Create(texture, new Rect(0, 0, 2, 2), Vector2.zero), Fit = BannerSymbolFit.Full } });
        var baseMaterial = new Material(Shader.Find("Banner"));
        // The order of the array decides which prefab a faction gets. The first test expects id 1
        // to produce a child named Banner1.
        Engine.MakePrefabs(() => Set(made, "bannerPrefabs", new[] { BannerPrefab("Banner0", baseMaterial), BannerPrefab("Banner1", baseMaterial) }));
        // Assigned only when LoadScene(0) runs the scene callback, so the value is read after that
        // load and never before.
        BannerController controller = null;
        Engine.AddScene("banner", () =>
        {
            controller = new GameObject("Banner").AddComponent<BannerController>();
            Set(controller, "settings", made);
        });
        SceneManager.LoadScene(0);
        settings = made;
        return controller;
    }

    /// <summary>
    /// The generator's mesh filter and renderer are pointed at components on the same object, so
    /// whatever Init builds can be read back through GetComponent on that view.
    /// </summary>
    private static GameObject BannerPrefab(string name, Material material)
    {
        var view = new GameObject(name);
        var generator = view.AddComponent<BannerGenerator>();
        var meshRenderer = view.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = material;
        Set(generator, "meshFilter", view.AddComponent<MeshFilter>());
        Set(generator, "meshRenderer", meshRenderer);
        return view;
    }

    /// <summary>
    /// Two ids set in the same frame leave a single child, Banner1, so the later id replaces the
    /// earlier one rather than adding a second banner. The quad's vertices and UVs must match in
    /// order: vertex (1,0) carries main UV (1,0) and symbol UV (0.5,0).
    /// </summary>
    [Fact]
    public void SetFactionIdShowsTheFactionsBannerBuiltFromItsDataAndANegativeIdClearsIt()
    {
        var controller = BannerScene(out var settings);

        controller.SetFactionId(0);
        controller.SetFactionId(1);
        Frames(1);

        Assert.Equal(1, controller.transform.childCount);
        var view = controller.transform.GetChild(0);
        Assert.Equal("Banner1", view.name);
        // The quad covers 0..1; the main sprite is the whole texture, the symbol sprite its lower left quarter.
        var quad = new[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
        var mesh = view.GetComponent<MeshFilter>().sharedMesh;
        // The implicit Vector2 to Vector3 conversion sets z to 0, so the mesh is expected to lie
        // flat in z. The Equals these sequence asserts use is exact, not the approximate ==.
        Assert.Equal(quad.Select(v => (Vector3)v), mesh.vertices);
        var uvs = new List<Vector2>();
        mesh.GetUVs(0, uvs);
        Assert.Equal(quad, uvs);
        mesh.GetUVs(1, uvs);
        Assert.Equal(quad.Select(v => v * 0.5f), uvs);
        var data = settings.GetFactionData(1);
        var material = view.GetComponent<MeshRenderer>().sharedMaterial;
        // The main, secondary and symbol colours of faction 1 must appear on the instance's
        // material under these three shader property names.
        Assert.Equal(new[] { data.MainColor, data.SecondaryColor, data.SymbolColor },
            new[] { material.GetColor("_Color"), material.GetColor("_SecondaryColor"), material.GetColor("_SymbolColor") });

        controller.SetFactionId(-1);
        Frames(1);

        Assert.Equal(0, controller.transform.childCount);
    }

    /// <summary>
    /// Both generators get the same faction data but end with different widths, max x of 1 and 2.
    /// The mesh size therefore comes from each generator's own rect field, not from the data.
    /// </summary>
    [Fact]
    public void GeneratorsGivenTheSameFactionDataEachBuildTheirOwnShape()
    {
        BannerScene(out var settings);
        var small = BannerPrefab("Small", new Material(Shader.Find("Banner"))).GetComponent<BannerGenerator>();
        var large = BannerPrefab("Large", new Material(Shader.Find("Banner"))).GetComponent<BannerGenerator>();
        Set(large, "rect", new Rect(0, 0, 2, 2));

        small.Init(settings.GetFactionData(0));
        large.Init(settings.GetFactionData(0));

        Assert.Equal((1f, 2f), (small.GetComponent<MeshFilter>().sharedMesh.vertices.Max(v => v.x), large.GetComponent<MeshFilter>().sharedMesh.vertices.Max(v => v.x)));
    }

    /// <summary>
    /// The bob must pass 0.4 above and below rest within 14 frames. Fifteen frames after
    /// deselecting, the banner must be back at exactly zero, because Assert.Equal compares through
    /// Vector3.Equals, which is exact.
    /// </summary>
    [Fact]
    public void SelectBobsTheBannerAndDeselectStopsItAfterTheCycle()
    {
        var controller = BannerScene(out _);
        controller.SetFactionId(0);
        var view = controller.transform.GetChild(0);

        controller.Select(true);
        var heights = new List<float>();
        for (var i = 0; i < 14; i++)
        {
            Engine.Frame();
            heights.Add(view.localPosition.y);
        }
        Assert.Contains(heights, y => y > 0.4f);
        Assert.Contains(heights, y => y < -0.4f);

        controller.Select(false);
        Frames(15);
        Assert.Equal(Vector3.zero, view.localPosition);
    }

    // Job 21
    [Fact]
    public void ProjectsPanelShowsOneButtonPerNameAndAClickReportsItsIndex()
    {
        GameObject prefab = null;
        Engine.MakePrefabs(() =>
        {
            prefab = new GameObject("Projects");
            var prefabPanel = prefab.AddComponent<ProjectsUIPanel>();
            var content = new GameObject("Content");
            content.transform.SetParent(prefab.transform);
            content.SetActive(false);
            var prefabButtons = new ProjectButton[3];
            for (var i = 0; i < prefabButtons.Length; i++)
            {
                var buttonObject = new GameObject("Button" + i);
                buttonObject.transform.SetParent(content.transform);
                var label = new GameObject("Label");
                label.transform.SetParent(buttonObject.transform);
                prefabButtons[i] = buttonObject.AddComponent<ProjectButton>();
                Set(prefabButtons[i], "controlButton", buttonObject.AddComponent<Button>());
                Set(prefabButtons[i], "projectLabel", label.AddComponent<Text>());
                var onClick = new UnityEvent();
                // The persistent int listener makes button i call OnProjectStart(i). The click
                // further down must therefore report index 1 for the second button.
                UnityEventTools.AddIntPersistentListener(onClick, prefabPanel.OnProjectStart, i);
                Set(prefabButtons[i], "onClick", onClick);
            }
            Set(prefabPanel, "buttons", prefabButtons);
            Set(prefabPanel, "projectPanel", content);
        });
        ProjectsUIPanel panel = null;
        Engine.AddScene("projects", () => panel = Object.Instantiate(prefab).GetComponent<ProjectsUIPanel>());
        SceneManager.LoadScene(0);
        var projectPanel = panel.transform.GetChild(0).gameObject;
        var buttons = Enumerable.Range(0, 3).Select(i => projectPanel.transform.GetChild(i)).ToArray();
        var reported = new List<int>();

        // The second button is hidden and then shown again: its click must still come through once.
        panel.SetProjects(new[] { "Farm" });
        // The callback is only given on the second call, so the report has to use the callback
        // from the latest SetProjects.
        panel.SetProjects(new[] { "Farm", "Mine" }, reported.Add);

        Assert.True(projectPanel.activeSelf);
        Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.gameObject.activeSelf));
        // The unused third button is hidden and its label is cleared to an empty string.
        Assert.Equal(new[] { "Farm", "Mine", "" }, buttons.Select(b => b.GetChild(0).GetComponent<Text>().text));
        buttons[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { 1 }, reported);

        // An empty list hides the whole content object, not just the buttons.
        panel.SetProjects(Array.Empty<string>());
        Assert.False(projectPanel.activeSelf);
    }

    // Job 22
    [Fact]
    public void FactionsGainTheirIncomeEveryGoldAddDelayAfterStartDelay()
    {
        var config = ScriptableObject.CreateInstance<FactionConfiguration>();
        Set(config, "startDelay", 1f);
        Set(config, "goldAddDelay", 0.5f);
        config.Create();
        config[1].GoldIncome = 5;
        var updates = 0;
        config[0].OnResourceUpdate += () => updates++;
        void Run(int frames)
        {
            for (var i = 0; i < frames; i++)
            {
                Engine.Frame();
                config.Update();
            }
        }

        Run(19); // 0.95 s
        Assert.Equal((100, 100, 0), (config[0].Gold, config[1].Gold, updates));
        Run(2); // 1.05 s
        Assert.Equal((102, 105, 1), (config[0].Gold, config[1].Gold, updates));
        Run(8); // 1.45 s
        Assert.Equal((102, 105, 1), (config[0].Gold, config[1].Gold, updates));
        Run(2); // 1.55 s
        Assert.Equal((104, 110, 2), (config[0].Gold, config[1].Gold, updates));
    }

    /// <summary>
    /// Create makes factions 0 and 1. Both -1 and 2 fall outside that range and must return the
    /// shared DefaultFaction instance, not a new object.
    /// </summary>
    [Theory]
    [InlineData(-1)]
    [InlineData(2)]
    public void AnOutOfRangeFactionIdGivesTheDefaultFaction(int id)
    {
        var config = ScriptableObject.CreateInstance<FactionConfiguration>();
        config.Create();

        Assert.Same(FactionConfiguration.DefaultFaction, config[id]);
    }

    // Job 23: a UIController asset listing the PingScreen prefab, its screen ids filled as the editor does.
    private static UIController PingUI()
    {
        GameObject prefab = null;
        Engine.MakePrefabs(() => prefab = new GameObject("PingScreen").AddComponent<PingScreen>().gameObject);
        var ui = ScriptableObject.CreateInstance<UIController>();
        // ScreenReference is a non-public nested type. It is built with Activator's nonPublic
        // flag, and the array is built with Array.CreateInstance so that its element type matches
        // the screens field.
        var referenceType = typeof(UIController).GetNestedType("ScreenReference", BindingFlags.NonPublic);
        var reference = Activator.CreateInstance(referenceType, true);
        Set(reference, "screenReference", new LazyLoadReference<GameObject> { asset = prefab });
        var screens = Array.CreateInstance(referenceType, 1);
        screens.SetValue(reference, 0);
        Set(ui, "screens", screens);
        // OnValidate is called by reflection to fill in the screen ids before any Show.
        typeof(UIController).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ui, null);
        // Two empty scenes give build indices 0 and 1, so a later test can move to scene 1 and
        // check that the screen survives the load.
        Engine.AddScene("menu", () => { });
        Engine.AddScene("map", () => { });
        SceneManager.LoadScene(0);
        return ui;
    }

    /// <summary>
    /// Before Show there is no current screen, so the send fails. Afterwards a Ping is accepted
    /// once and recorded, and a string is refused because PingScreen only handles Ping.
    /// </summary>
    [Fact]
    public void SendMessageReachesOnlyAShownScreenThatHandlesThatMessageType()
    {
        var ui = PingUI();
        var ping = new Ping();
        Assert.False(ui.SendMessage(ping));

        ui.Show(new PingPresenter());

        Assert.True(ui.SendMessage(ping));
        Assert.Equal(new[] { ping }, ((PingScreen)ui.CurrentScreen).Received);
        Assert.False(ui.SendMessage("not a ping"));
    }

    /// <summary>
    /// The second Show after loading scene 1 must return the very same instance, still active.
    /// "screen != null" goes through UnityEngine.Object's ==, so a screen destroyed by the scene
    /// load would fail here. Hide&lt;T&gt; and HideAll both must clear CurrentScreen and deactivate
    /// the object.
    /// </summary>
    [Fact]
    public void ShowKeepsOneScreenAcrossSceneLoadsAndHideAndHideAllHideIt()
    {
        var ui = PingUI();
        ui.Show(new PingPresenter());
        var screen = (PingScreen)ui.CurrentScreen;

        SceneManager.LoadScene(1);
        Frames(1);
        ui.Show(new PingPresenter());

        Assert.True(screen != null);
        Assert.Same(screen, ui.CurrentScreen);
        Assert.True(screen.gameObject.activeSelf);

        ui.Hide<PingPresenter>();
        Assert.Null(ui.CurrentScreen);
        Assert.False(screen.gameObject.activeSelf);

        ui.Show(new PingPresenter());
        ui.HideAll();
        Assert.Null(ui.CurrentScreen);
        Assert.False(screen.gameObject.activeSelf);
    }
}
