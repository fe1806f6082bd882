// The example does Unity's part for the game in src/: it builds scene 0 with what the scripts look up,
// runs the frames and passes on the player's input and the physics contacts, read as commands from
// standard input. Art is blank: empty sprites and plain white materials.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using Together;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The class keeps no state besides the button table. Main calls Start once, then hands each input
/// line to Do. Do splits the line and passes the words to Run, which dispatches to the helpers that
/// press keys, move the touch, tap buttons, report contacts or print the scene. BuildScene is
/// reached only through the registration in Start.
/// </summary>
public static class Example
{
    /// <summary>Where each button sits; a button that is not on screen can't be tapped.</summary>
    static readonly Dictionary<string, string> Buttons = new Dictionary<string, string>
    {
        ["start"] = "Manager/StartPanel/StartButton",
        ["vibration"] = "Manager/StartPanel/SetPanel/TapticButton",
        ["hole"] = "Manager/SkinPanel/HolePanel",
        ["ball"] = "Manager/SkinPanel/BallPanel",
        ["skins"] = "Manager/SkinPanel",
        ["revive"] = "Manager/DiePanel/RestartButtons",
        ["hp"] = "Manager/DiePanel/RestartButtons/HPButton",
        ["nothanks"] = "Manager/DiePanel/NoThanksButton",
        ["next"] = "Manager/WinPanel",
        ["closebanner"] = "Manager",
    };

    public static void Main()
    {
        // Start has to come before the first command, because Run and its helpers look up objects
        // such as Manager, Ball and Hole that exist only once scene 0 is built.
        Start();
        // ReadLine gives null at the end of input, which ends the program. Every line before that
        // is handled in order.
        string line;
        while ((line = Console.ReadLine()) != null) Do(line);
    }

    /// <summary>Registers scene 0, loads it and runs its first frame.</summary>
    public static void Start()
    {
        // BuildScene is handed over as a delegate for scene index 0, and the registration comes
        // before Load asks for that index.
        Engine.Register(0, BuildScene);
        Engine.Load(0);
        // One frame has already run before any command is read, so the first command acts on a
        // scene that has been through a frame.
        Engine.Frame();
    }

    /// <summary>Runs one command line.</summary>
    public static void Do(string line)
    {
        // Runs of spaces collapse, so "  frames   3 " gives ["frames", "3"]. A blank line gives no
        // words.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        bool done;
        try
        {
            // A blank line counts as read, so it prints nothing.
            done = words.Length == 0 || Run(words);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            // A FormatException comes from a number that fails to parse. An
            // IndexOutOfRangeException comes from a missing word, as in "drag 5". An
            // ArgumentException comes from an unknown key name, since Enum.Parse is case sensitive
            // and rejects "space". Each of these prints "cannot read" instead of the exception.
            done = false;
        }
        catch (Exception e)
        {
            // As Unity does with an exception in a script an event calls: it is logged and the game goes on.
            done = true;
            Console.WriteLine($"{e.GetType().Name}: {e.Message}");
        }
        // Only an unknown command, or a known one with words Run rejects or cannot parse, ends up
        // here.
        if (!done) Console.WriteLine("cannot read: " + line);
    }

    /// <summary>
    /// Gives false for an unknown first word or an argument a case does not take. Do turns that
    /// false into "cannot read".
    /// </summary>
    static bool Run(string[] w)
    {
        // Reads an optional repeat count at word index at and defaults to 1. "frames" runs one
        // frame and "frames 30" runs thirty. A zero or negative count runs none.
        int Count(int at) => w.Length > at ? int.Parse(w[at]) : 1;
        switch (w[0])
        {
            case "frames":
                Frames(Count(1));
                return true;
            case "key":
                var key = Enum.Parse<KeyCode>(w[1]);
                Input.SetKey(key, true);
                // The key stays held through every one of the Count(2) frames and is released only
                // after the last, so the frame after this command sees it up. For example, "key
                // Space 3" holds Space for three frames.
                Frames(Count(2));
                Input.SetKey(key, false);
                return true;
            case "drag":
                // InvariantCulture makes "0.5" parse the same whatever the machine's locale is.
                var delta = new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
                // Every frame of the drag sees the same Moved delta. "drag 10 0 5" gives five
                // frames with delta (10, 0), then one frame with an Ended touch, and then no touch
                // at all.
                Input.SetTouch(new Touch { phase = TouchPhase.Moved, deltaPosition = delta });
                Frames(Count(3));
                Input.SetTouch(new Touch { phase = TouchPhase.Ended });
                Frames(1);
                Input.SetTouch(null);
                return true;
            case "tap":
                return Tap(w[1], w.Length > 2 ? w[2] : null);
            // The guard also rejects "ad" followed by any other word, which falls out of the
            // switch to false. With no second word, reading w[1] throws, and the line is reported
            // as unreadable.
            case "ad" when w[1] == "watched" || w[1] == "skipped":
                // When no ad is open, CloseAd in the TGSDK class returns without doing anything,
                // yet the command still counts as read.
                TGSDK.CloseAd(w[1] == "watched");
                return true;
            case "contact":
                return Contact(w[1], w[2], w[3]);
            case "resume":
                // Sends OnApplicationPause with false to the Manager object, as the platform does
                // when the app comes back to the foreground.
                GameObject.Find("Manager").SendMessage("OnApplicationPause", false);
                return true;
            case "show":
                Show();
                return true;
        }
        return false;
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    /// <summary>
    /// A name that is not in Buttons gives false, which prints "cannot read". A known button whose
    /// path Find cannot reach prints a note but counts as read.
    /// </summary>
    static bool Tap(string button, string arg)
    {
        if (!Buttons.ContainsKey(button)) return false;
        if (GameObject.Find(Buttons[button]) == null)
        {
            Console.WriteLine(button + " is not on screen");
            return true;
        }
        // Manager, GuangGaoManager and SkinManager all sit on the one Manager object that
        // BuildScene makes.
        var canvas = GameObject.Find("Manager");
        var manager = canvas.GetComponent<Manager>();
        var ads = canvas.GetComponent<GuangGaoManager>();
        var skins = canvas.GetComponent<SkinManager>();
        switch (button)
        {
            // The start button is pressed through StartButton's own pointer handler, with an empty
            // event.
            case "start": GameObject.Find(Buttons[button]).GetComponent<StartButton>().OnPointerDown(new PointerEventData()); break;
            case "vibration": manager.TaptipButtonFunction(); break;
            // "tap hole" without an index passes null to int.Parse. That throws an
            // ArgumentNullException, which is an ArgumentException, so Do prints "cannot read".
            case "hole": skins.ChooseHoleSkin(int.Parse(arg)); break;
            case "ball": skins.ChooseBallSkin(int.Parse(arg)); break;
            // Any argument other than ball or hole falls to default and is reported as unreadable.
            // The skin panel gets true for ball and false for hole.
            case "skins" when arg == "ball" || arg == "hole": skins.ChangeShowedPanel(arg == "ball"); break;
            case "revive": ads.ShowGuangGao(); break;
            case "hp": manager.HpButtonFunction(); break;
            case "nothanks": manager.NoThanksButtonFunction(false); break;
            // "next" calls the same method as "nothanks" but with true, and it first checks that
            // WinPanel is on screen.
            case "next": manager.NoThanksButtonFunction(true); break;
            case "closebanner": ads.ColseBanner(); break;
            default: return false;
        }
        return true;
    }

    /// <summary>What physics would report: WHO touches the nearest active collider named or tagged WHAT.</summary>
    static bool Contact(string who, string what, string kind)
    {
        var self = GameObject.Find(who);
        // An unknown kind leaves message null, so the line is unreadable. So is a who that Find
        // cannot reach.
        var message = kind == "enter" ? "OnTriggerEnter" : kind == "exit" ? "OnTriggerExit" : kind == "hit" ? "OnCollisionEnter" : null;
        if (self == null || message == null) return false;
        // Among the enabled colliders not on who, those whose name or tag equals what are sorted
        // by distance from who. OrderBy is stable, so among equally near ones the first found
        // wins.
        var other = Object.FindObjectsOfType<Collider>()
            .Where(c => c.enabled && c.gameObject != self && (c.name == what || c.CompareTag(what)))
            .OrderBy(c => Vector3.Distance(c.transform.position, self.transform.position))
            .FirstOrDefault();
        if (other == null) Console.WriteLine("nothing named or tagged " + what);
        else self.SendMessage(message, kind == "hit" ? new Collision(other.gameObject) : other);
        return true;
    }

    static void Show()
    {
        // Joins the names from the root down, so the score label prints as
        // "Manager/GamePanel/Score".
        string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        // Line breaks become " / " so that each label stays on one output line. A null text prints
        // as empty.
        foreach (var text in Object.FindObjectsOfType<Text>()) Console.WriteLine($"{Path(text.transform)}: {text.text?.Replace("\n", " / ")}");
        foreach (var text in Object.FindObjectsOfType<TextMesh>()) Console.WriteLine($"{Path(text.transform)}: {text.text}");
        foreach (var image in Object.FindObjectsOfType<Image>()) Console.WriteLine($"{Path(image.transform)}: fill {image.fillAmount:0.00}");
        foreach (var name in new[] { "Ball", "Hole", "Map" }) Console.WriteLine($"{name} at {GameObject.Find(name).transform.position}");
        Console.WriteLine("Hole scale " + GameObject.Find("Hole").transform.localScale);
        Console.WriteLine("Background " + GameObject.Find("Main Camera").GetComponent<Camera>().backgroundColor);
    }

    /// <summary>Finds or makes each object along the path under parent, the last one placed at x, y, z.</summary>
    static GameObject At(Transform parent, string path, float x = 0, float y = 0, float z = 0)
    {
        // Each path segment is looked for among the current parent's children, and missing ones
        // are made and parented. With a null parent the first segment is always a new root,
        // because parent?.Find gives null, so At(null, ...) never reuses a root.
        GameObject made = null;
        foreach (var name in path.Split('/'))
        {
            var found = parent?.Find(name);
            made = found != null ? found.gameObject : new GameObject(name);
            if (found == null && parent != null) made.transform.SetParent(parent);
            parent = made.transform;
        }
        // Only the last object of the path is placed, and the position is local. Calling At again
        // on an existing path moves that object, as with BallPanel below.
        made.transform.localPosition = new Vector3(x, y, z);
        return made;
    }

    static Text Label(Transform parent, string path, string text)
    {
        var label = At(parent, path).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Solid(Transform parent, string path, string tag, float x, float y, float z)
    {
        var solid = At(parent, path, x, y, z);
        solid.tag = tag;
        solid.AddComponent<Collider>();
        return solid;
    }

    /// <summary>Scene 0 as the editor holds it. Prefabs wait under an inactive object, where nothing runs them.</summary>
    static void BuildScene()
    {
        // The inactive root holds every template that MapCtrl and DownCheck get.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        // The ground and every block share this one material until a renderer's material is read.
        var white = new Material { name = "White" };

        var canvas = new GameObject("Manager");
        canvas.AddComponent<Manager>();
        canvas.AddComponent<GuangGaoManager>();
        var skins = canvas.AddComponent<SkinManager>();
        // There are nine hole sprites and nine ball materials, Hole0 to Hole8 and Ball0 to Ball8,
        // matching the nine buttons per skin panel built below.
        skins.AllHoleSkins = Enumerable.Range(0, 9).Select(i => new Sprite { name = "Hole" + i }).ToArray();
        skins.AllBallSkins = Enumerable.Range(0, 9).Select(i => new Material { name = "Ball" + i }).ToArray();
        var c = canvas.transform;
        Label(c, "StartPanel/SetPanel/TapticButton/Text", "VIBRATION : ON");
        Label(c, "StartPanel/HP/Text", "0");
        At(c, "StartPanel/StartButton").AddComponent<StartButton>();
        // Label returns the Text, and the LanguageCtrl is added beside it on the same object. The
        // Text starts empty.
        var language = Label(c, "StartPanel/StartButton/Text", "").gameObject.AddComponent<LanguageCtrl>();
        language.Chinese = "点击开始";
        language.ChineseFontSize = 60;
        language.English = "TAP TO PLAY";
        language.EnglishFontSize = 50;
        Label(c, "GamePanel/Score", "0");
        At(c, "GamePanel/DistenceTip/Fill").AddComponent<Image>().fillAmount = 0;
        Label(c, "GamePanel/DistenceTip/NowLevel", "");
        Label(c, "GamePanel/DistenceTip/NextLevel", "");
        foreach (var tip in new[] { "StageTip", "BestTip", "ScoreTip" }) Label(c, "WinPanel/Tip/" + tip, "");
        Label(c, "DiePanel/Level_Continue", "");
        Label(c, "DiePanel/TimeGoBack/Number", "5");
        At(c, "DiePanel/TimeGoBack/FillBG/Fill").AddComponent<Image>();
        At(c, "DiePanel/RestartButtons/HPButton");
        // NoThanksButton starts inactive.
        At(c, "DiePanel/NoThanksButton").SetActive(false);
        // DieMask starts as fully transparent white, alpha 0.
        At(c, "DieMask").AddComponent<Image>().color = new Color(1, 1, 1, 0);
        foreach (var panel in new[] { "HolePanel", "BallPanel" })
        {
            for (int i = 0; i < 9; i++)
            {
                var button = $"SkinPanel/{panel}/Button{i}/";
                At(c, button + "Image").AddComponent<Image>();
                At(c, button + "Lock");
                At(c, button + "UnlockBG");
                // Only Button0 of each panel gets a Choose child.
                if (i == 0) At(c, button + "Choose");
            }
        }
        // This reuses the BallPanel made in the loop and moves it to local x 1080, the stub's
        // Screen.width, one screen to the right of HolePanel.
        At(c, "SkinPanel/BallPanel", 1080);
        Label(c, "SkinPanel/Title/SkinNumber/NumberText", "");
        At(c, "SkinPanel/Title/SkinNumber/Fill").AddComponent<Image>();
        At(c, "NewPlayerTip").AddComponent<NewPlayerTip>();
        At(c, "NewPlayerTip/Finger");
        // Places sixteen points on a circle of radius 200, 22.5 degrees apart. Pos0 is at (200,
        // 0), Pos4 at (0, 200) and Pos8 at (-200, 0).
        for (int i = 0; i < 16; i++) At(c, "NewPlayerTip/MovePos/Pos" + i, 200 * (float)Math.Cos(i * Math.PI / 8), 200 * (float)Math.Sin(i * Math.PI / 8));
        // These three panels are built active and switched off afterwards, so only StartPanel,
        // SkinPanel, DieMask and NewPlayerTip start active.
        foreach (var panel in new[] { "GamePanel", "WinPanel", "DiePanel" }) c.Find(panel).gameObject.SetActive(false);

        var map = new GameObject("Map");
        var mapCtrl = map.AddComponent<MapCtrl>();
        mapCtrl.Speed = 4;
        mapCtrl.PartNumber = 5;
        mapCtrl.AllPartsPrefab = Enumerable.Range(0, 47).Select(i =>
        {
            var part = At(prefabs.transform, "Part" + i);
            // The length cycles every four parts as 10, 12, 14, 16. Multiplication binds with the
            // modulo, so Part5 gets 10 + 1 * 2 = 12.
            At(part.transform, "Length").transform.localScale = new Vector3(1, 1, 10 + i % 4 * 2);
            for (int b = 0; b < 3; b++)
            {
                // The three blocks sit at local x and z of -2, 0 and 2, each at y 0.5 and tagged
                // Roadblock.
                var block = Solid(part.transform, "Block" + b, "Roadblock", b * 2 - 2, 0.5f, b * 2 - 2);
                block.AddComponent<MeshRenderer>().sharedMaterial = white;
                // Block 0 always gets IsColor true. Block 1 gets it only in even-numbered parts,
                // and block 2 has no ColorPiece.
                if (b < 2) block.AddComponent<ColorPiece>().IsColor = b == 0 || i % 2 == 0;
            }
            return part;
        }).ToArray();
        mapCtrl.FinishLinePrefab = Solid(prefabs.transform, "FinishLine", "FinishLine", 0, 0, 0);
        At(mapCtrl.FinishLinePrefab.transform, "Length").transform.localScale = new Vector3(1, 1, 2);
        mapCtrl.DistenceTipPrefab = At(prefabs.transform, "DistenceTip");
        mapCtrl.DistenceTipPrefab.AddComponent<TextMesh>();
        var m = map.transform;
        At(m, "LevelTip", 0, 0.5f, 0).AddComponent<TextMesh>();
        // The three ground pieces lie at z 0, 60 and 120.
        for (int i = 0; i < 3; i++) Solid(m, "Ground" + i, "Ground", 0, 0, i * 60).AddComponent<MeshRenderer>().sharedMaterial = white;
        // SpeedUp is untagged, so a contact finds it only by its name.
        Solid(m, "SpeedUp", "Untagged", 0, 0.5f, 12);
        var animated = Solid(m, "Gate", "TriggerAnim", 0, 0.5f, 16).AddComponent<DOTweenAnimation>();
        // With the default duration of 1, DOPlay moves the gate from local (0, 0.5, 16) down to
        // (0, -1, 16).
        animated.endValue = new Vector3(0, -1, 16);
        var falling = Solid(m, "Bridge", "TriggerRigidbody", 0, 0.5f, 18).AddComponent<TriggerRigidbody>();
        // The two planks sit at local x -1 and 1 under the bridge.
        falling.MoveObjects = new[] { At(m, "Bridge/Plank0", -1), At(m, "Bridge/Plank1", 1) };

        var ball = At(null, "Ball", 0, 0.5f, 0);
        ball.tag = "Ball";
        ball.AddComponent<BallCtrl>();
        ball.AddComponent<SphereCollider>();
        At(ball.transform, "MoveEffect").SetActive(false);
        At(ball.transform, "WinEffect").SetActive(false);
        for (int i = 0; i < 9; i++)
        {
            // The nine pieces form a 3 by 3 grid 0.2 apart. Piece0 is at (-0.2, -0.2), Piece4 at
            // (0, 0) and Piece8 at (0.2, 0.2).
            var piece = At(ball.transform, "Pieces/Piece" + i, (i % 3 - 1) * 0.2f, (i / 3 - 1) * 0.2f);
            piece.tag = "BallPiece";
            piece.AddComponent<MeshRenderer>().sharedMaterial = skins.AllBallSkins[0];
            // While their colliders stay disabled, Contact and Physics.OverlapSphere pass the
            // pieces over, and their kinematic bodies are left unmoved by Rigidbody.Step.
            piece.AddComponent<MeshCollider>().enabled = false;
            piece.AddComponent<Rigidbody>().isKinematic = true;
        }

        var hole = Solid(null, "Hole", "Player", 0, 0.43f, 5);
        hole.transform.localScale = new Vector3(2.5f, 0.1f, 2.5f);
        var holeCtrl = hole.AddComponent<HoleCtrl>();
        holeCtrl.Speed = 5;
        holeCtrl.MaxSpeed = 10;
        var body = hole.AddComponent<Rigidbody>();
        body.useGravity = false;
        // With the stub's fixed step, a drag of 3 scales the hole's velocity by 1 - 3/60 = 0.95
        // each frame. Gravity is off.
        body.drag = 3;
        At(hole.transform, "OutLine").AddComponent<SpriteRenderer>().sprite = skins.AllHoleSkins[0];
        At(hole.transform, "SuckEffect").SetActive(false);
        At(hole.transform, "AddScoreTipPos", 0, 10);

        var addScoreTip = At(prefabs.transform, "AddScoreTip");
        addScoreTip.AddComponent<TextMesh>();
        addScoreTip.SetActive(false);
        // DownCheck sits 3 below the origin at the hole's z of 5. It gets the inactive AddScoreTip
        // template.
        Solid(null, "DownCheck", "DownCheck", 0, -3, 5).AddComponent<DownCheck>().AddScoreTipPrefab = addScoreTip;
        // AddScoreTipList is an empty root object, named but given no component.
        new GameObject("AddScoreTipList");
        var camera = At(null, "Main Camera", 0, 8, -6);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraFollow>();
    }
}
