// The game's scenes, built in code: the objects and names that the scripts look up, with the
// components that they use. Missing art is a blank placeholder sprite.
using System;
using System.Linq;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder registered here creates its scene's objects from nothing when the scene loads;
/// scripts and Host then reach them by name, tag or field, as Host finds "Shot Control" by name, so
/// these names carry meaning.
/// </summary>
public static class Scenes
{
    // The map: each star's name, position, constellation and the stars it connects to.
    private static readonly (string name, float x, float y, int constellation, string[] to)[] Stars =
    {
        ("Star 1", -2, 0, 0, new[] { "Star 2", "Star 3" }),
        ("Star 2", 2, 2, 0, new string[0]),
        ("Star 3", 2, -2, 0, new string[0]),
        ("Star 4", 12, 0, 1, new string[0]),
    };

    // Registers the scenes in build order.
    public static void Register()
    {
        // Both map scenes run the same builder, Map.
        Engine.RegisterScene("Constellations", Map);
        Engine.RegisterScene("Demo Constellations", Map);
        for (int i = 0; i < Stars.Length; i++)
        {
            // A level has one goal per connection of its star, and at least one: Star 1 has two
            // connections and gets two goals, the others one. Level places goals from a table of
            // only two positions.
            int goals = Math.Max(1, Stars[i].to.Length);
            // goals is declared inside the loop, so each lambda keeps its own count rather than
            // the last one; level numbers follow the order of Stars, counting from 1.
            Engine.RegisterScene("Level " + (i + 1), () => Level(goals));
        }
        Engine.RegisterScene("Generated Level", GeneratedLevel);
        Engine.RegisterScene("credits", () =>
        {
            MainCamera();
            Obj("Credits Text").AddComponent<Text>().text = "Credits";
        });
        Engine.RegisterScene("Draw Demo", () =>
        {
            MainCamera();
            // The LineRenderer is added before AnimatedLineRenderer, whose Awake looks it up on
            // the same object, and DemoScriptDraw is given that renderer to drive.
            GameObject line = Obj("Line");
            line.AddComponent<LineRenderer>();
            line.AddComponent<DigitalRuby.AnimatedLineRenderer.DemoScriptDraw>().AnimatedLine =
                line.AddComponent<DigitalRuby.AnimatedLineRenderer.AnimatedLineRenderer>();
        });
    }

    /// <summary>
    /// SetParent with false keeps local values, so x and y are local to the parent, or world
    /// coordinates when parent is null.
    /// </summary>
    private static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    private static Sprite Placeholder(string name) => new Sprite { name = name };

    private static AudioSource Sound(GameObject go, float seconds = 1, bool playOnAwake = false)
    {
        // The silent clip is seconds × 44100 samples at 44100 Hz on one channel, so its length is
        // the given seconds: 20 gives 882000 samples, 20 s.
        var source = go.AddComponent<AudioSource>();
        source.playOnAwake = playOnAwake;
        source.clip = AudioClip.Create(go.name, (int)(seconds * 44100), 1, 44100, false);
        return source;
    }

    // A button whose click calls the handler of the script beside it.
    private static T Button<T>(string name, Transform parent, Func<T, Action> onClick, string labelKey = null) where T : MonoBehaviour
    {
        // The Image is added before the script and the Button, so callers find it with
        // GetComponent<Image>; onClick is handed the new script and returns the handler to bind,
        // such as b => b.CreateRandomLevel. The label child exists only when a localisation key is
        // given.
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        if (labelKey != null)
        {
            GameObject label = Obj("Label", go.transform);
            label.AddComponent<TMP_Text>();
            label.AddComponent<LocalizedTextElement>().key = labelKey;
        }
        var script = go.AddComponent<T>();
        go.AddComponent<Button>().onClick.AddListener(onClick(script));
        return script;
    }

    private static Camera MainCamera()
    {
        GameObject go = Obj("Main Camera");
        // The tag makes Camera.main return this camera; z = -10 places it in front of the scene
        // along z.
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        return go.AddComponent<Camera>();
    }

    private static GameObject Box(string name, Transform parent, float x, float y, float width, float height, float angle = 0)
    {
        // The sprite and the collider get the same width and height; angle turns the box about z
        // in degrees.
        GameObject go = Obj(name, parent, x, y);
        go.transform.rotation = Quaternion.Euler(0, 0, angle);
        go.AddComponent<SpriteRenderer>().size = new Vector2(width, height);
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    private static ParticleSystem Particles(GameObject go, float radiusSpread = 0.25f)
    {
        var particles = go.AddComponent<ParticleSystem>();
        // shape is a struct that refers back to the particle system, so setting radiusSpread on
        // this copy still changes the system.
        var shape = particles.shape;
        shape.radiusSpread = radiusSpread;
        return particles;
    }

    // The persistent root: game control, transitions, localisation, options, music and the UI.
    private static void PersistentRoot()
    {
        // The root carries GameControl, the transition Animator with ScreenTransition and
        // localisation; music and the canvas hang below it.
        GameObject root = Obj("Game");
        root.AddComponent<GameControl>();
        var transition = root.AddComponent<Animator>();
        // Setting "Animation State" to 1 or to 2 calls TransitionEnded on the root half a second
        // later.
        transition.AddEvent("Animation State", 1, "TransitionEnded", 0.5f);
        transition.AddEvent("Animation State", 2, "TransitionEnded", 0.5f);
        root.AddComponent<ScreenTransition>();
        root.AddComponent<LocalizationManager>();

        GameObject music = Obj("Background Music", root.transform);
        music.AddComponent<BackgroundMusic>();
        // Two silent tracks of 20 and 30 seconds.
        Sound(Obj("Track 1", music.transform), 20);
        Sound(Obj("Track 2", music.transform), 30);

        Transform canvas = Obj("Canvas", root.transform).transform;
        // Random Level and Credits stay clickable on the map; the four buttons after them are
        // built the same way and then made not interactable.
        Button<RandomLevelButton>("Random Level Button", canvas, b => b.CreateRandomLevel, "random_level");
        Button<CreditsButton>("Credits Button", canvas, b => b.ButtonClicked, "credits");
        // The map has no solution to show, nowhere to go back to and no level to switch.
        foreach (MonoBehaviour navigation in new MonoBehaviour[]
        {
            Button<SolutionButton>("Solution Button", canvas, b => b.ButtonClicked, "solution"),
            Button<BackButton>("Back Button", canvas, b => b.ButtonClicked),
            Button<LeftRightArrow>("Left Arrow", canvas, b => () => b.SwitchLevel(-1)),
            Button<LeftRightArrow>("Right Arrow", canvas, b => () => b.SwitchLevel(1)),
        })
            navigation.GetComponent<Button>().interactable = false;

        // The toggles below are children of this container, which SettingsButton is given; the
        // button starts with its default sprite on its Image.
        GameObject settings = Obj("Settings Container", canvas);
        var settingsButton = Button<SettingsButton>("Settings Button", canvas, b => b.ToggleOptions);
        settingsButton.SettingsContainer = settings;
        settingsButton.DefaultSprite = settingsButton.GetComponent<Image>().sprite = Placeholder("settings");
        settingsButton.ClickedSprite = Placeholder("settings open");

        var musicToggle = Button<MusicToggle>("Music Toggle", settings.transform, b => b.OnToggle);
        // Each toggle gets the Image on its own object, the same Image that OptionsManager
        // receives at the end, so both work on one image.
        musicToggle.image = musicToggle.GetComponent<Image>();
        musicToggle.EnabledSprite = Placeholder("music on");
        musicToggle.DisabledSprite = Placeholder("music off");
        var soundToggle = Button<SoundToggle>("Sound Toggle", settings.transform, b => b.OnToggle);
        soundToggle.image = soundToggle.GetComponent<Image>();
        soundToggle.EnabledSprite = Placeholder("sound on");
        soundToggle.DisabledSprite = Placeholder("sound off");
        // One flag each for "en" and "de", named by language code, with a placeholder sprite.
        Button<LanguageSwitch>("Language Switch", settings.transform, b => b.SwitchLanguage).LanguageFlags =
            new[] { "en", "de" }.Select(l => new LanguageSwitch.LanguageFlag { name = l, sprite = Placeholder("flag " + l) }).ToArray();

        // OptionsManager is added last, once the toggle images it is given exist.
        var options = root.AddComponent<OptionsManager>();
        options.MusicBtn = musicToggle.image;
        options.SoundBtn = soundToggle.image;
    }

    // "Constellations" and "Demo Constellations": the map of two constellations.
    private static void Map()
    {
        // Each map load builds a fresh persistent root first.
        PersistentRoot();

        // The text canvas holds the constellation titles and is handed to the camera movement as
        // TextCanvas.
        Transform texts = Obj("Text Canvas").transform;
        Camera camera = MainCamera();
        // The background is a child of the camera, so it moves with it.
        Obj("Background", camera.transform).AddComponent<SpriteRenderer>();
        var movement = camera.gameObject.AddComponent<ConstellationCameraMovement>();
        movement.MoveSpeed = 0.01f;
        movement.ZoomSpeed = 0.01f;
        movement.ParallaxMoveSpeed = 0.5f;
        movement.ParallaxZoomSpeed = 0.5f;
        // The default size of 5 lies inside the 2 to 10 range set by the minimum and maximum.
        movement.DefaultCameraSize = 5;
        movement.MinCameraSize = 2;
        movement.MaxCameraSize = 10;
        movement.TextCanvas = texts;

        // One arrow object serves every star as its ArrowPrefab.
        GameObject arrow = Engine.Prefab(Obj("Arrow"));
        arrow.AddComponent<SpriteRenderer>();
        arrow.AddComponent<PointAt>();

        // The first constellation spans (-5, -5) to (5, 5), the second (8, -4) to (16, 4); the
        // last vector is the camera position for each one's unlock.
        var constellations = new[]
        {
            Constellation("Constellation 1", texts, new Vector2(-5, -5), new Vector2(5, 5), new Vector3(6, 0, 8)),
            Constellation("Constellation 2", texts, new Vector2(8, -4), new Vector2(16, 4), new Vector3(12, 0, 5)),
        };
        // Only the first constellation starts unlocked, and it names the second as the one it
        // unlocks.
        constellations[0].Unlocked = true;
        constellations[0].UnlocksConstellations = new[] { constellations[1] };

        foreach (var s in Stars)
        {
            // Each star sits in "<name> Group" under its constellation, beside a "Lines" object;
            // the constellation objects are at the origin, so the star's local x and y are also
            // its world position.
            Transform group = Obj(s.name + " Group", constellations[s.constellation].transform).transform;
            Transform lines = Obj("Lines", group).transform;
            GameObject star = Obj(s.name, group, s.x, s.y);
            star.AddComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f);
            Sound(star);
            star.AddComponent<Animator>();
            Particles(star);
            // The Completed and Partial markers start inactive.
            Obj("Completed", star.transform).SetActive(false);
            Obj("Partial", star.transform).SetActive(false);
            var constellationStar = star.AddComponent<ConstellationStar>();
            // Array.IndexOf compares the tuples by value and each name is unique, so a star finds
            // its own index: Star 1 links to "Level 1", Star 4 to "Level 4".
            constellationStar.connectedScene = "Level " + (Array.IndexOf(Stars, s) + 1);
            constellationStar.ArrowPrefab = arrow;
            foreach (string to in s.to)
            {
                // One line object per outgoing connection, named after its target, each with its
                // own renderer, animator and particles.
                GameObject line = Obj("Line to " + to, lines);
                line.AddComponent<SpriteRenderer>();
                line.AddComponent<Animator>();
                Particles(line);
            }
        }
        // Connections are wired in a second pass because a target can come later in Stars: Star 1
        // names Star 2 and Star 3, which the first loop has not made yet. GameObject.Find needs
        // every target name to be an active object.
        foreach (var s in Stars)
            GameObject.Find(s.name).GetComponent<ConstellationStar>().connectedStars =
                s.to.Select(to => GameObject.Find(to).GetComponent<ConstellationStar>()).ToArray();

        Obj("Constellation Manager").AddComponent<ConstellationManager>().Constellations = constellations;

        GameObject panel = Obj("Demo End Info Panel");
        panel.AddComponent<InfoPanel>();
        // OnFadeOutDone is called on the panel half a second after its "Animation State" becomes
        // 1.
        panel.AddComponent<Animator>().AddEvent("Animation State", 1, "OnFadeOutDone", 0.5f);
        GameObject text = Obj("Text", panel.transform);
        text.AddComponent<TMP_Text>();
        text.AddComponent<LocalizedTextElement>().key = "demo_end";
        // The close button is a child of the panel and calls CloseInfoPanel on its own
        // InfoPanelCloseButton.
        Button<InfoPanelCloseButton>("Close Button", panel.transform, b => b.CloseInfoPanel);
    }

    private static Constellation Constellation(string name, Transform texts, Vector2 bottomLeft, Vector2 topRight, Vector3 unlockCamera)
    {
        GameObject go = Obj(name);
        Sound(go);
        var constellation = go.AddComponent<Constellation>();
        constellation.BottomLeft = bottomLeft;
        constellation.TopRight = topRight;
        constellation.UnlockCameraPosition = unlockCamera;
        // The title sits at the middle of the bounds' width, on their top edge: Constellation 1
        // gives (0, 5), Constellation 2 gives (12, 4).
        GameObject text = Obj(name + " Text", texts, (bottomLeft.x + topRight.x) / 2, topRight.y);
        constellation.ConstellationText = text.AddComponent<TMP_Text>();
        // The key comes from the name: "Constellation 2" gives "constellation_2".
        text.AddComponent<LocalizedTextElement>().key = name.Replace("Constellation ", "constellation_");
        return constellation;
    }

    // One level: the player in the middle, and around it whatever a straight shot should meet.
    private static void Level(int goals)
    {
        // Every level has the same layout; only the number of goals differs. The camera is made
        // first because Window reads Camera.main.
        MainCamera().gameObject.AddComponent<PinchZoom>().ZoomSpeed = 0.01f;
        var shotControl = Obj("Shot Control").AddComponent<ShotControl>();
        OffscreenWindow window = Window();
        // The window starts inactive and learns the player's transform only after Player, which
        // needs the window, has been built.
        window.gameObject.SetActive(false);
        window.playerTransform = Player(shotControl, window).transform;

        GameObject goalsParent = Obj("goals");
        Sound(goalsParent);
        Sound(goalsParent);
        var goalPositions = new[] { new Vector2(6, 0), new Vector2(0, 4) };
        for (int i = 0; i < goals; i++)
        {
            GameObject goal = Goal();
            // Goal i is named "goal i" with ExitNumber i; with two goals, goal 0 lands at (6, 0)
            // and goal 1 at (0, 4). The position is set after parenting and as a world position.
            goal.name = "goal " + i;
            goal.GetComponent<Goal>().ExitNumber = i;
            goal.transform.SetParent(goalsParent.transform, false);
            goal.transform.position = goalPositions[i];
        }

        TextStuff();
        GameObject star = Star(false);
        star.transform.position = new Vector2(-6, 0);
        GameObject antistar = Star(true);
        antistar.transform.position = new Vector2(0, -4);

        // The plain wall is 3 long and turned 90 degrees, so it stands upright at (-4, 4); the
        // sticky and deadly walls lie flat at y = -4.
        Wall("wall", -4, 4, 3, 90);
        Wall("sticky wall", 4, -4, 3, 0).GetComponent<Wall>().IsSticky = true;
        Wall("deadly wall", -4, -4, 3, 0, deadly: true);
        // The moving wall is 0.5 wide and 1 tall and is not made by Wall: it goes on layer 14,
        // which Host names "Moving Walls", rather than 11.
        GameObject crusher = Box("moving wall", null, 8, -3.25f, 0.5f, 1);
        crusher.layer = 14;
        crusher.AddComponent<Wall>().CanCrushPlayer = true;
        Sound(crusher);
        // The waypoints are children at local x 0 and -4.5, which is world x 8 and 3.5 while the
        // wall is at its start.
        Obj("waypoint", crusher.transform).tag = "waypoint";
        Obj("waypoint", crusher.transform, -4.5f).tag = "waypoint";
        var follow = crusher.AddComponent<FollowWaypoints>();
        follow.speed = 1.5f;
        follow.PathStyle = FollowWaypoints.PathMode.BackAndForth;

        var portals = Obj("Portals").AddComponent<PortalManager>();
        portals.colors = new[] { new Color(0, 0.8f, 1), new Color(1, 0.5f, 0) };
        Transform pair = Obj("Portal Pair", portals.transform).transform;
        // The two teleporters point at each other, at (3, 3) and (3, -1.5) local to the pair,
        // which is at the origin.
        Teleporter a = Teleporter(pair, 3, 3), b = Teleporter(pair, 3, -1.5f);
        a.ConnectedTeleporter = b;
        b.ConnectedTeleporter = a;

        // Four trigger boxes frame the play area: left and right are 2 wide and 30 tall at x =
        // ±11, so their inner edges are at x = ±10; top and bottom are 30 wide and 2 tall at y =
        // ±7, with inner edges at y = ±6.
        foreach (var (x, y, w, h) in new[] { (-11f, 0f, 2f, 30f), (11f, 0f, 2f, 30f), (0f, 7f, 30f, 2f), (0f, -7f, 30f, 2f) })
        {
            GameObject killBox = Box("kill box", null, x, y, w, h);
            killBox.GetComponent<BoxCollider2D>().isTrigger = true;
            killBox.AddComponent<KillBox>();
        }

        // The force field at (6.5, 3.5) is 4 by 2; its two particle systems are also handed to the
        // Particle Timer.
        GameObject field = Obj("Force Field", null, 6.5f, 3.5f);
        field.AddComponent<SpriteRenderer>().size = new Vector2(4, 2);
        var fieldParticles = field.AddComponent<ForceFieldParticles>();
        fieldParticles.ParticleSystem1 = Particles(Obj("Particles 1", field.transform));
        fieldParticles.ParticleSystem2 = Particles(Obj("Particles 2", field.transform));
        Obj("Particle Timer").AddComponent<ParticleSystemConstantTimer>().ParticleSystems = new[] { fieldParticles.ParticleSystem1, fieldParticles.ParticleSystem2 };

        var grid = Obj("Grid").AddComponent<GridLineDrawing>();
        // The grid gets the effectors of the star and the antistar built above.
        grid.Stars = new[] { star.GetComponent<PointEffector2D>(), antistar.GetComponent<PointEffector2D>() };
        grid.numLines = 10;
        grid.numPositions = 20;
        grid.maxForce = 0.5f;
        grid.spaceLinePrefab = Engine.Prefab(Obj("Grid Line"));
        grid.spaceLinePrefab.AddComponent<LineRenderer>();

        GameObject counter = Obj("Frame Counter");
        counter.AddComponent<Text>();
        counter.AddComponent<FrameCounter>();

        GameObject panel = Obj("Stay Leave Panel");
        panel.AddComponent<Animator>();
        // Only the Stay button sets stay to true; the Leave button keeps the default.
        Button<StayLeaveButton>("Stay Button", panel.transform, b => b.ButtonClicked, "stay").stay = true;
        Button<StayLeaveButton>("Leave Button", panel.transform, b => b.ButtonClicked, "leave");
    }

    private static OffscreenWindow Window()
    {
        // Camera.main is read here, so the caller must already have made the main camera, as Level
        // and GeneratedLevel do. The arrow's limits run from -0.4 to 0.4 on both axes.
        var window = Obj("Offscreen Window").AddComponent<OffscreenWindow>();
        window.mainCam = Camera.main;
        window.background = Obj("Background", window.transform);
        window.background.AddComponent<SpriteRenderer>();
        window.arrowTransform = Obj("Arrow", window.transform).transform;
        window.arrowMinX = window.arrowMinY = -0.4f;
        window.arrowMaxX = window.arrowMaxY = 0.4f;
        return window;
    }

    private static void TextStuff()
    {
        // The reset hint is a localised text that starts inactive; HintTime is 3.
        var hints = Obj("Text Stuff").AddComponent<HintController>();
        hints.HintTime = 3;
        hints.ResetHint = Obj("Reset Hint", hints.transform);
        hints.ResetHint.AddComponent<TMP_Text>();
        hints.ResetHint.AddComponent<LocalizedTextElement>().key = "reset_hint";
        hints.ResetHint.SetActive(false);
    }

    // The ball, with its preview simulation, aim label and death effects.
    private static GameObject Player(ShotControl shotControl, OffscreenWindow window)
    {
        // The player is a circle of radius 0.25 whose Rigidbody2D starts with simulation off.
        GameObject player = Obj("player");
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<CircleCollider2D>().radius = 0.25f;
        player.AddComponent<Rigidbody2D>().simulated = false;
        // RespawnDone is called half a second after animationState is set to PlayerObject.Respawn.
        player.AddComponent<Animator>().AddEvent("animationState", PlayerObject.Respawn, "RespawnDone", 0.5f);
        Sound(player);
        Sound(player);
        player.AddComponent<ParticleSystem>();
        player.AddComponent<FollowWaypoints>().enabled = false;
        var playerObject = player.AddComponent<PlayerObject>();
        playerObject.ShotControl = shotControl;
        // One death effect prefab for each of the four names, kept in that order in DeathEffects.
        playerObject.DeathEffects = new[] { "Burned", "Frozen", "Lost", "Crushed" }.Select(DeathEffect).ToArray();
        var detector = player.AddComponent<OffscreenDetector>();
        detector.playerTransform = player.transform;
        detector.offscreenWindow = window;

        var path = Obj("Path", player.transform).AddComponent<PlayerPathRenderer>();
        path.LineRendererPrefab = Engine.Prefab(Obj("Path Line"));
        path.LineRendererPrefab.AddComponent<LineRenderer>().startWidth = 0.1f;

        // The simulation child has its own body and a collider of the same 0.25 radius as the
        // player, also with simulation off; its path goes to the renderer made above.
        GameObject simulation = Obj("simulation", player.transform);
        simulation.AddComponent<Rigidbody2D>().simulated = false;
        simulation.AddComponent<CircleCollider2D>().radius = 0.25f;
        var shotSimulation = simulation.AddComponent<ShotSimulation>();
        shotSimulation.simulationLength = 60;
        shotSimulation.StartingDirection = new Vector2(5, 0);
        shotSimulation.PathRenderer = path;

        // The label sits 0.6 above the player's centre and moves with it as a child.
        GameObject label = Obj("XYLabel", player.transform, 0, 0.6f);
        label.AddComponent<TMP_Text>();
        label.AddComponent<XYLabel>();
        label.AddComponent<KeepUpright>();
        return player;
    }

    private static GameObject DeathEffect(string name)
    {
        // Each effect's sound plays on awake; only the Crushed effect gets three Rigidbody2D
        // pieces and PlayerCrushed.
        GameObject effect = Engine.Prefab(Obj(name + " Death"));
        Sound(effect, playOnAwake: true);
        effect.AddComponent<ParticleSystem>();
        if (name == "Crushed")
        {
            for (int i = 0; i < 3; i++)
                Obj("Piece", effect.transform).AddComponent<Rigidbody2D>();
            effect.AddComponent<PlayerCrushed>();
        }
        return effect;
    }

    private static GameObject Goal()
    {
        // A goal is a trigger circle whose tick mark starts inactive.
        GameObject goal = Obj("Goal");
        goal.AddComponent<SpriteRenderer>();
        var trigger = goal.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        Sound(goal);
        goal.AddComponent<ParticleSystem>();
        goal.AddComponent<Goal>().TickMark = Obj("Tick Mark", goal.transform);
        goal.GetComponent<Goal>().TickMark.SetActive(false);
        return goal;
    }

    private static GameObject Star(bool antistar)
    {
        // Two trigger circles: the first of radius 1, and the inner one of radius 0.4, which
        // becomes DeathTrigger. A negative effector force pulls bodies in and a positive one
        // pushes them out, so the star attracts and the antistar repels. Each star gets its own
        // space line prefab.
        GameObject star = Obj(antistar ? "antistar" : "star");
        star.AddComponent<SpriteRenderer>();
        var outer = star.AddComponent<CircleCollider2D>();
        outer.isTrigger = true;
        outer.radius = 1;
        var inner = star.AddComponent<CircleCollider2D>();
        inner.isTrigger = true;
        inner.radius = 0.4f;
        star.AddComponent<ParticleSystem>();
        star.AddComponent<PointEffector2D>().forceMagnitude = antistar ? 10 : -10;
        var script = star.AddComponent<Star>();
        script.antistar = antistar;
        script.DeathTrigger = inner;
        script.spaceLinePrefab = Engine.Prefab(Obj("Space Line"));
        script.spaceLinePrefab.AddComponent<LineRenderer>();
        script.spaceLinePrefab.AddComponent<SpaceLine>();
        return star;
    }

    private static GameObject Wall(string name, float x, float y, float width, float angle, bool deadly = false)
    {
        // A wall is a 0.5-thick box of the given length on layer 11, which Host names "Walls"; a
        // deadly wall's collider is a trigger, the others are solid.
        GameObject wall = Box(name, null, x, y, width, 0.5f, angle);
        wall.layer = 11;
        wall.GetComponent<BoxCollider2D>().isTrigger = deadly;
        wall.AddComponent<Wall>().IsDeadly = deadly;
        Sound(wall);
        return wall;
    }

    private static Teleporter Teleporter(Transform pair, float x, float y)
    {
        // A teleporter is a trigger circle with a background sprite child, given to it as
        // BackgroundRenderer.
        GameObject go = Obj("Teleporter", pair, x, y);
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        var teleporter = go.AddComponent<Teleporter>();
        teleporter.BackgroundRenderer = Obj("Background", go.transform).AddComponent<SpriteRenderer>();
        return teleporter;
    }

    // "Generated Level": the level generator with its prefabs and the parents it fills.
    private static void GeneratedLevel()
    {
        // The empty Stars, Antistars, Walls and Overlay Canvas objects are there to be found and
        // filled; Window again comes after the camera it reads.
        MainCamera().gameObject.AddComponent<PinchZoom>().ZoomSpeed = 0.01f;
        foreach (string name in new[] { "Stars", "Antistars", "Walls", "Overlay Canvas" })
            Obj(name);
        GameObject goals = Obj("goals");
        Sound(goals);
        Sound(goals);
        var solution = Obj("Solution").AddComponent<PlayerPathRenderer>();
        solution.LineRendererPrefab = Engine.Prefab(Obj("Solution Line"));
        solution.LineRendererPrefab.AddComponent<LineRenderer>().startWidth = 0.1f;
        Obj("Shot Control").AddComponent<ShotControl>();
        Window();
        TextStuff();

        var generator = Obj("Level Generator").AddComponent<LevelGenerator>();
        // Player is called with no ShotControl or window, so those fields of the prefab's
        // PlayerObject and OffscreenDetector stay null.
        generator.PlayerPrefab = Engine.Prefab(Player(null, null));
        generator.StarPrefab = Engine.Prefab(Star(false));
        generator.AntiStarPrefab = Engine.Prefab(Star(true));
        generator.LimitedStarPrefab = Engine.Prefab(Star(false));
        generator.LimitedAntistarPrefab = Engine.Prefab(Star(true));
        // The limited star and antistar prefabs are 0.7 of the normal size.
        generator.LimitedStarPrefab.transform.localScale = generator.LimitedAntistarPrefab.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        generator.WallPrefab = Engine.Prefab(Wall("Wall", 0, 0, 1, 0));
        generator.DeadlyWallPrefab = Engine.Prefab(Wall("Deadly Wall", 0, 0, 1, 0, deadly: true));
        generator.GoalPrefab = Engine.Prefab(Goal());
        // The generator's area runs from x -7 to 7 and y -4 to 4, and wall widths from 1 to 4.
        generator.MinX = -7;
        generator.MaxX = 7;
        generator.MinY = -4;
        generator.MaxY = 4;
        generator.WallMinWidth = 1;
        generator.WallMaxWidth = 4;
    }
}
