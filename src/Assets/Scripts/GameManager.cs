/*
 * Runs an endless round cycle for a car game on Unity coroutines. Each round waits for the UI's
 * ready flag, starts the cars, and plays until the controller reports game over. It then records
 * the outcome and waits for the UI's continue flag before showing an interstitial ad and
 * restarting. The waiting phase rebuilds the level from the prefab at the saved scene index,
 * replacing placeholder transforms with AI and player cars wired to a new CarsController. Most
 * public methods forward UI input and queries to that controller, so they depend on a scene having
 * been built first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    [Header("关卡")]
    public GameObject[] levelScenes;
    [Header("ai车")]
    public GameObject aiCarPrefab;
    [Header("玩家车")]
    public GameObject playerCarPrefab;
    [Header("胜利相机")]
    public GameObject victoryCm;
    [Header("推送内容")]
    public string pushContent;

    [Header("地图每秒缩小的比例")]
    public float mapScaleRate = 0.01f;
    [Header("地图最小比例.基于初始比例")]
    public Vector3 mapMinScale = new Vector3(0.3f, 1, 0.3f);

    public static GameManager Instance { get; private set; }

    [HideInInspector]
    public GameState gameState;
    private GameObject scene;
    private CarsController carsController;
    /// <summary>
    /// Set in RoundEnding when the next level's entry has upgrade equal to 1, and consumed once in
    /// the following RoundWaiting after the new scene exists.
    /// </summary>
    private bool levelUP;

    void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        AdsManager.Instance.InitAds();
        CarInfoItem.LoadJson();
        CarLevelItem.LoadJson();
        AdsManager.Instance.RequestBanner();
        AdsManager.Instance.LoadInterstitialAd();
        Debug.Log("通知消息：");
        LocalNotificationManager._inst.SetNotificationMessage(pushContent, 20, 30, 0, true);
        StartCoroutine(GameLoop());
    }

    IEnumerator GameLoop()
    {
        yield return StartCoroutine(RoundWaiting());
        yield return StartCoroutine(RoundReadying());
        yield return StartCoroutine(RoundPlaying());
        yield return StartCoroutine(RoundEnding());
        yield return StartCoroutine(RoundResult());
        AdsManager.Instance.ShowInterstitialAd();
        // The cycle repeats by starting a fresh GameLoop coroutine, which lets the current one
        // finish rather than looping inside it.
        StartCoroutine(GameLoop());
    }

    IEnumerator RoundWaiting()
    {
        // Both flags are cleared first so a press left over from the previous round cannot skip
        // the ready or result wait.
        UIManager.Instance.hasContinue = false;
        UIManager.Instance.hasReady = false;
        // Entering the waiting state builds the new scene through UpdateGameState, so the level-up
        // UI appears over the fresh level.
        UpdateGameState(GameState.GameStateWaiting);
        if (levelUP == true)
        {
            UIManager.Instance.LevelUP();
            levelUP = false;
        }
        while (UIManager.Instance.hasReady == false)
        {
            yield return null;
        }
    }

    IEnumerator RoundReadying()
    {
        UpdateGameState(GameState.GameStateReadying);
        carsController.GameBegin();
        yield return new WaitForSeconds(3);
    }

    IEnumerator RoundPlaying()
    {
        UpdateGameState(GameState.GameStatePlaying);
        while (carsController.GameOver() == false)
        {
            yield return null;
        }
    }

    IEnumerator RoundEnding()
    {
        // Rerolls until the index differs from the saved one: with three scenes and index 1 saved,
        // only 0 or 2 can be stored for the next round.
        int nextIndex = 0;
        do
        {
            nextIndex = Random.Range(0, levelScenes.Length);
        } while (nextIndex == SaveManager.Instance.scenesIndex);
        SaveManager.Instance.SaveScenesIndex(nextIndex);

        if (carsController.Victory())
        {
            int oldLevel = SaveManager.Instance.playerLevel;
            int nextLevel = SaveManager.Instance.playerLevel + 1;
            var nextItem = CarLevelItem.GetCarLevel(nextLevel);
            // When no entry exists for the next level, the saved player level is left unchanged.
            if (nextItem != null)
            {
                levelUP = nextItem.upgrade == 1;
                SaveManager.Instance.SavePlayerLevel(nextLevel);
            }
            victoryCm.SetActive(true);
            UpdateGameState(GameState.GameStateVictory);
            yield return new WaitForSeconds(3);
        }
        else
        {
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator RoundResult()
    {
        UpdateGameState(GameState.GameStateResult);
        victoryCm.SetActive(false);
        while (UIManager.Instance.hasContinue == false)
        {
            yield return null;
        }
    }

    private void UpdateGameState(GameState state)
    {
        gameState = state;
        switch (state)
        {
            case GameState.GameStateWaiting:
                {
                    // Only the waiting state has a side effect here; every state is still
                    // forwarded to UIManager below.
                    CreateScene();
                }
                break;
        }

        UIManager.Instance.UpdateGameState(state);
    }

    private void CreateScene()
    {
        if (scene != null)
        {
            Destroy(scene);
        }
        var p = levelScenes[SaveManager.Instance.scenesIndex];
        scene = Instantiate(p);
        scene.transform.localPosition = Vector3.zero;
        Transform tfmAiPos = scene.transform.Find("AiCars");

        // A new controller is created for every scene, so all car references point at the current
        // level only.
        carsController = scene.AddComponent<CarsController>();
        //车辆去重，因为车的Transform是直接放在场景的，所以需要全部替换为项目里的car的Transform
        var carsPosList = new List<Transform>();
        var carInfoItems = new List<CarInfoItem>();
        // childCount is cached because each AI car is instantiated under the same parent; new
        // children are appended after the placeholders, so indices below length still reach only
        // the original placeholders.
        for (int i = 0, length = tfmAiPos.childCount; i < length; i++)
        {
            var carPos = tfmAiPos.GetChild(i);
            var aiCarObj = Instantiate(aiCarPrefab, tfmAiPos);
            aiCarObj.SetActive(false);
            aiCarObj.transform.localPosition = carPos.localPosition;
            AICar aiCar = aiCarObj.GetComponent<AICar>();
            aiCar.carsController = carsController;
            // The shared list makes each AI car in a scene get a different CarInfoItem.
            aiCar.carInfoItem = GetCarInfo(carInfoItems);
            carsController.cars.Add(aiCarObj);
            carsPosList.Add(carPos);
        }

        // Placeholders are destroyed only after the loop so child indices stay stable while
        // iterating.
        foreach (var item in carsPosList)
        {
            Destroy(item.gameObject);
        }

        Transform playerCarPos = scene.transform.Find("PlayerTemp");
        var playerCarObj = Instantiate(playerCarPrefab, scene.transform);
        PlayerCar playerCar = playerCarObj.GetComponent<PlayerCar>();
        playerCar.carsController = carsController;
        playerCarObj.transform.localPosition = playerCarPos.localPosition;
        Destroy(playerCarPos.gameObject);
        carsController.cars.Add(playerCarObj);
        carsController.playerCar = playerCarObj;

        carsController.mapBox = scene.transform.Find("Map").gameObject;
    }

    // 随机获取车辆信息
    CarInfoItem GetCarInfo(List<CarInfoItem> usedInfo)
    {
        CarInfoItem carInfoItem = null;
        do
        {
            // Draws at random until an unused entry comes up, which needs CarInfoItem.items to
            // hold at least as many distinct entries as there are AI placeholders.
            carInfoItem = CarInfoItem.items[Random.Range(0, CarInfoItem.items.Length)];
        } while (usedInfo.Contains(carInfoItem) == true);
        usedInfo.Add(carInfoItem);
        return carInfoItem;
    }

    public void ChangePlayerCarSkin(bool next)
    {
        carsController.playerCar.GetComponent<PlayerCar>().ChangePlayerCarSkin(next);
    }

    public void RotatePlayerCar(Vector3 direction)
    {
        if (carsController.GameOver() == false)
        {
            carsController.playerCar.GetComponent<PlayerCar>().DoRotate(direction);
        }
    }

    public int GetKillNum()
    {
        return carsController.killCount;
    }

    public string GetKillerName()
    {
        return carsController.killerName;
    }

    public int getRank()
    {
        // A loss ranks the player one behind the cars still alive: with three cars alive the
        // result is 4.
        int liveCarCount = carsController.LiveCarCount();
        if (carsController.Victory())
        {
            return 1;
        }
        else
        {
            return liveCarCount + 1;
        }
    }

    public void RemoveAds()
    {
        // Purchases the "No_Ads" product through the PurchaseManager on this same GameObject.
        gameObject.GetComponent<PurchaseManager>().OnPurchaseClicked("No_Ads");
    }

    public void IAPRestore()
    {
        gameObject.GetComponent<PurchaseManager>().RestorePurchases();
    }

    public void DebugVictory()
    {
        carsController.DebugVictory();
    }

    public void DebugReload()
    {
        // Stopping every coroutine also ends the current round phase; the new loop rebuilds the
        // scene in its waiting phase.
        StopAllCoroutines();
        StartCoroutine(GameLoop());
    }
}
