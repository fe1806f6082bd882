/*
 * Plays the game through text commands passed to Example.Do and checks what they leave in the
 * scene, the UI texts and the saved PlayerPrefs. Commands include "tap", "key" with an optional
 * frame count, "drag", "contact A B enter/exit/hit", "frames n", "ad watched/skipped" and
 * "resume". GameTest resets the static engine, ad and save state in its constructor, and its
 * helpers find UI under the Manager object and track pieces under Map. Many tests seed PlayerPrefs
 * and then call Example.Start again, so the next load reads the seeded values. JobTests follow
 * player-visible features, and RuleTests pin down the numbers behind them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Together;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a new install: saves cleared, English, no ad open, scene 0 loaded anew.</summary>
public abstract class GameTest
{
    /// <summary>
    /// The order matters: LANG and the cleared saves must be in place before Example.Start, because
    /// the start tests show that both the language and the saved values are read at load.
    /// </summary>
    protected GameTest()
    {
        // One test switches to zh_CN, so every test sets English again before its texts are
        // compared with English strings.
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        PlayerPrefs.DeleteAll();
        // OpenAd and Banner are static and tests compare them with ad ids, so an ad opened in one
        // test must not carry over to the next.
        TGSDK.OpenAd = TGSDK.Banner = null;
        Example.Start();
    }

    /// <summary>
    /// Lines run in the given order, and each one completes before the next, so a "frames n" step
    /// sees the effects of the commands before it.
    /// </summary>
    protected static void Do(params string[] lines)
    {
        foreach (var line in lines) Example.Do(line);
    }

    /// <summary>
    /// Ui takes a path relative to Manager, while Shown needs the full path from the root and
    /// reports a path that GameObject.Find cannot resolve as not shown.
    /// </summary>
    protected static Transform Ui(string path) => GameObject.Find("Manager").transform.Find(path);
    protected static string Text(string path) => Ui(path).GetComponent<Text>().text;
    protected static bool Shown(string path) => GameObject.Find(path) != null;
    protected static Transform Map => GameObject.Find("Map").transform;
    /// <summary>
    /// Only children named Part… are kept, in sibling order, so the finish line, tips and ground
    /// are left out.
    /// </summary>
    protected static IEnumerable<string> PartNames() =>
        Enumerable.Range(0, Map.childCount).Select(i => Map.GetChild(i).name).Where(n => n.StartsWith("Part"));

    /// <summary>
    /// Smaller frame counts stop part-way through the death sequence: at 30 the die panel texts are
    /// not yet checked, and at 70 revive or hp can already be tapped.
    /// </summary>
    protected static void Lose(int frames = 181) => Do("tap start", "contact Ball Roadblock hit", $"frames {frames}");
}

public class JobTests : GameTest
{
    [Fact]
    public void StartButtonStartsTheStage()
    {
        Do("tap start", "frames 60");
        Assert.False(Shown("Manager/StartPanel"));
        Assert.True(Shown("Manager/GamePanel"));
        Assert.True(Shown("Ball/MoveEffect"));
        Assert.NotEqual(Vector3.zero, GameObject.Find("Ball/Pieces").transform.localEulerAngles);
        // The map moves toward the ball rather than the ball moving forward, and after 60 frames
        // it stands at z -4.
        Assert.Equal(-4, Map.position.z, 1e-3f);
        Assert.InRange(Ui("GamePanel/DistenceTip/Fill").GetComponent<Image>().fillAmount, 0.01f, 0.2f);
    }

    [Fact]
    public void StageOneIsBuiltFromItsFixedParts()
    {
        // Only pieces with a Length child are laid along the track, and stage 1 uses this fixed
        // list ending with the finish line.
        Assert.Equal(new[] { "Part45(Clone)", "Part6(Clone)", "Part10(Clone)", "Part17(Clone)", "Part19(Clone)", "FinishLine(Clone)" },
            Enumerable.Range(0, Map.childCount).Select(i => Map.GetChild(i)).Where(t => t.Find("Length") != null).Select(t => t.name));
        var parts = PartNames().Append("FinishLine(Clone)").Select(n => Map.Find(n)).ToList();
        float Half(Transform part) => part.Find("Length").localScale.z / 2;
        // Pieces sit end to end. The first centre is at 20 plus half its length, and each later
        // centre is the previous centre plus both half-lengths: with lengths 10 and 6 the centres
        // are 25 and 25+5+3=33.
        Assert.Equal(20 + Half(parts[0]), parts[0].position.z, 1e-3f);
        for (int i = 1; i < parts.Count; i++) Assert.Equal(parts[i - 1].position.z + Half(parts[i - 1]) + Half(parts[i]), parts[i].position.z, 1e-3f);
        // The distance tips are compared in sibling order with the 25, 50 and 75 percent marks.
        var tips = Enumerable.Range(0, Map.childCount).Select(i => Map.GetChild(i)).Where(t => t.name == "DistenceTip(Clone)").ToList();
        var distance = parts[^1].position.z - Map.Find("LevelTip").position.z;
        for (int i = 0; i < 3; i++)
        {
            Assert.EndsWith($" {(i + 1) * 25}%", tips[i].GetComponent<TextMesh>().text);
            // With a distance of 200, tips 0, 1 and 2 must sit at z 50, 100 and 150, within 0.05.
            Assert.Equal(distance * (i + 1) / 4, tips[i].position.z, 0.05f);
        }
        Assert.Equal("- - - - - - Stage 1- - - - - -", Map.Find("LevelTip").GetComponent<TextMesh>().text);
        Assert.Equal("1", Text("GamePanel/DistenceTip/NowLevel"));
        Assert.Equal("2", Text("GamePanel/DistenceTip/NextLevel"));
        // A colour theme is saved when stage 1 loads, and the win test shows that a won stage
        // removes it again.
        Assert.True(PlayerPrefs.HasKey("ColorID"));
    }

    [Fact]
    public void TheHoleFollowsKeysAndDragsAndGrowsForFiveSeconds()
    {
        var hole = GameObject.Find("Hole").transform;
        // Holding RightArrow for 30 frames moves the hole 2.5 units in x, and UpArrow does the
        // same in z.
        Do("tap start", "key RightArrow 30");
        Assert.Equal(2.5f, hole.position.x, 1e-3f);
        Do("key UpArrow 30");
        Assert.Equal(7.5f, hole.position.z, 1e-3f);
        // After the drag ends, the hole keeps drifting the same way, more than 0.5 units over the
        // next 30 frames.
        Do("drag -10 0 6");
        var lifted = hole.position.x;
        Assert.InRange(lifted, -2.8f, -2.4f);
        Do("frames 30");
        Assert.True(hole.position.x < lifted - 0.5f);
        // Space grows the hole from scale 2.5 to 3.5 with the suck effect. After 380 frames in all
        // it is back at 2.5 and the effect is gone.
        Do("key Space", "frames 60");
        Assert.Equal(3.5f, hole.localScale.x, 1e-3f);
        Assert.True(Shown("Hole/SuckEffect"));
        Do("frames 320");
        Assert.Equal(2.5f, hole.localScale.x, 1e-3f);
        Assert.False(Shown("Hole/SuckEffect"));
    }

    [Fact]
    public void ABlockEnteringTheHoleIsPulledInOnLayerNine()
    {
        Do("tap start", "contact Hole Roadblock enter");
        // Single also checks that exactly one body has mass 1000: the block pulled in by the hole.
        var block = Object.FindObjectsOfType<Rigidbody>().Single(b => b.mass == 1000).transform;
        Assert.Same(Map, block.parent);
        // Entering the hole puts the block on layer 9 under Map. Leaving it puts the block on
        // layer 11, and within 10 frames it has moved more than 2 units closer to the hole.
        Assert.Equal(9, block.gameObject.layer);
        var before = Vector3.Distance(block.position, GameObject.Find("Hole").transform.position);
        Do("frames 10");
        Assert.True(Vector3.Distance(block.position, GameObject.Find("Hole").transform.position) < before - 2);
        Do("contact Hole Roadblock exit");
        Assert.Equal(11, block.gameObject.layer);
    }

    [Fact]
    public void ABlockFallingThroughScoresWithATip()
    {
        // The saved score is set before a new Start, so the score label shows 7 from the first
        // frame.
        PlayerPrefs.SetInt("Score", 7);
        Example.Start();
        Assert.Equal("7", Text("GamePanel/Score"));
        int Blocks() => Object.FindObjectsOfType<Transform>().Count(t => t.name == "Block0");
        var before = Blocks();
        Do("tap start");
        while (Time.frameCount % 3 != 0) Do("frames 1");
        Do("contact DownCheck Block0 enter", "frames 6");
        // Block0 is worth 2 points (7 to 9). The label swells, and a "+2" tip appears under
        // AddScoreTipList. After 180 more frames both the block and the tip are destroyed.
        Assert.Equal("9", Text("GamePanel/Score"));
        Assert.True(Ui("GamePanel/Score").localScale.x > 1);
        Assert.Equal("+2", Object.FindObjectsOfType<TextMesh>().Single(t => t.transform.parent.name == "AddScoreTipList").text);
        Do("frames 180");
        Assert.Equal(before - 1, Blocks());
        Assert.DoesNotContain(Object.FindObjectsOfType<TextMesh>(), t => t.transform.parent.name == "AddScoreTipList");
    }

    [Fact]
    public void TrackTriggersSpeedUpAnimateAndDrop()
    {
        Do("tap start", "contact Ball SpeedUp enter");
        // SpeedUp sets the map speed to 8. TriggerAnim moves the gate to local (0,-1,16) within 70
        // frames, and TriggerRigidbody gives the bridge planks Rigidbodies so they fall below y 0.
        Assert.Equal(8, Map.GetComponent<MapCtrl>().Speed);
        Do("contact Ball TriggerAnim enter", "contact Ball TriggerRigidbody enter", "frames 70");
        Assert.Equal(new Vector3(0, -1, 16), Map.Find("Gate").localPosition);
        foreach (var plank in new[] { "Plank0", "Plank1" })
        {
            Assert.NotNull(Map.Find("Bridge/" + plank).GetComponent<Rigidbody>());
            Assert.True(Map.Find("Bridge/" + plank).position.y < 0);
        }
    }

    [Fact]
    public void CrossingTheFinishLineWinsTheStage()
    {
        Do("tap start", "contact DownCheck Block0 enter", "contact Ball FinishLine exit", "frames 60");
        // Winning stage 1 saves LevelID 2 and the OldPart keys, and deletes PartOrder0 and ColorID
        // so the next stage draws its parts and colour anew. It also unlocks Hole_1, the skin
        // listed for stage 2 in the unlock table.
        Assert.Equal(2, PlayerPrefs.GetInt("LevelID"));
        Assert.True(PlayerPrefs.HasKey("OldPart4"));
        Assert.False(PlayerPrefs.HasKey("PartOrder0") || PlayerPrefs.HasKey("ColorID"));
        Assert.True(PlayerPrefs.HasKey("Unlock_Hole_1"));
        Assert.Equal(2, PlayerPrefs.GetInt("Score"));
        Assert.Equal(2, PlayerPrefs.GetInt("BestScore"));
        Assert.True(Shown("Manager/WinPanel") && Shown("Ball/WinEffect"));
        Assert.Equal(new[] { "STAGE 1", "BEST: 2", "2" }, new[] { "StageTip", "BestTip", "ScoreTip" }.Select(t => Text("WinPanel/Tip/" + t)));
        // The ball is moved to z 8 on the win, and "tap next" loads stage 2 with the score kept.
        Assert.Equal(8, GameObject.Find("Ball").transform.position.z, 1e-3f);
        Do("tap next", "frames 2");
        Assert.Equal("2", Text("GamePanel/DistenceTip/NowLevel"));
        Assert.Equal("2", Text("GamePanel/Score"));
        // A win followed by next leaves ChaPingAddUp at 2, while losing and tapping no thanks
        // leaves it at 1. The interstitial tests show that the count reaching 3 opens an ad.
        Assert.Equal(2, PlayerPrefs.GetInt("ChaPingAddUp"));
    }

    [Fact]
    public void HittingABlockLosesAndCountsDownToAReload()
    {
        Lose(30);
        // 30 frames after the hit the ball pieces are no longer kinematic, the move effect and
        // score are hidden, and the DieMask is mid-fade.
        Assert.False(GameObject.Find("Ball/Pieces/Piece0").GetComponent<Rigidbody>().isKinematic);
        Assert.False(Shown("Ball/MoveEffect") || Shown("Manager/GamePanel/Score"));
        Assert.InRange(Ui("DieMask").GetComponent<Image>().color.a, 0.01f, 0.99f);
        Do("frames 35");
        Assert.Equal("STAGE 1\nCONTINUE?", Text("DiePanel/Level_Continue"));
        // The countdown starts at 5 with no-thanks hidden. 120 frames later it reads 3, and the
        // fill scale is about 3/5 = 0.6. Once it runs out, the start scene loads and the count is
        // 1.
        Assert.Equal("5", Text("DiePanel/TimeGoBack/Number"));
        Assert.False(Shown("Manager/DiePanel/NoThanksButton"));
        Do("frames 120");
        Assert.Equal("3", Text("DiePanel/TimeGoBack/Number"));
        Assert.InRange(Ui("DiePanel/TimeGoBack/FillBG/Fill").localScale.x, 0.55f, 0.65f);
        Assert.True(Shown("Manager/DiePanel/NoThanksButton"));
        Do("frames 180");
        Assert.True(Shown("Manager/StartPanel"));
        Assert.Equal(1, PlayerPrefs.GetInt("ChaPingAddUp"));
    }

    [Fact]
    public void TheRewardedAdRevivesOnlyWhenWatched()
    {
        var ball = GameObject.Find("Ball").transform;
        // Near counts roadblocks within 5 units of the ball. Holding LeftArrow for 300 frames
        // makes sure there is at least one, so the later 0 shows that revive removed them.
        int Near() => Object.FindObjectsOfType<Collider>().Count(c => c.CompareTag("Roadblock") && Vector3.Distance(c.transform.position, ball.position) <= 5);
        Do("tap start", "key LeftArrow 300");
        Assert.True(Near() > 0);
        Do("contact Ball Roadblock hit", "frames 70", "tap revive", "frames 400");
        // Tapping revive only opens the reward ad. The die panel stays up, even 400 frames later,
        // until "ad watched" arrives.
        Assert.Equal("YOUR_REWARD_SCENE_ID", TGSDK.OpenAd);
        Assert.True(Shown("Manager/DiePanel"));
        Do("ad watched", "frames 1");
        Assert.False(Shown("Manager/DiePanel"));
        Assert.True(Manager._Manager.IsStart && Shown("Manager/GamePanel/Score"));
        // Reviving makes the pieces kinematic again and puts the hole back at (0, 0.43, 5).
        Assert.True(GameObject.Find("Ball/Pieces/Piece0").GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(new Vector3(0, 0.43f, 5), GameObject.Find("Hole").transform.position);
        Assert.Equal(0, Near());
        PlayerPrefs.SetInt("Score", 4);
        // A skipped reward ad does not revive: the stage reloads and the saved score is deleted.
        Do("contact Ball Roadblock hit", "frames 70", "tap revive", "ad skipped", "frames 2");
        Assert.True(Shown("Manager/StartPanel"));
        Assert.False(PlayerPrefs.HasKey("Score"));
    }

    [Fact]
    public void SpendingALifeRevives()
    {
        // A fresh save starts with 1 life. Tapping hp spends it and resumes play, and 60 frames
        // later the map is at z -4, as after a fresh start.
        Assert.Equal("1", Text("StartPanel/HP/Text"));
        Lose(70);
        Do("tap hp", "frames 60");
        Assert.Equal("0", Text("StartPanel/HP/Text"));
        Assert.False(Shown("Manager/DiePanel"));
        Assert.Equal(-4, Map.position.z, 1e-3f);
        Example.Start();
        Assert.Equal("0", Text("StartPanel/HP/Text"));
        Lose(70);
        // With 0 lives tapping hp changes nothing and the die panel stays up.
        Do("tap hp");
        Assert.Equal("0", Text("StartPanel/HP/Text"));
        Assert.True(Shown("Manager/DiePanel"));
    }

    [Fact]
    public void NoThanksDropsTheScoreAndReloads()
    {
        PlayerPrefs.SetInt("Score", 5);
        Example.Start();
        Lose();
        // No thanks deletes the score, adds 1 to ChaPingAddUp and opens no ad while the count is
        // below 3.
        Do("tap nothanks", "frames 2");
        Assert.False(PlayerPrefs.HasKey("Score"));
        Assert.Equal(1, PlayerPrefs.GetInt("ChaPingAddUp"));
        Assert.Null(TGSDK.OpenAd);
        Assert.True(Shown("Manager/StartPanel"));
    }

    [Fact]
    public void TheThirdCountShowsAnInterstitial()
    {
        // From a count of 2, one more loss makes 3. That opens the interstitial and resets the
        // count to 0, and skipping the ad adds nothing.
        PlayerPrefs.SetInt("ChaPingAddUp", 2);
        Example.Start();
        Lose();
        Do("tap nothanks");
        Assert.Equal("YOUR_INTERSTITIAL_SCENE_ID", TGSDK.OpenAd);
        Assert.Equal(0, PlayerPrefs.GetInt("ChaPingAddUp"));
        Do("frames 2", "ad skipped", "frames 2");
        Assert.Equal(0, PlayerPrefs.GetInt("ChaPingAddUp"));
    }

    [Fact]
    public void TheBannerShowsAtStartUnlessNoAdsAndCloses()
    {
        // The banner opens on load. Closing it clears the banner, and with NoAds set to 1 the next
        // load opens none.
        Assert.Equal("YOUR_BANNER_SCENE_ID", TGSDK.Banner);
        Do("tap closebanner");
        Assert.Null(TGSDK.Banner);
        PlayerPrefs.SetInt("NoAds", 1);
        Example.Start();
        Assert.Null(TGSDK.Banner);
    }

    [Fact]
    public void TheVibrationSettingTogglesAndIsRestored()
    {
        // The setting survives a reload. Tiptic 1 reads ON, and the Chinese test shows Tiptic 2
        // reading as off.
        Do("tap vibration");
        Assert.Equal("VIBRATION : OFF", Text("StartPanel/SetPanel/TapticButton/Text"));
        Example.Start();
        Assert.Equal("VIBRATION : OFF", Text("StartPanel/SetPanel/TapticButton/Text"));
        Do("tap vibration");
        Assert.Equal("VIBRATION : ON", Text("StartPanel/SetPanel/TapticButton/Text"));
        Assert.Equal(1, PlayerPrefs.GetInt("Tiptic"));
    }

    [Fact]
    public void ASimplifiedChineseSystemGetsTheChineseTexts()
    {
        Assert.Equal("TAP TO PLAY", Text("StartPanel/StartButton/Text"));
        // Only LANG changes before Start, and the start button, vibration label, stage tip and die
        // panel all switch to Chinese, with the play text at font size 60.
        Environment.SetEnvironmentVariable("LANG", "zh_CN.UTF-8");
        PlayerPrefs.SetInt("Tiptic", 2);
        Example.Start();
        var play = Ui("StartPanel/StartButton/Text").GetComponent<Text>();
        Assert.Equal(("点击开始", 60), (play.text, play.fontSize));
        Assert.Equal("震动 : 关", Text("StartPanel/SetPanel/TapticButton/Text"));
        Assert.Equal("- - - - - - 关卡 1- - - - - -", Map.Find("LevelTip").GetComponent<TextMesh>().text);
        Lose(70);
        Assert.Equal("关卡 1\n继续游戏？", Text("DiePanel/Level_Continue"));
    }

    [Fact]
    public void SkinsUnlockWithStagesAndCanBeChosen()
    {
        PlayerPrefs.SetInt("LevelID", 6);
        Example.Start();
        // At LevelID 6 the counter reads 5 of 18, and the fill matches 5/18. Hole 2 is unlocked,
        // since the unlock table lists it at stage 4, and hole 3 is locked, since it is listed at
        // stage 10.
        Assert.Equal("5/18", Text("SkinPanel/Title/SkinNumber/NumberText"));
        Assert.Equal(5f / 18, Ui("SkinPanel/Title/SkinNumber/Fill").GetComponent<Image>().fillAmount, 1e-3f);
        Assert.False(Shown("Manager/SkinPanel/HolePanel/Button2/Lock"));
        Assert.True(Shown("Manager/SkinPanel/HolePanel/Button3/Lock"));
        // Tapping the locked hole 3 does not replace hole 2, which is still chosen after a reload.
        Do("tap hole 2", "tap ball 1", "tap hole 3");
        Assert.Equal("Ball1", GameObject.Find("Ball/Pieces/Piece8").GetComponent<MeshRenderer>().material.name);
        Example.Start();
        Assert.Equal("Hole2", GameObject.Find("Hole/OutLine").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Ball1", GameObject.Find("Ball/Pieces/Piece0").GetComponent<MeshRenderer>().material.name);
        Assert.NotNull(Ui("SkinPanel/HolePanel/Button2/Choose"));
        // The skins tab slides the panels, and after 40 frames BallPanel sits at x 0 and HolePanel
        // at -1080.
        Do("tap skins ball", "frames 40");
        Assert.Equal(0, Ui("SkinPanel/BallPanel").localPosition.x, 1e-3f);
        Assert.Equal(-1080, Ui("SkinPanel/HolePanel").localPosition.x, 1e-3f);
    }

    [Fact]
    public void TheTipFingerCirclesThroughItsSixteenPoints()
    {
        var tip = Ui("NewPlayerTip");
        var points = Enumerable.Range(0, 16).Select(i => tip.Find("MovePos").GetChild(i).localPosition).ToList();
        var visited = new List<int>();
        for (int frame = 0; frame < 330; frame++)
        {
            Do("frames 1");
            int at = points.FindIndex(p => Vector3.Distance(p, tip.Find("Finger").localPosition) < 0.5f);
            // A point is added only when it differs from the last one, so visited records the
            // order of stops. The expected 1 to 15, then 0, 1, 2 shows the finger looping back.
            if (at >= 0 && (visited.Count == 0 || visited[^1] != at)) visited.Add(at);
        }
        Assert.Equal(Enumerable.Range(1, 15).Concat(new[] { 0, 1, 2 }), visited);
    }

    [Fact]
    public void TheCKeyClearsTheSave()
    {
        Assert.True(PlayerPrefs.HasKey("HP") && PlayerPrefs.HasKey("LevelID"));
        Do("key C");
        // A fresh load saves HP and LevelID, and the C key deletes both.
        Assert.False(PlayerPrefs.HasKey("HP") || PlayerPrefs.HasKey("LevelID"));
    }

    [Fact]
    public void TenjinConnectsAtStartAndOnResume()
    {
        var output = new StringWriter();
        var console = Console.Out;
        // The constructor's own Start ran before the capture, so only this Start and the resume
        // are counted, giving 2 connects.
        Console.SetOut(output);
        try
        {
            Example.Start();
            Do("resume");
        }
        finally
        {
            // Restoring the console in finally keeps later tests writing to the real output even
            // if a step throws.
            Console.SetOut(console);
        }
        Assert.Equal(2, Regex.Matches(output.ToString(), "Tenjin: Connect").Count);
    }
}

public class RuleTests : GameTest
{
    [Fact]
    public void LaterStagesDrawNewPartsAndRebuildThemOnARetry()
    {
        PlayerPrefs.SetInt("LevelID", 5);
        // OldPart0 to OldPart4 hold parts 0 to 4, which are left out of the draw.
        for (int i = 0; i < 5; i++) PlayerPrefs.SetInt("OldPart" + i, i);
        Example.Start();
        var order = Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("PartOrder" + i)).ToList();
        // The pool without parts 0 to 4, less its last 20 entries below stage 10.
        Assert.All(order, id => Assert.InRange(id, 5, 26));
        Assert.Equal(order.Select(id => $"Part{id}(Clone)"), PartNames());
        // The second Start rebuilds the saved PartOrder rather than drawing again.
        Example.Start();
        Assert.Equal(order.Select(id => $"Part{id}(Clone)"), PartNames());
    }

    [Fact]
    public void EveryTenStagesAddAPartUpToFour()
    {
        // Stage 10 has 5 pieces, and stages 11, 21, 31 and 41 have 6 to 9. Clearing the saves
        // before each stage keeps an earlier PartOrder from being reused.
        foreach (var (stage, parts) in new[] { (10, 5), (11, 6), (21, 7), (31, 8), (41, 9) })
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("LevelID", stage);
            Example.Start();
            Assert.Equal(parts, PartNames().Count());
        }
    }

    [Fact]
    public void ASavedColourThemePaintsGroundBackgroundAndBlocks()
    {
        PlayerPrefs.SetInt("ColorID", 2);
        Example.Start();
        Color Paint(string path) => Map.Find(path).GetComponent<MeshRenderer>().material.color;
        // Theme 2 sets the camera background and the ground, and gives Block1 a different colour
        // in Part6 and in Part45, while Block2 stays white.
        Assert.Equal(new Color32(203, 106, 58, 255), GameObject.Find("Main Camera").GetComponent<Camera>().backgroundColor);
        Assert.Equal(new Color32(4, 4, 4, 255), Paint("Ground1"));
        Assert.Equal(new Color32(255, 37, 15, 255), Paint("Part6(Clone)/Block1"));
        Assert.Equal(new Color32(38, 38, 38, 255), Paint("Part45(Clone)/Block1"));
        Assert.Equal(Color.white, Paint("Part45(Clone)/Block2"));
    }

    [Fact]
    public void TheHoleStaysInItsLaneNarrowerWhenBig()
    {
        var hole = GameObject.Find("Hole").transform;
        Do("tap start", "key RightArrow 120");
        // The hole stops at x ±3.7, and after Space grows it the limit is 3.1, 0.6 units narrower.
        Assert.Equal(3.7f, hole.position.x, 1e-3f);
        Do("key LeftArrow 240");
        Assert.Equal(-3.7f, hole.position.x, 1e-3f);
        Do("key Space", "key RightArrow 240");
        Assert.Equal(3.1f, hole.position.x, 1e-3f);
    }

    [Fact]
    public void WhiteBlocksScoreOneAndOthersTwo()
    {
        Do("tap start", "contact DownCheck Block2 enter");
        // White Block2 adds 1 and Block1 adds 2, so the score goes from 0 to 1 to 3.
        Assert.Equal("1", Text("GamePanel/Score"));
        Do("contact DownCheck Block1 enter");
        Assert.Equal("3", Text("GamePanel/Score"));
    }

    [Fact]
    public void NoAdsHoldsBackTheInterstitialButTheCountStartsAgain()
    {
        PlayerPrefs.SetInt("ChaPingAddUp", 2);
        PlayerPrefs.SetInt("NoAds", 1);
        Example.Start();
        Lose();
        Do("tap nothanks");
        // NoAds stops the interstitial, but the count still resets to 0.
        Assert.Null(TGSDK.OpenAd);
        Assert.Equal(0, PlayerPrefs.GetInt("ChaPingAddUp"));
    }

    [Fact]
    public void TheBestScoreOnlyRises()
    {
        PlayerPrefs.SetInt("BestScore", 3);
        Example.Start();
        Do("tap start", "contact DownCheck Block0 enter", "contact Ball FinishLine exit");
        // A score of 2 leaves the best at 3. The next stage brings the score to 4, and the best
        // rises with it.
        Assert.Equal(3, PlayerPrefs.GetInt("BestScore"));
        Do("tap next", "frames 2", "tap start", "contact DownCheck Block0 enter", "contact Ball FinishLine exit");
        Assert.Equal(4, PlayerPrefs.GetInt("Score"));
        Assert.Equal(4, PlayerPrefs.GetInt("BestScore"));
    }

    [Fact]
    public void EachListedStageUnlocksItsSkinAndOthersNone()
    {
        var skins = GameObject.Find("Manager").GetComponent<SkinManager>();
        // Holes 1 to 8 unlock at the first eight stages and balls 1 to 8 at the second eight,
        // matched by position.
        var table = new[] { 2, 4, 10, 15, 20, 30, 40, 50 }.Select((stage, i) => (stage, "Hole_" + (i + 1)))
            .Concat(new[] { 6, 12, 18, 24, 32, 41, 48, 56 }.Select((stage, i) => (stage, "Ball_" + (i + 1))));
        foreach (var (stage, skin) in table)
        {
            // The saves are cleared before each stage, so each check sees only the key that
            // UnlockSkin wrote for that stage.
            PlayerPrefs.DeleteAll();
            skins.UnlockSkin(stage);
            Assert.True(PlayerPrefs.HasKey("Unlock_" + skin), $"stage {stage}");
        }
        PlayerPrefs.DeleteAll();
        // Stage 3 appears in neither list, and no hole or ball key is written.
        skins.UnlockSkin(3);
        Assert.DoesNotContain(Enumerable.Range(1, 8), i => PlayerPrefs.HasKey("Unlock_Hole_" + i) || PlayerPrefs.HasKey("Unlock_Ball_" + i));
    }
}
