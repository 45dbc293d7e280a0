using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

public class RoundTests : GameTest
{
    [Fact]
    public void StartSetsUpAdsTrackingDataNotificationAndWaitingScreen()
    {
        Assert.Contains("init YOUR_APPSFLYER_DEV_KEY AppsFlyerTrackerCallbacks", AppsFlyer.Calls);
        Assert.Equal(new[] { "CreateBanner YOUR_BANNER_AD_UNIT_ID BottomCenter shown", "RequestInterstitialAd YOUR_INTERSTITIAL_AD_UNIT_ID" },
            MoPubAndroid.Calls.Skip(5));
        Assert.Equal(35, CarLevelItem.items.Length);
        Assert.Contains(CarInfoItem.items, i => i.Name == "Joule" && i.Country == 5);
        Assert.Contains("currentActivity.scheduleNotification(73800, Bumper Battle, Come back and bump them all into the sea!, True)", AndroidJavaObject.Calls);
        Assert.Equal(GameState.GameStateWaiting, GameManager.Instance.gameState);
        Assert.True(UI.waitingView.activeSelf);
        Assert.Single(Object.FindObjectsOfType<PlayerCar>());

        Restart(() => Application.platform = RuntimePlatform.IPhonePlayer);
        Assert.Empty(AndroidJavaObject.Calls);
        Assert.Equal(GameState.GameStateWaiting, GameManager.Instance.gameState);
    }

    [Fact]
    public void WaitingScreenShowsGradeSavesNameAndSkinOpensSettingsAndPlays()
    {
        Restart(() => PlayerPrefs.SetInt("playerCarLevel", 12));
        var box = UI.waitingView.transform.Find("levelBox").gameObject;
        Assert.Equal("Gold 4", Text(box, "grade"));
        Assert.Equal("grade icon 3", box.transform.Find("gradeIcon").GetComponent<Image>().sprite.name);

        Run("type name Bob", "click skinRight");
        Assert.Equal("Bob", PlayerPrefs.GetString("playerName"));
        Assert.Equal(2, PlayerPrefs.GetInt("palyerCarSkin", 0));
        var body = Car("player").transform.Find("CarModel").Find("Car_body").GetComponent<Renderer>();
        Assert.Equal("body 2", body.material.mainTexture.name);

        Run("click settings");
        Assert.True(UI.settingView.activeSelf);
        Run("click settingView", "click play", "wait 0.1");
        Assert.False(UI.settingView.activeSelf);
        Assert.Equal(GameState.GameStateReadying, GameManager.Instance.gameState);
    }

    [Fact]
    public void SkinWrapsAtBothEnds()
    {
        Run("click skinLeft");
        Assert.Equal(10, SaveManager.Instance.playerSkin);
        Run("click skinRight");
        Assert.Equal(1, SaveManager.Instance.playerSkin);
    }

    [Fact]
    public void ReadyingSaysReadyThenGoAndBringsInNamedAICars()
    {
        Run("click play", "wait 0.1");
        var ready = UI.readyingView;
        Assert.Equal("READY?", Text(ready, "readyText"));
        Run("wait 2.1");
        Assert.Equal("GO!", Text(ready, "readyText"));
        Assert.Equal(5, Object.FindObjectsOfType<AICar>().Length);
        Run("wait 0.5");
        Assert.Equal(1, ready.transform.Find("readyText").localScale.x, 3);
        Run("wait 0.5");
        Assert.Equal(GameState.GameStatePlaying, GameManager.Instance.gameState);

        var ai = Object.FindObjectsOfType<AICar>();
        Assert.Equal(5, ai.Select(c => c.userName).Distinct().Count());
        foreach (var car in ai)
        {
            Assert.Equal(car.carInfoItem.Name, car.nameGameObject.GetComponent<TextMesh>().text);
            Assert.Equal("flag " + car.carInfoItem.Country, car.conutryGameObject.GetComponent<SpriteRenderer>().sprite.name);
            var model = car.transform.Find("CarModel");
            Assert.Equal(model.Find("Car_body").GetComponent<Renderer>().material.mainTexture.name.Replace("body", "face"),
                model.Find("Car_Face").GetComponent<Renderer>().material.mainTexture.name);
        }
    }

    [Fact]
    public void PlayerDrivesAlongHeadingAndTurnsByDraggingWhileAIWanders()
    {
        Play();
        var player = Car("player");
        var ai = Car("1");
        var start = player.transform.position;
        var aiStart = ai.transform.position;
        Run("drag 10 10");
        Assert.Equal(45, player.transform.rotation.eulerAngles.y, 3);
        Run("wait 1");
        Near(start + Along(45, 7 * 1.02f), player.transform.position);
        Assert.NotEqual(aiStart, ai.transform.position);
        Assert.True(NavMesh.SamplePosition(ai.transform.position, out _, 1, NavMesh.AllAreas));
        Assert.Equal("kill: 0", Text(UI.scoreView, "score"));
    }

    [Fact]
    public void TailHitBoostsTheHitCarAndBouncesTheHitter()
    {
        Play();
        var player = Car("player");
        var ai = Car("1");
        float playerHeading = player.transform.rotation.eulerAngles.y;
        Run("hit player 1 tail");
        Near(Along(playerHeading, 6 * 1.5f), Velocity(ai));
        Near(Along(playerHeading + 180, 6 / 2f), Velocity(player));
        Assert.Equal("com.unity3d.player.UnityPlayer.currentActivity", AndroidJavaObject.Calls[^3]);
        Assert.Equal("vibrator.vibrate(100)", AndroidJavaObject.Calls[^1]);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Collision");

        // off Android the bump happens without the Android vibrator
        Application.platform = RuntimePlatform.IPhonePlayer;
        AndroidJavaObject.Calls.Clear();
        Run("hit player 1");
        Assert.Empty(AndroidJavaObject.Calls);
        Near(Along(ai.transform.rotation.eulerAngles.y, 6), Velocity(player));
    }

    [Fact]
    public void PlainHitPushesEachAlongTheOthersHeading()
    {
        Play();
        var player = Car("player");
        var ai = Car("1");
        float playerHeading = player.transform.rotation.eulerAngles.y;
        float aiHeading = ai.transform.rotation.eulerAngles.y;
        Run("hit player 1");
        Near(Along(aiHeading, 6), Velocity(player));
        Near(Along(playerHeading, 6), Velocity(ai));
        Run("wait 0.4");
        Near(Along(playerHeading, 7), Velocity(player));

        // a second bump before the first wears off keeps its whole push
        Run("hit player 1", "wait 0.2", "hit player 1", "wait 0.2");
        Near(Along(ai.transform.rotation.eulerAngles.y, 6), Velocity(player));
        Run("wait 0.2");
        Near(Along(playerHeading, 7), Velocity(player));
    }

    [Fact]
    public void NoVibrationWhenItIsOff()
    {
        Run("click settings", "click vibration", "click settingView");
        Play();
        Run("hit player 1", "fall player");
        Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Contains("vibrate"));
    }

    [Fact]
    public void FallenCarScoresItsLastBumperAndDiesInTheSea()
    {
        Play();
        var player = (PlayerCar)Car("player");
        var two = Car("2");
        Run("hit 1 2", "fall 2");
        Assert.Equal(1, Car("1").scoreNumber);
        Run("hit player 1", "fall 1");
        Assert.Equal(2, player.scoreNumber);
        Assert.Equal(1, player.killNumber);
        Assert.Equal(1 + 2 * 0.05f, player.GetComponent<Rigidbody>().mass, 3);
        Assert.Contains(", tip \"+2\"", host.Show());
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "DieOcean");
        Run("wait 1");
        Assert.Equal(0.7f, player.transform.localScale.x, 3);
        Assert.Equal("kill: 1", Text(UI.scoreView, "score"));
        Assert.True(two == null);
        Run("wait 1.1");
        Assert.False(player.killTipGameObject.activeSelf);
    }

    [Fact]
    public void PlayerKilledIsToldTheKillerRankAndFeelsIt()
    {
        Play();
        var killer = Car("3");
        Run("hit 3 player", "fall player", "wait 1.1");
        Assert.Equal("vibrator.vibrate(250)", AndroidJavaObject.Calls[^1]);
        Assert.Equal(GameState.GameStateResult, GameManager.Instance.gameState);
        Assert.Equal("Killed by " + killer.userName, Text(UI.resultView, "killer"));
        Assert.Equal("6", Text(UI.resultView, "rank"));
        Assert.Equal("0", Text(UI.resultView, "kills"));
        Assert.Equal(1, killer.scoreNumber);
    }

    [Fact]
    public void LavaLevelBurnsFallenCars()
    {
        Restart(() => PlayerPrefs.SetInt("scenesIndex", 1));
        Play();
        Run("fall 1");
        Assert.Contains("effects: DieMagma" + System.Environment.NewLine, host.Show());
    }

    [Fact]
    public void PlayerDrivingOffTheShrinkingMapFallsIntoTheSeaAndTheRoundEnds()
    {
        Play();
        var player = Car("player");
        Run("wait 4");
        Assert.True(player == null);
        Assert.Equal(GameState.GameStateResult, GameManager.Instance.gameState);
    }

    [Fact]
    public void MapShrinksToItsMinimumAndTheNavmeshFollowsThenStays()
    {
        Play();
        GameManager.Instance.mapScaleRate = 0.5f;
        var map = Object.FindObjectsOfType<LocalNavMeshBuilder>().Single();
        float before = map.transform.localScale.x;
        Run("wait 0.5");
        Assert.InRange(map.transform.localScale.x, before - 7.6f, before - 7.4f);
        Assert.False(NavMesh.SamplePosition(new Vector3(14, 0, 0), out _, 1, NavMesh.AllAreas));
        Run("wait 1.5");
        Assert.True(map.disableDynamicNavMesh);
        Assert.InRange(map.transform.localScale.x, 8.5f, 9);
        Assert.True(NavMesh.SamplePosition(new Vector3(4, 0, 0), out _, 1, NavMesh.AllAreas));
        Assert.False(NavMesh.SamplePosition(new Vector3(6, 0, 0), out _, 1, NavMesh.AllAreas));
    }

    [Fact]
    public void VictoryCrownsTheWinnerRaisesTheLevelAndShowsTheResult()
    {
        Play();
        Run("hit player 2", "fall 2");
        WinRound();
        var player = Car("player");
        Assert.Equal(GameState.GameStateVictory, GameManager.Instance.gameState);
        Assert.True(player.transform.Find("CarModel").Find("Car_Crown").gameObject.activeSelf);
        Assert.True(Object.FindObjectsOfType<ParticleSystem>().Single().isPlaying);
        Assert.Equal(2, PlayerPrefs.GetInt("playerCarLevel", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("scenesIndex", 0));

        Run("wait 3");
        Assert.Equal(GameState.GameStateResult, GameManager.Instance.gameState);
        Assert.Equal("1", Text(UI.resultView, "rank"));
        Assert.Equal("1", Text(UI.resultView, "kills"));
        Assert.Equal("", Text(UI.resultView, "killer"));

        Run("click continue", "wait 0.1");
        Assert.Equal(new[] { "ShowInterstitialAd YOUR_INTERSTITIAL_AD_UNIT_ID", "RequestInterstitialAd YOUR_INTERSTITIAL_AD_UNIT_ID" }, MoPubAndroid.Calls.Skip(7));
        Assert.Equal(GameState.GameStateWaiting, GameManager.Instance.gameState);
        Assert.Equal("Copper 4", Text(UI.waitingView.transform.Find("levelBox").gameObject, "grade"));
        Assert.Equal("Lava", Object.FindObjectsOfType<CarsController>().Single().name);
    }

    [Fact]
    public void NextLevelIsNeverTheLast()
    {
        for (int round = 0; round < 4; round++)
        {
            int last = SaveManager.Instance.scenesIndex;
            Play();
            Run("fall player", "wait 1.1");
            Assert.NotEqual(last, SaveManager.Instance.scenesIndex);
            Run("click continue", "wait 0.1");
        }
    }

    [Fact]
    public void GradeAnimatesOnlyWhenTheNewLevelIsAnUpgrade()
    {
        Restart(() => PlayerPrefs.SetInt("playerCarLevel", 5));
        Play();
        WinRound();
        Run("wait 3", "click continue", "wait 1.2");
        var box = UI.waitingView.transform.Find("levelBox");
        Assert.Equal("Silver 5", Text(box.gameObject, "grade"));
        Assert.InRange(box.localScale.x, 1.1f, 1.4f);
        Run("wait 0.5");
        Assert.Equal(1, box.localScale.x, 3);

        Play();
        WinRound();
        Run("wait 3", "click continue", "wait 1.2");
        Assert.Equal("Silver 4", Text(box.gameObject, "grade"));
        Assert.Equal(1, box.localScale.x, 3);
    }

    [Fact]
    public void LevelStaysAtTheTopGrade()
    {
        Restart(() => PlayerPrefs.SetInt("playerCarLevel", 35));
        Play();
        WinRound();
        Assert.Equal(GameState.GameStateVictory, GameManager.Instance.gameState);
        Assert.Equal(35, SaveManager.Instance.playerLevel);
    }

    [Fact]
    public void SettingsAreThereAtTheNextStart()
    {
        Run("type name Ann", "click skinRight", "click settings", "click vibration", "click settingView");
        Play();
        WinRound();
        Restart();
        Assert.Equal(2, SaveManager.Instance.playerSkin);
        Assert.Equal(2, SaveManager.Instance.playerLevel);
        Assert.Equal("Ann", SaveManager.Instance.playerName);
        Assert.True(SaveManager.Instance.disableShake);
        Assert.Equal(1, SaveManager.Instance.scenesIndex);
        Assert.Equal("Ann", UI.waitingView.transform.Find("name").GetComponent<InputField>().text);
        Assert.Equal("Lava", Object.FindObjectsOfType<CarsController>().Single().name);
    }

    [Fact]
    public void DebugVictoryWinsTheRoundAndDebugReloadRestartsTheLoop()
    {
        GameManager.Instance.DebugReload();
        Play();
        GameManager.Instance.DebugVictory();
        Run("wait 0.1");
        Assert.Equal(GameState.GameStateVictory, GameManager.Instance.gameState);
        Run("wait 3");
        Assert.Equal(2, SaveManager.Instance.playerLevel);
        Assert.Equal(GameState.GameStateResult, GameManager.Instance.gameState);
    }

    [Fact]
    public void BoundSensorsTellTheirAICarWhichLeftTheMap()
    {
        Play();
        var ai = Car("1");
        var sensor = ai.GetComponentInChildren<CarBounds>();
        var map = Object.FindObjectsOfType<LocalNavMeshBuilder>().Single().GetComponent<Collider>();
        var exits = (System.Collections.Generic.List<Transform>)typeof(AICar).GetField("exitBounds", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ai);
        sensor.gameObject.SendMessage("OnTriggerExit", map);
        Assert.Equal(new[] { sensor.transform }, exits);
        sensor.gameObject.SendMessage("OnTriggerEnter", map);
        Assert.Empty(exits);
    }
}
