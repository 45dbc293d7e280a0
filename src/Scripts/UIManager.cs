/*
 * Switches the game's full-screen views to match a game state, and forwards loading and level-up
 * requests to components on its views. UpdateGameState picks the set of views for a state.
 * UpdateUIActive then turns on exactly those among the five state views and turns off the rest.
 * settingView and hud are outside that set and are never toggled by it, and Instance points at the
 * last UIManager to run Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance { get; private set; } 
    [Header("等待页")]
    public GameObject waitingView;
    [Header("即将开始页")]
    public GameObject readyingView;
    [Header("胜利页")]
    public GameObject victoryView;
    [Header("积分页")]
    public GameObject scoreView;
    [Header("结果页面")]
    public GameObject resultView;
    [Header("设置页面")]
    public GameObject settingView;
    [Header("loading")]
    public GameObject hud;
    [HideInInspector]
    public bool hasReady = false;
    [HideInInspector]
    public bool hasContinue = false;
        private void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdateGameState(GameState state)
    {
        // A state without a case here leaves every view as it was.
        switch (state) {
            case GameState.GameStateWaiting: {
                UpdateUIActive(new List<GameObject> { waitingView});
                break;
            }
            case GameState.GameStateReadying: {
                UpdateUIActive(new List<GameObject> { readyingView, scoreView});
                break;
            }
            case GameState.GameStatePlaying: {
                UpdateUIActive(new List<GameObject> { scoreView});
                break;
            }
            case GameState.GameStateVictory: {
                UpdateUIActive(new List<GameObject> { victoryView, scoreView});
                break;
            }
            case GameState.GameStateResult: {
                UpdateUIActive(new List<GameObject> { resultView });
                break;
            }
        }
    }

    void UpdateUIActive(List<GameObject> actives) {

        // Every view in this list must be assigned in the Inspector, since calling SetActive on a
        // missing one throws. For GameStateReadying, readyingView and scoreView end active and the
        // other three inactive.
        List<GameObject> uis = new List<GameObject> { waitingView, readyingView, victoryView, scoreView, resultView };

        for (int i = 0; i < uis.Count; i++) {
            GameObject obj = uis[i];
            obj.SetActive( actives.Contains(obj) );
        }
    }

    public void ToggleLoading(bool show) {

        // Requires an HUDUI component on hud. Both showing and hiding pass the waiting category.
        hud.GetComponent<HUDUI>().ToggleVisible(show, HUDCategory.HUDCategoryWaiting);
    }

    public void ShowHud(HUDCategory complete)
    {
        // Only ever shows the HUD, with the category the caller picks; hiding goes through
        // ToggleLoading.
        hud.GetComponent<HUDUI>().ToggleVisible(true, complete);
    }

    public void LevelUP() {
        // Requires a WaitingUI component on waitingView, and calls it whether or not that view is
        // currently active.
        waitingView.GetComponent<WaitingUI>().LevelUp();
    }
}
