/*
 * Keeps the list of cars in the match and answers questions about it: how many are alive, which
 * car another car should chase, and whether the game is over or won. Once play starts, Update
 * shrinks the map box each frame down to GameManager's minimum scale, then stops the dynamic
 * NavMesh. GameBegin calls BeginGame on every car and switches each one on after its own random
 * delay. CarDie removes a fallen car from the list and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 游戏中车辆的管理器
/// </summary>
public class CarsController : MonoBehaviour
{

    public GameObject mapBox;

    // 玩家车辆
    [HideInInspector]
    public GameObject playerCar;

    [HideInInspector]
    public List<GameObject> cars = new List<GameObject>();

    // 击杀数量
    [HideInInspector]
    public int killCount = 0;

    // 击杀者名字
    [HideInInspector]
    public string killerName = "";

    // 场地车辆缩放量
    private LocalNavMeshBuilder localNavMesh;
    private Vector3 originMapScale;

    /// <summary>
    /// This holds the last time an effect was allowed at each exact collision point.
    /// </summary>
    private Dictionary<Vector3,System.DateTime> collisionEFTime = new Dictionary<Vector3, DateTime>();



    // Start is called before the first frame update
    void Start()
    {
        localNavMesh  = this.mapBox.transform.GetComponentInChildren<LocalNavMeshBuilder>();
        originMapScale = mapBox.transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        // The map only shrinks after the ready and init states.
        if (!(GameManager.Instance.gameState == GameState.GameStateReadying || GameManager.Instance.gameState == GameState.GameStateInit)) {
            var thisMapScale = mapBox.transform.localScale;
            if (thisMapScale.x > originMapScale.x * GameManager.Instance.mapMinScale.x || thisMapScale.z > originMapScale.z * GameManager.Instance.mapMinScale.z)
            {
                // Both axes shrink while either one is still above its minimum. For example, an
                // original x of 10 and a rate of 0.02 remove 0.2 units per second.
                mapBox.transform.localScale = new Vector3(thisMapScale.x - Time.deltaTime * originMapScale.x * GameManager.Instance.mapScaleRate, thisMapScale.y, thisMapScale.z - Time.deltaTime * originMapScale.z* GameManager.Instance.mapScaleRate);
            } else {
                // This is reached once both axes are at or below their minimum, so the NavMesh
                // stops rebuilding for the shrinking map.
                localNavMesh.disableDynamicNavMesh = true;
            }
        }
    }

    public GameObject getOtherTarget(GameObject thisGameObject) {

        var targetGameObject = thisGameObject;

        // 得到其他敌人和玩家
        var lives = LiveCar();

        if (lives.Count <= 1) {
            return null;
        }

        // Draws at random until the pick is not the caller; the check above makes sure another
        // living car exists.
        while (targetGameObject == thisGameObject) {
            int target = UnityEngine.Random.Range(0, lives.Count);
            targetGameObject = lives[target];
        }

        return targetGameObject;
    }

    /// <summary>
    /// 获取存活车辆
    /// </summary>
    private List<GameObject> LiveCar() {
        var liveCars = new List<GameObject>();

        for (int i = 0; i < cars.Count; i++) {
            var item = cars[i];
            
            if (IsCarLive(item)) {
                liveCars.Add(item);
            }
        }

        return liveCars;
    }

    /// <summary>
    /// 车辆存活数量
    /// </summary>
    public int LiveCarCount() {
        var num = 0;
        for (int i = 0; i < cars.Count; i++) {

            if (IsCarLive(cars[i])) {
                num++;
            }
        }
        return num;
    }

    public bool CollisionEF(Vector3 collisionPoint) {
        var time = System.DateTime.Now;
        // For one point, a second request within 500 ms returns false, so only the first caller
        // spawns an effect; the time is stored only when true is returned.
        if (!this.collisionEFTime.ContainsKey(collisionPoint)) {
            this.collisionEFTime[collisionPoint] = time;

            return true;
        } else {
            var lastTime = this.collisionEFTime[collisionPoint];

            var off = (time - lastTime).Duration();
            if (off.TotalMilliseconds > 500) {
                this.collisionEFTime[collisionPoint] = time;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 车辆死亡
    /// </summary>
    /// <param name="gameObject"></param>
    public void CarDie(GameObject gameObject)
    {
        var index = this.cars.IndexOf(gameObject);
        // The car is expected to be in the list; the GameObject itself is destroyed 1 second
        // later.
        this.cars.RemoveAt(index);
        Destroy(gameObject, 1.0f);
    }

    /// <summary>
    /// 判断小车是否存活
    /// </summary>
    private bool IsCarLive(GameObject g)
    {

        // Destroyed cars compare equal to null in Unity, so they count as dead, just like cars
        // that are falling off the map.
        if (g == null) {
            return false;
        }

        var car = g.GetComponent<Car>();

        return !car.GetWillDie();
    }
    /// <summary>
    /// 玩家是否活着
    /// </summary>
    public bool PlayerIsLive()
    {
        return IsCarLive(playerCar);
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    public void GameBegin() {
        for (int i = 0; i < cars.Count; i++) {
            var item = cars[i];

            var car = item.GetComponent<Car>();

            car.BeginGame();

            // An integer from 0 to 19 becomes a delay of 0.0 to 1.9 seconds in tenths.
            int delayTenths = UnityEngine.Random.Range(0, 20);
            StartCoroutine(ExecuteAfterTime(item, delayTenths / 10.0f));
        }
    }

    IEnumerator ExecuteAfterTime(GameObject car, float time) {
        yield return new WaitForSeconds(time);

        // Code to execute after the delay
        car.SetActive(true);
    }

    /// <summary>
    /// 游戏结束
    /// </summary>
    public bool GameOver()
    {
        // The game ends when the player is gone or only one car is left; Victory needs both the
        // player alive and one car left.
        return !PlayerIsLive() || LiveCarCount() == 1;
    }

    /// <summary>
    /// 玩家胜利
    /// </summary>
    public bool Victory()
    {
        return PlayerIsLive() && LiveCarCount() == 1;
    }

    public void DebugVictory() {
        for (int i = 0; i < cars.Count; i++){
            var item = cars[i];
            var car = item.GetComponent<Car>();
            // Sends every other living car off the map, which leaves the player as the winner.
            if (!car.GetWillDie() && item != playerCar) {
                car.CarWillExit();
            }
        }
    }
}
