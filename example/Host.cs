// Example host: builds in code the scene and prefabs that Unity would load (blank placeholder art), starts
// the game as a scene loads, and does what a player's finger and the physics engine would do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Each Host builds a fresh scene and then drives it. Run turns one text command into a click, a
/// drag, a collision or a fall, and follows each of these with one frame. Show reports the state as
/// text. The cars list, the offMap and sunk sets and the four seen counters live as long as the
/// Host. Because of that, numbering stays stable, trigger messages go out once per change, and Show
/// prints only the calls recorded since the previous Show.
/// </summary>
public class Host
{
    /// <summary>
    /// Seconds of simulated time per frame; Wait steps by this, so one simulated second is 50
    /// frames.
    /// </summary>
    public const float FrameTime = 0.02f;
    // The effects that show on the map, by their prefab names.
    private static readonly string[] Effects = { "Collision", "Accelerate", "DieOcean", "DieMagma" };

    /// <summary>
    /// Root of every screen; Show lists its active direct children as screens.
    /// </summary>
    private readonly GameObject canvas;
    /// <summary>
    /// The drag target that Drag sends its pointer events to; it is never switched off, and Show
    /// leaves it out of the screen list.
    /// </summary>
    private readonly GameObject touch;
    /// <summary>
    /// Index 0 is the player car, which is null if none was found when the list was rebuilt; later
    /// indices are AI cars in the order RefreshCars first saw them. Entries leave only when the
    /// whole list is rebuilt, so a car keeps its number for the round after it is gone.
    /// </summary>
    private readonly List<Car> cars = new List<Car>();
    /// <summary>
    /// Sensors now outside the map rectangle, compared by reference; Triggers sends a message only
    /// when a sensor enters or leaves this set.
    /// </summary>
    private readonly HashSet<Transform> offMap = new HashSet<Transform>(ReferenceEqualityComparer.Instance);
    /// <summary>
    /// Cars that already got the sea trigger; each car gets it at most once while this Host lives,
    /// and Fall stops waiting once its car is here.
    /// </summary>
    private readonly HashSet<Car> sunk = new HashSet<Car>(ReferenceEqualityComparer.Instance);
    /// <summary>
    /// How many entries of each recorder's call list Show has already printed.
    /// </summary>
    private int phoneSeen, adsSeen, storeSeen, trackingSeen;

    /// <summary>
    /// Everything is built under an inactive Scene object that is switched on only after every
    /// field is wired; the closing Frame runs the first update.
    /// </summary>
    public Host()
    {
        Engine.Reset();
        var scene = new GameObject("Scene");
        scene.SetActive(false);
        var prefabs = Child("Prefabs", scene);
        // Prefabs is inactive itself, so its templates stay off even after Scene is switched on.
        prefabs.SetActive(false);

        var game = Child("Game", scene, typeof(GameManager), typeof(SaveManager), typeof(AdsManager),
            typeof(PurchaseManager), typeof(LocalNotificationManager));
        var camera = Child("Main Camera", scene, typeof(Camera));
        camera.tag = "MainCamera";
        // Pitched 60 degrees about x, so the camera looks down on the map at an angle.
        camera.transform.localRotation = Quaternion.Euler(60, 0, 0);
        var victoryCm = Child("VictoryCamera", scene, typeof(VictoryCamera));
        victoryCm.SetActive(false);
        victoryCm.GetComponent<VictoryCamera>().victoryEF = Child("VictoryParticles", victoryCm, typeof(ParticleSystem));

        var manager = game.GetComponent<GameManager>();
        // Index 0 is the ocean level and 1 the lava level; Triggers finds the sea only by these
        // two tags.
        manager.levelScenes = new[] { Level("Ocean", "OceanDie", prefabs), Level("Lava", "OceanDieMagma", prefabs) };
        manager.aiCarPrefab = AICarPrefab(prefabs);
        // Unlike the AI car, the player car gets no NavMeshAgent.
        manager.playerCarPrefab = Child("PlayerCar", prefabs, typeof(Rigidbody), typeof(PlayerCar));
        manager.playerCarPrefab.tag = "Car";
        manager.playerCarPrefab.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        var player = manager.playerCarPrefab.GetComponent<PlayerCar>();
        // AICarPrefab already ran SetCar, so this call finds and reuses the same CarModel and
        // effect prefabs.
        SetCar(player, prefabs);
        player.killTipGameObject = Child("KillTip", manager.playerCarPrefab, typeof(TextMesh));
        player.killTipGameObject.SetActive(false);
        manager.victoryCm = victoryCm;
        manager.pushContent = "Come back and bump them all into the sea!";

        // Passing RectTransform makes Child hand it to the GameObject constructor instead of
        // adding it afterwards.
        canvas = Child("Canvas", scene, typeof(RectTransform), typeof(UIManager));
        // Created before the views, so touch is the canvas's first child; the loop that hides the
        // screens skips it.
        touch = Ui("touch", canvas, typeof(PlayerEvent));
        BuildViews(canvas.GetComponent<UIManager>());

        scene.SetActive(true);
        Frame();
    }

    // An object of the scene, under parent.
    private static GameObject Child(string name, GameObject parent, params Type[] types)
    {
        // RectTransform goes to the GameObject constructor; every other type is added afterwards,
        // in the order given.
        var o = new GameObject(name, types.Where(t => t == typeof(RectTransform)).ToArray());
        o.transform.parent = parent.transform;
        foreach (var t in types.Where(t => t != typeof(RectTransform)))
        {
            o.AddComponent(t);
        }
        return o;
    }

    private static GameObject Ui(string name, GameObject parent, params Type[] types)
    {
        return Child(name, parent, types.Append(typeof(RectTransform)).ToArray());
    }

    private static T[] Art<T>(string name, int count, Func<T> make) where T : UnityEngine.Object
    {
        // Names are 1-based: Art("flag", 3, ...) gives flag 1, flag 2 and flag 3. Show prints
        // these names to tell which skin, flag or icon is in use.
        return Enumerable.Range(1, count).Select(i => { var a = make(); a.name = name + " " + i; return a; }).ToArray();
    }

    private static GameObject Level(string name, string seaTag, GameObject prefabs)
    {
        // A level template: five AI spawn points on a circle of radius 9, the player spawn 3 units
        // toward -z, a 30 by 30 map and a sea 3 units below, tagged seaTag.
        var level = Child(name, prefabs);
        var aiCars = Child("AiCars", level);
        for (int i = 0; i < 5; i++)
        {
            // Points sit 72 degrees apart: point 0 is at (0, 0, 9), and point 1 at about (8.56, 0,
            // 2.78).
            float angle = i * 72 * Mathf.Deg2Rad;
            Child("AiPos" + i, aiCars).transform.localPosition = new Vector3(9 * Mathf.Sin(angle), 0, 9 * Mathf.Cos(angle));
        }
        Child("PlayerTemp", level).transform.localPosition = new Vector3(0, 0, -3);
        var map = Child("Map", level, typeof(Collider), typeof(LocalNavMeshBuilder));
        map.tag = "Map";
        // Triggers reads this scale as the map's size, so a sensor is off the map once it is more
        // than 15 units from the centre in x or z.
        map.transform.localScale = new Vector3(30, 1, 30);
        var sea = Child("Sea", level, typeof(Collider));
        sea.tag = seaTag;
        // Triggers compares every car's world y with this object's world y.
        sea.transform.localPosition = new Vector3(0, -3, 0);
        return level;
    }

    private static GameObject AICarPrefab(GameObject prefabs)
    {
        var car = Child("AICar", prefabs, typeof(Rigidbody), typeof(NavMeshAgent), typeof(AICar));
        car.tag = "Car";
        car.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        var ai = car.GetComponent<AICar>();
        SetCar(ai, prefabs);
        // Thirty-two flag sprites; Show prints the name of the one on the Country renderer.
        ai.conutryImages = Art("flag", 32, () => new Sprite());
        ai.infoGameObject = Child("Info", car);
        ai.nameGameObject = Child("Name", ai.infoGameObject, typeof(TextMesh));
        ai.conutryGameObject = Child("Country", ai.infoGameObject, typeof(SpriteRenderer));
        // This sensor is one that Triggers moves on and off the map; carObject points it back at
        // its car.
        Child("Bounds", car, typeof(CarBounds)).GetComponent<CarBounds>().carObject = car;
        return car;
    }

    /// <summary>
    /// The first call builds the shared CarModel and effect prefabs; later calls find them by name
    /// under prefabs. Every call makes its own 10 body and 10 face textures.
    /// </summary>
    private static void SetCar(Car car, GameObject prefabs)
    {
        // The null-conditional turns a missing CarModel into null instead of throwing, so the
        // first call falls into the build.
        var model = prefabs.transform.Find("CarModel")?.gameObject;
        if (model == null)
        {
            model = Child("CarModel", prefabs);
            Child("Car_body", model, typeof(Renderer), typeof(CapsuleCollider));
            Child("Car_Face", model, typeof(Renderer));
            // Tagged CarTail; Hit passes this collider when a hit lands on the tail.
            Child("Car_Tail", model, typeof(CapsuleCollider)).tag = "CarTail";
            // Starts inactive; Show adds "crown" once it is active.
            Child("Car_Crown", model).SetActive(false);
            // Triggers watches this object as a sensor, and Fall sends it the map-exit message.
            Child("Exit", model, typeof(CarExit));
            Child("Collision", prefabs);
            Child("DieOcean", prefabs);
            Child("DieMagma", prefabs);
            Child("Trail", Child("Tail", prefabs), typeof(TrailRenderer));
            Child("TailLight", prefabs);
            Child("Accelerate", prefabs);
        }
        car.carPrefab = model;
        car.collisionPrefab = prefabs.transform.Find("Collision").gameObject;
        car.diePrefab = prefabs.transform.Find("DieOcean").gameObject;
        car.dieMagmaPrefab = prefabs.transform.Find("DieMagma").gameObject;
        car.tailPrefab = prefabs.transform.Find("Tail").gameObject;
        car.lightPrefab = prefabs.transform.Find("TailLight").gameObject;
        car.acceleratePrefab = prefabs.transform.Find("Accelerate").gameObject;
        car.carBodyTextures = Art<Texture>("body", 10, () => new Texture2D(1, 1));
        car.carFaceTextures = Art<Texture>("face", 10, () => new Texture2D(1, 1));
    }

    /// <summary>
    /// Builds each screen under the canvas together with the child objects its component's fields
    /// point at, then switches every screen off.
    /// </summary>
    private static void BuildViews(UIManager ui)
    {
        var canvas = ui.gameObject;
        var waiting = Ui("waitingView", canvas, typeof(WaitingUI)).GetComponent<WaitingUI>();
        waiting.playBtn = Ui("play", waiting.gameObject, typeof(Button));
        waiting.removeAdBtn = Ui("removeAds", waiting.gameObject, typeof(Button));
        waiting.setBtn = Ui("settings", waiting.gameObject, typeof(Button));
        waiting.skinLeftBtn = Ui("skinLeft", waiting.gameObject, typeof(Button));
        waiting.skinRightBtn = Ui("skinRight", waiting.gameObject, typeof(Button));
        waiting.levelBox = Ui("levelBox", waiting.gameObject);
        waiting.levelText = Ui("grade", waiting.levelBox, typeof(Text));
        waiting.levelImage = Ui("gradeIcon", waiting.levelBox, typeof(Image));
        waiting.nameInput = Ui("name", waiting.gameObject, typeof(InputField));
        waiting.levelImages = Art("grade icon", 7, () => new Sprite());
        ui.waitingView = waiting.gameObject;

        var readying = Ui("readyingView", canvas, typeof(ReadyingUI)).GetComponent<ReadyingUI>();
        readying.textObj = Ui("readyText", readying.gameObject, typeof(Text), typeof(Outline));
        ui.readyingView = readying.gameObject;
        ui.victoryView = Ui("victoryView", canvas, typeof(VictoryUI));

        var score = Ui("scoreView", canvas, typeof(ScoreUI)).GetComponent<ScoreUI>();
        score.scoreGameObject = Ui("score", score.gameObject, typeof(Text));
        ui.scoreView = score.gameObject;

        var result = Ui("resultView", canvas, typeof(ResultUI)).GetComponent<ResultUI>();
        result.continueBtn = Ui("continue", result.gameObject, typeof(Button));
        result.removeAdBtn = Ui("removeAds", result.gameObject, typeof(Button));
        result.rankText = Ui("rank", result.gameObject, typeof(Text));
        result.killText = Ui("kills", result.gameObject, typeof(Text));
        result.killerText = Ui("killer", result.gameObject, typeof(Text));
        ui.resultView = result.gameObject;

        var setting = Ui("settingView", canvas, typeof(SettingUI)).GetComponent<SettingUI>();
        setting.shakeGameObject = Ui("vibration", setting.gameObject, typeof(Image), typeof(Button));
        // Both settings buttons are wired here to SettingUI's actions, so a click command reaches
        // them through Button.onClick like any other button.
        setting.shakeGameObject.GetComponent<Button>().onClick.AddListener(setting.ChangeShakeAction);
        Ui("restore", setting.gameObject, typeof(Button)).GetComponent<Button>().onClick.AddListener(setting.RestoreAction);
        // Only the names differ; Show prints them, and by those names index 0 is off and index 1
        // is on.
        setting.shakeImages = new[] { new Sprite { name = "vibration off" }, new Sprite { name = "vibration on" } };
        ui.settingView = setting.gameObject;

        var hud = Ui("hud", canvas, typeof(HUDUI)).GetComponent<HUDUI>();
        hud.loadingView = Ui("loading", hud.gameObject);
        hud.successView = Ui("success", hud.gameObject);
        hud.failView = Ui("fail", hud.gameObject);
        ui.hud = hud.gameObject;

        // UIManager opens the screens by the game state.
        foreach (var view in new[] { ui.waitingView, ui.readyingView, ui.victoryView, ui.scoreView, ui.resultView, ui.settingView, ui.hud })
        {
            // touch is not in this list, so it stays active for drags.
            view.SetActive(false);
        }
    }

    // Runs one command line and gives back what it prints.
    public string Run(string line)
    {
        // Empty pieces are dropped, so runs of spaces count as one: for "type name Ann  Lee", the
        // text is set to "Ann Lee".
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w.Length == 0 ? "" : w[0])
            {
                case "":
                    return "";
                case "wait":
                    // wait and show return at once, without the extra frame that action commands
                    // get.
                    Wait(Number(w[1]));
                    return "";
                case "show":
                    return Show();
                case "click":
                    Click(Find(w[1]));
                    break;
                case "type":
                    Find(w[1]).GetComponent<InputField>().text = string.Join(" ", w.Skip(2));
                    break;
                case "drag":
                    Drag(Number(w[1]), Number(w[2]));
                    break;
                case "hit":
                    // Only an exact fourth word "tail" makes the hit land on b's tail.
                    Hit(CarNamed(w[1]), CarNamed(w[2]), w.Length > 3 && w[3] == "tail");
                    break;
                case "fall":
                    Fall(CarNamed(w[1]));
                    break;
                default:
                    // An unknown command runs no frame.
                    return "unknown command: " + w[0] + "\n";
            }
            // Every action command ends with one frame, which also runs Triggers.
            Frame();
            return "";
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is InvalidOperationException || e is FormatException || e is ArgumentException)
        {
            return "cannot " + line + ": " + e.Message + "\n";
        }
    }

    private static float Number(string s)
    {
        // Invariant culture, so "0.5" parses the same on every machine.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    public void Wait(float seconds)
    {
        // The half-frame margin absorbs float rounding: wait 0.1 runs 5 frames, and wait 0.005
        // runs none.
        for (float t = 0; t < seconds - FrameTime / 2; t += FrameTime)
        {
            Frame();
        }
    }

    // One frame, then the physics engine's triggers.
    private void Frame()
    {
        Engine.RunFrame(FrameTime);
        Triggers();
    }

    private static GameObject Find(string name)
    {
        // Takes the first Transform with this exact name. Duplicate names go to whichever comes
        // first: removeAds, for example, exists under both waitingView and resultView.
        var found = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name);
        if (found == null)
        {
            throw new ArgumentException("nothing named " + name + " is shown");
        }
        return found.gameObject;
    }

    // A tap: the button's click, or the object's pointer-down handler.
    private static void Click(GameObject o)
    {
        var button = o.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.Invoke();
        }
        else
        {
            // A target without a Button must carry an IPointerDownHandler. The event gets the
            // tapped object as pointerEnter and no position.
            o.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData { pointerEnter = o });
        }
    }

    private void Drag(float dx, float dy)
    {
        // The drag starts at (200, 200), and a single OnDrag and then OnEndDrag come at (200 + dx,
        // 200 + dy). So "drag 50 0" is a swipe 50 units to the right.
        var data = new PointerEventData { pointerEnter = touch, position = new Vector2(200, 200) };
        touch.GetComponent<IBeginDragHandler>().OnBeginDrag(data);
        data.position = new Vector2(200 + dx, 200 + dy);
        touch.GetComponent<IDragHandler>().OnDrag(data);
        touch.GetComponent<IEndDragHandler>().OnEndDrag(data);
    }

    // The cars of this round: the player first, then the AI cars numbered as they appear.
    private void RefreshCars()
    {
        var found = UnityEngine.Object.FindObjectsOfType<Car>();
        var player = found.OfType<PlayerCar>().FirstOrDefault();
        // Rebuilds only when the list is empty or a different player car has appeared, which
        // restarts numbering for a new round. For player P with AI cars A and B, the list becomes
        // [P, A, B].
        if (cars.Count == 0 || (player != null && cars[0] != player))
        {
            cars.Clear();
            cars.Add(player);
        }
        // Cars already listed are skipped, so new cars are appended after the known ones.
        cars.AddRange(found.Where(c => !cars.Contains(c)));
    }

    public Car CarNamed(string name)
    {
        RefreshCars();
        // "player" is 0; any other word must parse as an int, so "hit 1 2" names AI cars 1 and 2.
        int index = name == "player" ? 0 : int.Parse(name);
        // A null slot, such as a player that was not found, counts as no car.
        if (index >= cars.Count || cars[index] == null)
        {
            throw new ArgumentException("no car " + name + " on the map");
        }
        return cars[index];
    }

    private static Transform Part(Car car, string name)
    {
        return car.transform.Find("CarModel").Find(name);
    }

    // As the physics engine would: both cars get OnCollisionEnter with their contact colliders.
    private static void Hit(Car a, Car b, bool tail)
    {
        // Car a always hits with its body. tail only changes which collider b reports as its own
        // and a sees as the other.
        var aBody = Part(a, "Car_body").GetComponent<Collider>();
        var bPart = Part(b, tail ? "Car_Tail" : "Car_body").GetComponent<Collider>();
        // Both contacts share the midpoint of the two cars: cars at (0, 0, 0) and (2, 0, 4) meet
        // at (1, 0, 2).
        var point = (a.transform.position + b.transform.position) / 2;
        // a gets its message before b.
        a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject, contacts = new[] { new ContactPoint { thisCollider = aBody, otherCollider = bPart, point = point } } });
        b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject, contacts = new[] { new ContactPoint { thisCollider = bPart, otherCollider = aBody, point = point } } });
    }

    // The car's exit leaves the map; the car falls until the frames bring it to the sea (or the lava).
    private void Fall(Car car)
    {
        // This message skips offMap, so Triggers may send its own exit for the same sensor once
        // the car's position actually leaves the rectangle.
        Part(car, "Exit").gameObject.SendMessage("OnTriggerExit", Find("Map").GetComponent<Collider>());
        // At most 500 frames, 10 simulated seconds; the loop stops early once the car is null or
        // sunk.
        for (int i = 0; i < 500 && car != null && !sunk.Contains(car); i++)
        {
            Frame();
        }
    }

    // As the physics engine would, from where things are: a car's exit or an AI car's bound sensor leaves the map's
    // rectangle or comes back onto it, and a car sinks to the height of the sea (or the lava), once.
    private void Triggers()
    {
        var colliders = UnityEngine.Object.FindObjectsOfType<Collider>();
        // First throws InvalidOperationException when no Map or sea collider exists; Run reports
        // that as a "cannot" line.
        var map = colliders.First(c => c.CompareTag("Map"));
        var sea = colliders.First(c => c.CompareTag("OceanDie") || c.CompareTag("OceanDieMagma"));
        var sensors = UnityEngine.Object.FindObjectsOfType<CarExit>().Select(e => e.transform)
            .Concat(UnityEngine.Object.FindObjectsOfType<CarBounds>().Select(b => b.transform));
        // ToList fixes the sensors before any message goes out, so handlers that create or destroy
        // objects don't change what is walked.
        foreach (var sensor in sensors.ToList())
        {
            var d = sensor.position - map.transform.position;
            // The map is an axis-aligned rectangle centred on its position, with half its x and z
            // scale as half-sizes; rotation and height are ignored. With scale 30, a sensor at x
            // 15.1 is off and one at x 15 is on.
            bool off = Math.Abs(d.x) > map.transform.localScale.x / 2 || Math.Abs(d.z) > map.transform.localScale.z / 2;
            // Add is true only for a sensor that was not yet off, and Remove only for one that was
            // off. A message goes out just on a change of side, and a sensor first seen on the map
            // sends nothing.
            if (off ? offMap.Add(sensor) : offMap.Remove(sensor))
            {
                sensor.gameObject.SendMessage(off ? "OnTriggerExit" : "OnTriggerEnter", map);
            }
        }
        foreach (var car in UnityEngine.Object.FindObjectsOfType<Car>())
        {
            // The && short-circuit means sunk grows only for cars at or below the sea's height.
            if (car.transform.position.y <= sea.transform.position.y && sunk.Add(car))
            {
                car.gameObject.SendMessage("OnTriggerEnter", sea);
            }
        }
    }

    // What the player would see, and what the phone, the ads, the store and the tracking recorded since the last show,
    // and the saved settings.
    public string Show()
    {
        var s = new StringBuilder();
        s.AppendLine("state: " + GameManager.Instance.gameState);
        // Only active direct children of the canvas count as screens; touch is skipped.
        foreach (var view in Enumerable.Range(0, canvas.transform.childCount).Select(canvas.transform.GetChild))
        {
            if (view.gameObject.activeSelf && view.gameObject != touch)
            {
                s.AppendLine("screen " + view.name + ":" + Describe(view));
            }
        }
        var map = UnityEngine.Object.FindObjectsOfType<LocalNavMeshBuilder>().FirstOrDefault();
        if (map != null)
        {
            s.AppendLine($"map: {map.transform.localScale.x:0.0} x {map.transform.localScale.z:0.0}" + (map.disableDynamicNavMesh ? ", navmesh no longer rebuilt" : ""));
        }
        RefreshCars();
        for (int i = 0; i < cars.Count; i++)
        {
            var c = cars[i];
            // Numbers match CarNamed, so "car 2" here is what "hit 2 ..." targets.
            s.Append("car " + (i == 0 ? "player" : i.ToString()) + ": ");
            if (c == null)
            {
                s.AppendLine("gone");
                continue;
            }
            var model = c.transform.Find("CarModel");
            // Only AI cars carry a SpriteRenderer, under Country, so the player line has no flag.
            var flag = c.GetComponentInChildren<SpriteRenderer>();
            s.AppendLine($"{c.userName}{(flag != null ? " [" + flag.sprite?.name + "]" : "")}, {(c.GetWillDie() ? "out" : "alive")}, score {c.scoreNumber}, kills {c.killNumber}, "
                + $"scale {c.transform.localScale.x:0.00}, heading {c.transform.rotation.eulerAngles.y:0}, at {c.transform.position}"
                + (model != null ? ", skin " + model.Find("Car_body").GetComponent<Renderer>().material.mainTexture?.name : "")
                + (model != null && model.Find("Car_Crown").gameObject.activeSelf ? ", crown" : "")
                + (c is PlayerCar p && p.killTipGameObject.activeSelf ? $", tip \"{p.killTipGameObject.GetComponent<TextMesh>().text}\"" : ""));
        }
        var effects = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.name).Where(Effects.Contains).ToList();
        if (effects.Count > 0)
        {
            s.AppendLine("effects: " + string.Join(", ", effects));
        }
        // VictoryParticles is the only particle system Host builds.
        if (UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Any(p => p.isPlaying))
        {
            s.AppendLine("victory camera: particles playing");
        }
        // Each recorder prints only the calls added since the previous Show.
        Recorded(s, "phone", AndroidJavaObject.Calls, ref phoneSeen);
        Recorded(s, "ads", MoPubAndroid.Calls, ref adsSeen);
        Recorded(s, "store", UnityPurchasing.Calls, ref storeSeen);
        Recorded(s, "tracking", AppsFlyer.Calls, ref trackingSeen);
        // Reported as shown only while the ad stub says shown and no-ads is not set.
        s.AppendLine("banner: " + (MoPubAndroid.BannerShown && !PurchaseManager.isNoAds ? "shown" : "hidden"));
        // Defaults apply when nothing is saved: skin 1, level 1, vibration on unless disableShake
        // is 1, and level scene 0.
        s.AppendLine($"saved: skin {PlayerPrefs.GetInt("palyerCarSkin", 1)}, level {PlayerPrefs.GetInt("playerCarLevel", 1)}, name \"{PlayerPrefs.GetString("playerName")}\", "
            + $"vibration {(PlayerPrefs.GetInt("disableShake", 0) == 1 ? "off" : "on")}, level scene {PlayerPrefs.GetInt("scenesIndex", 0)}, noads \"{PlayerPrefs.GetString("noads")}\"");
        return s.ToString();
    }

    // The texts, icons and buttons shown under a screen.
    private static string Describe(Transform t)
    {
        // Each active child gives its name, then its Text in quotes or else its InputField text in
        // brackets, its sprite in parentheses, its x scale when not 1, and its children in braces,
        // and ends with a semicolon. For example, levelBox gives: levelBox { grade "3"; gradeIcon
        // (grade icon 3); };
        var s = new StringBuilder();
        for (int i = 0; i < t.childCount; i++)
        {
            var c = t.GetChild(i);
            // An inactive child and everything beneath it are left out.
            if (!c.gameObject.activeSelf)
            {
                continue;
            }
            var text = c.GetComponent<Text>();
            var input = c.GetComponent<InputField>();
            var image = c.GetComponent<Image>();
            s.Append(" " + c.name);
            s.Append(text != null ? $" \"{text.text}\"" : input != null ? $" [{input.text}]" : "");
            s.Append(image?.sprite != null ? $" ({image.sprite.name})" : "");
            s.Append(c.localScale.x != 1 ? $" x{c.localScale.x:0.00}" : "");
            s.Append(c.childCount > 0 ? " {" + Describe(c) + " }" : "");
            s.Append(";");
        }
        return s.ToString();
    }

    private static void Recorded(StringBuilder s, string what, List<string> calls, ref int seen)
    {
        // With 5 calls and seen at 3, calls 4 and 5 print and seen becomes 5.
        foreach (var call in calls.Skip(seen))
        {
            s.AppendLine(what + ": " + call);
        }
        seen = calls.Count;
    }
}
