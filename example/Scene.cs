// Does Unity's part: builds the scene in code under an inactive root and activates it last, as a
// scene load would, with every listener wired as the scene's inspector would wire it.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Builds every object and wires every reference and listener while the root is inactive. In Unity,
/// components under an inactive root don't receive Awake or OnEnable, so none of them starts before
/// its fields are set. Objects get fixed names, which makes paths such as
/// "Scene/Menu/Main/Simulate" the ones Commands finds.
/// </summary>
public static class Scene
{
    // Every action a device can reach, by name
    public static List<InputAction> actions;
    /// <summary>
    /// Orbit hands this asset to each camera controller it sets up, so Build creates it before the
    /// knight model's camera is set up.
    /// </summary>
    static InputActionAsset input;

    // Knight model's armour: name, position and size (m) about the model's centre, thickness (mm), part of the horse
    static readonly (string name, float x, float y, float z, float width, float height, float length, float thickness, bool horse)[] armour =
    {
        ("horse", 0, -1f, 0, 0.8f, 1f, 2.2f, 0.5f, true),
        ("horseBack", 0, -0.25f, -0.8f, 0.9f, 0.5f, 0.8f, 1f, true),
        ("blanket", 0, -0.3f, 0.1f, 1f, 0.4f, 1f, 0.5f, true),
        ("horseChest", 0, -0.3f, 1f, 0.8f, 0.6f, 0.4f, 1.5f, true),
        ("harness", 0, 0.1f, 1.1f, 0.3f, 0.2f, 0.3f, 1f, true),
        ("mask", 0, 0.5f, 1.5f, 0.3f, 0.4f, 0.5f, 1.5f, true),
        ("neck", 0, 0.2f, 1.25f, 0.4f, 0.5f, 0.3f, 1f, true),
        ("saddle", 0, 0.05f, -0.2f, 0.6f, 0.2f, 0.6f, 2f, true),
        ("stirups", 0, -0.35f, -0.1f, 1.1f, 0.2f, 0.2f, 1f, true),
        ("legs", 0, -0.1f, 0.1f, 1f, 0.5f, 0.4f, 1.5f, false),
        ("boots", 0, -0.5f, 0.1f, 1.05f, 0.3f, 0.3f, 2f, false),
        ("gear", 0, 0.3f, -0.1f, 0.5f, 0.3f, 0.4f, 1.5f, false),
        ("chest", 0, 0.75f, 0.1f, 0.5f, 0.6f, 0.2f, 2.5f, false),
        ("back", 0, 0.75f, -0.15f, 0.5f, 0.6f, 0.2f, 2f, false),
        ("arms", 0, 0.75f, 0, 0.8f, 0.5f, 0.3f, 1.5f, false),
        ("shoulders", 0, 1.05f, 0, 0.7f, 0.2f, 0.35f, 2f, false),
        ("gloves", 0, 0.55f, 0.35f, 0.6f, 0.15f, 0.15f, 1f, false),
        ("helmet", 0, 1.35f, 0, 0.3f, 0.35f, 0.3f, 3f, false),
    };

    public static void Build()
    {
        // Invariant culture keeps "." as the decimal separator everywhere, so float.Parse in
        // Commands reads "1.5" the same on every machine, and ArmourPiece writes thicknesses the
        // same way.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.RegisterScene("ShootingRange", BuildShootingRange);
        GameObject root = new GameObject("Scene");
        // Root stays inactive until the last line of Build.
        root.SetActive(false);
        Transform scene = root.transform;

        input = new InputActionAsset();
        InputActionMap map = input.AddActionMap("Camera");
        foreach (string action in new[] { "Mouse Move", "Rotate Toggle", "Scroll" })
        {
            map.AddAction(action);
        }
        // The list starts as a copy of the Camera map's actions, and the knight screen's actions
        // are added to it later, so "input" and "release" reach both sets.
        actions = new List<InputAction>(map.actions);

        Make<Camera>("MainCamera", scene);
        Transform rig = Node("Rig", scene).transform;

        // The knight model that arrows are tried against, far from the field
        KnightHitMesh knight = Make<KnightHitMesh>("KnightModel", scene);
        // Field.Shoot casts its 40 m rays around this model's position, so it stands 10000 m along
        // x, away from the field's colliders.
        knight.transform.localPosition = new Vector3(-10000, 0, 0);
        CameraController knightCamera = knight.GetComponent<CameraController>();
        Orbit(knightCamera);
        var pieces = new List<ArmourPiece>();
        foreach (var a in armour)
        {
            // Each piece gets a collider so that the raycast in Field.Shoot can hit it and find
            // its ArmourPiece. Its scale holds the table's width, height and length in metres.
            ArmourPiece piece = Block(a.name, knight.transform, Color.gray).gameObject.AddComponent<ArmourPiece>();
            piece.gameObject.AddComponent<Collider>();
            piece.transform.localPosition = new Vector3(a.x, a.y, a.z);
            piece.transform.localScale = new Vector3(a.width, a.height, a.length);
            piece.thickness = a.thickness;
            piece.horse = a.horse;
            // Reflection looks up a public field of KnightHitMesh with the piece's exact name, so
            // any new row in the armour table needs a field of the same name.
            typeof(KnightHitMesh).GetField(a.name).SetValue(knight, piece);
            pieces.Add(piece);
        }

        SimulationManager simulation = Make<SimulationManager>("Simulation", scene);
        UIManager ui = simulation.gameObject.AddComponent<UIManager>();
        Field3D field = Make<Field3D>("Field", scene);
        field.gameObject.AddComponent<LineRenderer>();
        CameraTrack track = field.GetComponent<CameraTrack>();
        track.cam = rig;
        track.movespeed = 20f;
        field.tileTemplate = Tile(field.transform);
        field.tileTemplate.gameObject.SetActive(false);

        Formation formation = Make<Formation>("ArcherFormation", scene);
        formation.archerTemplate = Block("Archer", formation.transform, Color.red).gameObject;
        formation.archerTemplate.SetActive(false);
        formation.gameObject.SetActive(false);

        // Only the menu canvas starts active. Because Commands can only find active objects, paths
        // under Display, Results and Settings stay unreachable until those canvases are turned on.
        Canvas menu = Canvas("Menu", scene, true);
        Canvas display = Canvas("Display", scene, false);
        Canvas results = Canvas("Results", scene, false);
        Canvas settings = Canvas("Settings", scene, false);
        MainMenu main = Make<MainMenu>("Main", menu.transform);
        KnightSettingsUI knights = Make<KnightSettingsUI>("Knights", menu.transform);
        ArcherSettingsUI archers = Make<ArcherSettingsUI>("Archers", menu.transform);
        ArcherPlacementUI placement = Make<ArcherPlacementUI>("Placement", menu.transform);
        ResultDisplay resultDisplay = results.gameObject.AddComponent<ResultDisplay>();
        SettingsUI settingsUI = settings.gameObject.AddComponent<SettingsUI>();
        // Only the Main screen shows at start, and the other three screens under Menu stay hidden.
        knights.gameObject.SetActive(false);
        archers.gameObject.SetActive(false);
        placement.gameObject.SetActive(false);

        simulation.display = Make<RawImage>("Image", display.transform);
        simulation.field3D = field;
        simulation.hitConfirmationTarget = knight.transform;
        simulation.archerFormation = formation.gameObject;
        simulation.displayWidth = 900;
        simulation.displayHeight = 400;
        simulation.DefaultUI = main.gameObject;
        // Button listeners run in the order they are given: here SetMainMenu runs first, then
        // main.OnEnter.
        Button(display.transform, "Back", ui.SetMainMenu, main.OnEnter);
        ui.simulationUI = display;
        ui.resultUI = results;
        ui.menuUI = menu;
        ui.settingsUI = settings;
        ui.mainUI = main.gameObject;
        ui.knightUI = knights.gameObject;

        // Main menu
        main.fieldCam = track;
        // Each input field's end-edit runs its validator, so "type Scene/Menu/Main/Rows 5" hands
        // "5" to ValidateFormationDepth.
        main.knightSettings = knights;
        main.archerSettings = archers;
        main.archerPlacement = placement;
        main.resultsMenu = resultDisplay;
        main.padding = Input(main.transform, "Padding", main.ValidatePadding);
        main.scrumDistance = Input(main.transform, "Scrum", main.ValidateScrum);
        main.knightRows = Input(main.transform, "Rows", main.ValidateFormationDepth);
        main.knightCols = Input(main.transform, "Columns", main.ValidateFormationWidth);
        main.repetitions = Input(main.transform, "Repetitions", main.ValidateRepetitions);
        // The cell scroller limits both width and length to the range 1 to 10.
        main.tileDimensions = Scroller(main.transform, "Cell", 1, 10, 1, 10, main.ValidateCellWidth, main.UpdateCellWidth, main.ValidateCellLength, main.UpdateCellLength);
        // These are private fields, so they are set by reflection. Boxed values must already have
        // the field's exact type, since FieldInfo.SetValue doesn't convert: 300f for a float field
        // and 20 for an int field.
        foreach (var (name, max) in new (string, object)[] { ("maxScrum", 300f), ("maxPad", 20), ("maxKnightRows", 20), ("maxKnightCols", 50) })
        {
            typeof(MainMenu).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, max);
        }
        // Simulate runs before ui.SetSimulation.
        Button(main.transform, "Simulate", main.Simulate, ui.SetSimulation);
        Button(main.transform, "KnightScreen", main.ActivateKnightSettings);
        Button(main.transform, "ArcherScreen", main.ActivateArcherSettings);
        Button(main.transform, "PlacementScreen", main.ActivateArcherPlacement);
        Button(main.transform, "ResultScreen", main.ActivateResultsMenu);
        Button(main.transform, "SettingsScreen", ui.SetSettings);
        Button(main.transform, "Exit", main.ExitProgram);

        // Knight screen: one field a piece of armour
        knights.knight = knight;
        knights.mainMenu = main;
        // These actions are built on their own, outside the Camera map, and are added to actions
        // so that Commands can reach them by name.
        knights.clickAction = new InputAction("Click");
        knights.scrollAction = new InputAction("Scroll");
        knights.rotateToggleAction = new InputAction("Rotate Toggle");
        knights.mouseMoveAction = new InputAction("Mouse Move");
        actions.AddRange(new[] { knights.clickAction, knights.scrollAction, knights.rotateToggleAction, knights.mouseMoveAction });
        foreach (ArmourPiece piece in pieces)
        {
            // Each armour piece's field is named after the piece, for example
            // "Scene/Menu/Knights/helmet". No listener is added here; ArmourPiece.SubscribeUI adds
            // one.
            piece.input = Input(knights.transform, piece.name);
        }
        Button(knights.transform, "Back", knights.GoToMain);
        Button(knights.transform, "Discard", knights.OnDiscardClicked);
        Button(knights.transform, "Left", knightCamera.RotateLeft);
        Button(knights.transform, "Right", knightCamera.RotateRight);
        Button(knights.transform, "Up", knightCamera.RotateUp);
        Button(knights.transform, "Down", knightCamera.RotateDown);
        // The two zoom buttons scroll the camera by +1 and −1.
        Button(knights.transform, "ZoomIn", () => knightCamera.ScrollCamera(1));
        Button(knights.transform, "ZoomOut", () => knightCamera.ScrollCamera(-1));

        // Archer settings
        archers.mainMenu = main;
        archers.archerPlacementMenu = placement;
        archers.archerSettingsMenu = archers;
        archers.field = field;
        foreach (string name in new[] { "maxArrows", "maxFiringRange", "averageFiringSpeed", "firingSpeedVariance", "baseError", "horizontalErrorModifier", "verticalErrorModifier" })
        {
            // Each name must be a public field of ArcherSettingsUI. Each field gets an input field
            // of the same name.
            typeof(ArcherSettingsUI).GetField(name).SetValue(archers, Input(archers.transform, name));
        }
        foreach (string name in new[] { "arcPenaltyBox", "rangePenaltyBox" })
        {
            PenaltyBox box = Make<PenaltyBox>(name, archers.transform);
            // Every public field of PenaltyBox receives an input field named after it, so every
            // one of them must accept a TMP_InputField.
            foreach (FieldInfo penalty in typeof(PenaltyBox).GetFields())
            {
                penalty.SetValue(box, Input(box.transform, penalty.Name));
            }
            typeof(ArcherSettingsUI).GetField(name).SetValue(archers, box);
        }
        foreach (string name in new[] { "distanceScroller", "forwardScroller", "flankingScroller", "clusterScroller" })
        {
            InputScroller scroller = Make<InputScroller>(name, archers.transform);
            // The text field and the bar are wired across to each other: ending an edit runs
            // OnTextUpdated, and moving the bar runs OnScrollbarUpdated.
            scroller.inputField = Input(scroller.transform, "Text", scroller.OnTextUpdated);
            scroller.scrollbar = Bar(scroller.transform, "Bar", scroller.OnScrollbarUpdated);
            typeof(ArcherSettingsUI).GetField(name).SetValue(archers, scroller);
        }
        BowPropertySelector bow = Make<BowPropertySelector>("Bow", archers.transform);
        bow.arrowWeightToggles = new List<Toggle>();
        bow.drawWeightToggles = new List<Toggle>();
        foreach (string grams in new[] { "50", "75", "100" })
        {
            // One arrow at a time, as a toggle group keeps it
            int index = bow.arrowWeightToggles.Count;
            // The index is taken before the toggle is added, so Arrow50, Arrow75 and Arrow100 get
            // 0, 1 and 2. These match the rows of BowManager's table.
            Toggle toggle = Toggle(bow.transform, "Arrow" + grams, on =>
            {
                if (!on) return;
                // Turning one arrow toggle on turns the other arrow toggles off. Their listeners
                // then get false and return at once, so only the chosen index reaches
                // OnProjectileMassUpdated.
                bow.arrowWeightToggles.FindAll(other => other.name != "Arrow" + grams).ForEach(other => other.isOn = false);
                bow.OnProjectileMassUpdated(index);
            });
            bow.arrowWeightToggles.Add(toggle);
        }
        foreach (string pounds in new[] { "70", "100", "130", "160" })
        {
            // Draw-weight toggles don't exclude each other, so several draw weights may be on at
            // once.
            bow.drawWeightToggles.Add(Toggle(bow.transform, "Draw" + pounds, on => bow.OnDrawWeightUpdated()));
        }
        bow.confirmationButton = Button(archers.transform, "Apply", archers.OnApplyButtonPressed);
        archers.bowProperties = bow;
        Button(archers.transform, "PlacementScreen", archers.OnArcherPlacementPressed);
        Button(archers.transform, "Back", archers.ReturnToMainMenu);

        // Archer placement
        FormationSpawner spawner = placement.gameObject.AddComponent<FormationSpawner>();
        spawner.simulationManager = simulation;
        spawner.field3D = field;
        placement.archerSpawner = spawner;
        placement.previousMenu = main;
        // Offset uses the same handler for text and bar on each axis, within 0.5 to 5 for both.
        placement.offsetScroller = Scroller(placement.transform, "Offset", 0.5f, 5, 0.5f, 5, placement.XOffset_Update, placement.XOffset_Update, placement.YOffset_Update, placement.YOffset_Update);
        // X runs from 0 to 1 across the field, and Y runs from −5 to 100.
        placement.positionScroller = Scroller(placement.transform, "Position", 0, 1, -5, 100, placement.X_ValidateIndicatorPosition, placement.X_UpdateIndicatorPosition, placement.Y_ValidateIndicatorPosition, placement.Y_UpdateIndicatorPosition);
        // Without Y handlers the angle scroller gets only an X field and bar, within −90 to 90.
        placement.angleScroller = Scroller(placement.transform, "Angle", -90, 90, 0, 0, placement.Angle_ValidateIndicatorPosition, placement.Angle_UpdateIndicatorPosition);
        placement.mirrorToggle = Toggle(placement.transform, "Mirror", placement.OnMirrorToggle);
        // The rows field is named "Rows" and is stored as formationInputX. The columns field is
        // stored as formationInputY.
        placement.formationInputX = Input(placement.transform, "Rows", placement.UpdateFormationRows);
        placement.formationInputY = Input(placement.transform, "Columns", placement.UpdateFormationColumns);
        Button(placement.transform, "Place", placement.PlaceFormation);
        Button(placement.transform, "Back", placement.OnBackButtonPressed);

        // Results
        Transform page = results.transform;
        resultDisplay.mainMenu = main;
        resultDisplay.display = Make<RawImage>("Image", page);
        resultDisplay.heatmapGradient = Make<RawImage>("Gradient", page);
        // The gradient is 20 by 200, and GradientMax sits 200 up, so the two labels mark its ends.
        resultDisplay.heatmapGradient.rectTransform.sizeDelta = new Vector2(20, 200);
        resultDisplay.resultLabel = Make<TMP_Text>("Label", page);
        resultDisplay.distanceZero = Make<TMP_Text>("Distance", page);
        resultDisplay.gradientLabelZero = Make<TMP_Text>("GradientZero", page);
        resultDisplay.gradientLabelMax = Make<TMP_Text>("GradientMax", page);
        resultDisplay.gradientLabelMax.rectTransform.anchoredPosition = new Vector2(0, 200);
        resultDisplay.gradientColors = new List<Color> { Color.blue, Color.green, Color.yellow, Color.red };
        resultDisplay.resultsDropdown = Make<TMP_Dropdown>("Runs", page);
        resultDisplay.resultsButton = Button(page, "Load", resultDisplay.OnLoadResultPressed);
        Button(page, "Next", resultDisplay.next);
        Button(page, "Previous", resultDisplay.previous);
        Button(page, "All", resultDisplay.DisplayAllHeatmap);
        Button(page, "Alive", resultDisplay.DisplayAliveHeatmap);
        Button(page, "Dead", resultDisplay.DisplayDeadHeatmap);
        Button(page, "Back", resultDisplay.SetMainMenu);

        // Settings panel
        settingsUI.xInput = Input(settings.transform, "Width");
        // The settings inputs get no listeners. Only the Apply button acts on the panel.
        settingsUI.yInput = Input(settings.transform, "Depth");
        settingsUI.paddingInput = Input(settings.transform, "Padding");
        settingsUI.scrumInput = Input(settings.transform, "Scrum");
        settingsUI.horseSpeedInput = Input(settings.transform, "Speed");
        settingsUI.iterationsInput = Input(settings.transform, "Trials");
        Button(settings.transform, "Apply", settingsUI.ApplySettings);
        Button(settings.transform, "Back", ui.SetMainMenu, main.OnEnter);

        // Activation is the last step, so every component wakes with its references already set.
        // Objects deactivated above stay asleep until they are turned on.
        root.SetActive(true);
    }

    /// <summary>The "ShootingRange" scene: a demo field with its archer, far from the main field.</summary>
    static void BuildShootingRange()
    {
        // Also built under an inactive root and activated last. It is placed at −5000 on x, away
        // from both the field and the knight model.
        GameObject root = new GameObject("ShootingRange");
        root.SetActive(false);
        root.transform.localPosition = new Vector3(-5000, 0, 0);
        ShootingRangeManager manager = Make<ShootingRangeManager>("Range", root.transform);
        DemoField3D demo = Make<DemoField3D>("DemoField", root.transform);
        Orbit(demo.gameObject.AddComponent<CameraController>());
        demo.tileTemplate = Tile(demo.transform);
        demo.archer = Make<DemoArcher>("DemoArcher", demo.transform);
        demo.archer.cone = Block("Cone", demo.archer.transform, Color.yellow).transform;
        demo.archerDistance = 30;
        demo.cameraHook = Node("Hook", demo.transform).transform;
        manager.shootingRange = demo;
        root.SetActive(true);
    }

    static GameObject Node(string name, Transform parent)
    {
        // Children of UI objects get a RectTransform, which is also how Commands.Show tells UI
        // objects apart.
        GameObject node = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // With worldPositionStays false, the new object keeps a zero local position under its
        // parent.
        node.transform.SetParent(parent, false);
        return node;
    }

    static T Make<T>(string name, Transform parent) where T : Component
    {
        return Node(name, parent).AddComponent<T>();
    }

    static Canvas Canvas(string name, Transform parent, bool active)
    {
        GameObject canvas = new GameObject(name, typeof(RectTransform));
        canvas.transform.SetParent(parent, false);
        canvas.SetActive(active);
        return canvas.AddComponent<Canvas>();
    }

    static MeshRenderer Block(string name, Transform parent, Color colour)
    {
        MeshRenderer block = Make<MeshRenderer>(name, parent);
        // Each block gets its own material, so recolouring one block doesn't affect any other.
        block.material = new Material { color = colour };
        return block;
    }

    static void Orbit(CameraController camera)
    {
        // All orbiting cameras share the one input asset, so they read the same Camera map
        // actions.
        camera.input = input;
        camera.initialHorizontalRotation = 30;
        camera.initialVerticalRotation = -20;
    }

    static Tile3D Tile(Transform parent)
    {
        Tile3D tile = Make<Tile3D>("Tile", parent);
        tile.tileBase = Block("Base", tile.transform, Color.gray).gameObject;
        tile.tileInset = Block("Inset", tile.transform, Color.white).gameObject;
        tile.knightContainer = Node("KnightHolder", tile.transform);
        // Each tile carries a green knight collider that links back to its tile.
        CoarseCollider knight = Make<CoarseCollider>("Knight", tile.knightContainer.transform);
        knight.gameObject.AddComponent<MeshRenderer>().material = new Material { color = Color.green };
        knight.tile = tile;
        return tile;
    }

    static TMP_InputField Input(Transform parent, string name, params UnityAction<string>[] onEndEdit)
    {
        TMP_InputField field = Make<TMP_InputField>(name, parent);
        // Listeners are added in the order given, which XYScroller relies on.
        field.placeholder = Make<TMP_Text>("Placeholder", field.transform);
        foreach (UnityAction<string> call in onEndEdit)
        {
            field.onEndEdit.AddListener(call);
        }
        return field;
    }

    static Scrollbar Bar(Transform parent, string name, params UnityAction<float>[] onValueChanged)
    {
        Scrollbar bar = Make<Scrollbar>(name, parent);
        foreach (UnityAction<float> call in onValueChanged)
        {
            bar.onValueChanged.AddListener(call);
        }
        return bar;
    }

    static Toggle Toggle(Transform parent, string name, UnityAction<bool> onValueChanged)
    {
        Toggle toggle = Make<Toggle>(name, parent);
        toggle.onValueChanged.AddListener(onValueChanged);
        return toggle;
    }

    static Button Button(Transform parent, string name, params UnityAction[] onClick)
    {
        // Listeners run in the order passed.
        Button button = Make<Button>(name, parent);
        foreach (UnityAction call in onClick)
        {
            button.onClick.AddListener(call);
        }
        return button;
    }

    /// <summary>An XYScroller: text fields and scrollbars for X and, where given, Y.</summary>
    static XYScroller Scroller(Transform parent, string name, float minX, float maxX, float minY, float maxY,
        UnityAction<string> xText, UnityAction<float> xBar, UnityAction<string> yText = null, UnityAction<float> yBar = null)
    {
        XYScroller scroller = Make<XYScroller>(name, parent);
        scroller.minX = minX;
        scroller.maxX = maxX;
        scroller.minY = minY;
        scroller.maxY = maxY;
        // The scroller's own syncing listener comes first: an edit moves the bar, and only then
        // does the caller's handler run.
        scroller.XInput = Input(scroller.transform, "X", scroller.XScrollUpdate, xText);
        scroller.XScrollbar = Bar(scroller.transform, "XBar", scroller.XTextUpdate, xBar);
        // yBar is only read together with yText. When yText is null, YInput and YScrollbar are
        // left unset.
        if (yText != null)
        {
            scroller.YInput = Input(scroller.transform, "Y", scroller.YScrollUpdate, yText);
            scroller.YScrollbar = Bar(scroller.transform, "YBar", scroller.YTextUpdate, yBar);
        }
        return scroller;
    }
}
