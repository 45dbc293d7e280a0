/*
 * Drives a computer-controlled car along the NavMesh. Start randomizes its heading, skin and flag,
 * and BeginGame picks a first random point to head for. Each FixedUpdate either hands control back
 * to the base Car (while dying, before play, or during the knock-back window after a hit) or
 * steers the NavMeshAgent toward targetPosition. That target is either a random reachable point or
 * another living car supplied by carsController, and the choice is redrawn when the path ends or
 * the follow period runs out. OnCarCollision turns the agent off so the physics impulse can move
 * the body, and FixedUpdate turns it back on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;

/// <summary>
/// ai车辆获取
/// </summary>
public class AICar : Car {
    // 移动目标预制体
    public GameObject boundsPrefab;

    [Header("信息组件")]
    public GameObject infoGameObject;

    [Header("名字组件")]
    public GameObject nameGameObject;

    [Header("国家组件")]
    public GameObject conutryGameObject;

    [Header("国旗")]
    public Sprite[] conutryImages;

    // ai追随目标的最小时间
    [Header("ai行动改变最小时间")]
    public int aiFollowMin = 2;
    [Header("ai行动改变最大时间")]
    public int aiFollowMax = 5;

    // ai追随目标的概率
    [Header("ai追随目标的概率")]
    public float aiFollowProbability = 0.2f;

    // ai行动范围
    [Header("ai运动范围")]
    public float positionRange = 10f;

    /// <summary>
    /// Vector3.negativeInfinity means no target yet; FixedUpdate does no steering until a real
    /// position replaces it.
    /// </summary>
    private Vector3 targetPosition = Vector3.negativeInfinity;
    private GameObject target;
    private NavMeshAgent navMeshAgent;

    [HideInInspector]
    public CarInfoItem carInfoItem;

    // ai移动已经运行的时间
    private float aiFollowTime = 0;
    // 下一次改变ai移动的时间
    private float nextAiFollowTime = 0;

    private AICarMoveType nextAiMoveType;

    // 自身和地图边界检测范围
    private float kSpaceBound = 1.5f;
    // 旋转持续时间
    private float kRotateDuration = 0.3f;

    private float fixedRotateTime = 0f;

    // 超出的边界物体
    private List<Transform> exitBounds = new List<Transform>();


    /// <summary>
    /// base.Start must run first because it instantiates the car model that the Car_body and
    /// Car_Face lookups below search.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        CarLevelItem carLevel = CarLevelItem.GetCarLevel(SaveManager.Instance.playerLevel);
        if (carLevel != null) {
            aiFollowProbability = carLevel.aiprobability;
        }

        // With kSpaceBound 1.5 and speed 7 this gives 1.5 * 1.5 / 7, about 0.32 s.
        kRotateDuration = 1.5f * kSpaceBound / speed;
        fixedRotateTime = kRotateDuration;

        // Integer Random.Range excludes the maximum, so with the defaults 2 and 5 a follow lasts
        // 2, 3 or 4 seconds.
        nextAiFollowTime = UnityEngine.Random.Range(aiFollowMin, aiFollowMax);
        transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0);

        // 随机换皮肤
        int bodyIndex = UnityEngine.Random.Range(0, carBodyTextures.Length);
        Renderer carRender = car.transform.Find("Car_body").GetComponent<Renderer>();
        carRender.material.mainTexture = carBodyTextures[bodyIndex];
        Renderer carFaceRender = car.transform.Find("Car_Face").GetComponent<Renderer>();
        carFaceRender.material.mainTexture = carFaceTextures[bodyIndex];

        SpriteRenderer countryRenderer = conutryGameObject.GetComponent<SpriteRenderer>();
        // Country numbers start at 1, so country 1 shows conutryImages[0]; carInfoItem must be
        // assigned before Start runs.
        countryRenderer.sprite = conutryImages[carInfoItem.Country - 1];

        TextMesh nameText = nameGameObject.GetComponent<TextMesh>();
        nameText.text = carInfoItem.Name;
        this.userName = carInfoItem.Name;

        navMeshAgent = gameObject.GetComponent<NavMeshAgent>();

    }

    public override void BeginGame() {
        base.BeginGame();

        Vector3 targetPoint;
        if (RandomPoint(this.transform.position, positionRange, out targetPoint)) {

            targetPosition = targetPoint;
        } else {
            print("没有目标");
        }
    }

    protected override void FixedUpdate() {
        if (willDie) {
            base.FixedUpdate();
            return;
        }

        if (GameManager.Instance.gameState == GameState.GameStateReadying || GameManager.Instance.gameState == GameState.GameStateInit) {
            base.FixedUpdate();
            navMeshAgent.enabled = false;
            return;
        }
        else {

            if (carsController.LiveCarCount() == 1) {

                navMeshAgent.enabled = false;
                VictoryUpdate();
                return;
            }


            // disableAuto is set on a car hit and cleared 0.34 s later by resumeAuto; until then
            // the hit impulse moves the car.
            if (!disableAuto) {

                if (targetPosition.Equals(Vector3.negativeInfinity)) {
                    print("target invail!!!");

                    return;
                }

                // The agent is re-enabled on the first playing step and after each collision; 800
                // acceleration and angular speed let it reach full speed and turn almost at once.
                if (!navMeshAgent.enabled) {
                    navMeshAgent.enabled = true;
                    navMeshAgent.acceleration = 800f;
                    navMeshAgent.angularSpeed = 800f;
                    navMeshAgent.speed = speed;
                }


                // 判断下一次的移动目标
                if (pathComplete() || (nextAiMoveType == AICarMoveType.AICarMoveTypeFollow && target != null && aiFollowTime >= nextAiFollowTime)) {
                    aiFollowTime = 0;
                    // An integer roll from 0 to 99 is compared with the probability times 100: at
                    // 0.2, rolls 0 to 19 choose follow, one draw in five.
                    nextAiMoveType = UnityEngine.Random.Range(0, 100) < (aiFollowProbability * 100) ? AICarMoveType.AICarMoveTypeFollow : AICarMoveType.AICarMoveTypeWander;
                    if (nextAiMoveType == AICarMoveType.AICarMoveTypeFollow) {

                        // This returns null when no other car is alive; targetPosition then keeps
                        // its last value and the follow step below is skipped.
                        target = carsController.getOtherTarget(this.gameObject);
                        nextAiFollowTime = UnityEngine.Random.Range(aiFollowMin, aiFollowMax);
                    } else {

                        Vector3 targetPoint;
                        if (RandomPoint(this.transform.position, positionRange, out targetPoint)) {
                            targetPosition = targetPoint;
                        } else {
                            print("none target!!!");
                        }
                    }
                }

                // 判断移动方向
                if (nextAiMoveType == AICarMoveType.AICarMoveTypeFollow && target != null) {
                    // A target that is already falling off the map is not tracked further; the car
                    // heads for its last recorded position.
                    var targetCar = target.GetComponent<Car>();
                    if (!targetCar.GetWillDie()) {
                        targetPosition = target.transform.position;
                    }
                    aiFollowTime += Time.deltaTime;

                }

                navMeshAgent.SetDestination(targetPosition);
            } else {
                base.FixedUpdate();
            }
        }
    }

    protected override void LateUpdate() {
        base.LateUpdate();

        // The pitch copies the camera's and the negative yaw cancels the car's own turn, so the
        // name and flag keep facing the camera.
        this.infoGameObject.transform.localRotation = Quaternion.Euler(Camera.main.transform.rotation.eulerAngles.x, -this.transform.rotation.eulerAngles.y, 0);
    }

    /// <summary>
    /// The agent is stopped and disabled before base handling so navigation does not override the
    /// impulse applied in Car.OnCollisionEnter.
    /// </summary>
    protected override void OnCarCollision(Vector3 collisionPoint) {
        navMeshAgent.speed = 0.0f;
        navMeshAgent.acceleration = 0.0f;
        navMeshAgent.angularSpeed = 0.0f;
        navMeshAgent.enabled = false;

        base.OnCarCollision(collisionPoint);
        target = null;

        if (carsController.CollisionEF(collisionPoint)) {
            var effect = Instantiate(collisionPrefab, collisionPoint, Quaternion.identity);
            Destroy(effect, 1.0f);
        }

        // Rolls 6 to 9 out of 0 to 9 pick a new wander point, a 40 percent chance; otherwise the
        // old targetPosition stays.
        if (UnityEngine.Random.Range(0, 10) > 5) {
            Vector3 targetPoint;
            if (RandomPoint(this.transform.position, positionRange, out targetPoint)) {
                targetPosition = targetPoint;
            } else {
                print("none target!!!");
            }
        }
    }

    //随机旋转到90到270度
    private void autoRotate() {
        float range = 90f;
        var angle = UnityEngine.Random.Range(180-range, 180+range);

        transform.DORotate(new Vector3(0, angle + transform.rotation.eulerAngles.y, 0), 0.25f);
    }

    private void FixRotate() {

        Vector3 v = Vector3.zero;
        for (int i = 0; i < exitBounds.Count; i++) {
            v += exitBounds[i].localPosition;
        }

        if (v.Equals(Vector3.zero)) {
            return;
        }

        float range = 40f;
        var angle = UnityEngine.Random.Range(180 - range, 180 + range);

        // Atan of x/z gives the sum's angle, and 140 to 220 degrees is added to it. For example, a
        // sum of (1, 0, 1) gives 45 degrees, so a draw of 180 turns the yaw by 225. Atan ignores
        // the sign of z, and a zero z divides to infinity and gives 90 degrees.
        float eulerAngleY = angle + Mathf.Atan(v.x / v.z) * Mathf.Rad2Deg;

        var newAngle = transform.rotation.eulerAngles.y + eulerAngleY;

        transform.DORotate(new Vector3(0, newAngle, 0), 0.2f);
    }

    // 飞出边界
    public void boundExitMap(Transform bounds) {
        exitBounds.Add(bounds);
    }

    /// <summary>
    /// 车辆即将飞出地图死亡
    /// </summary>
    public override void CarWillExit() {
        base.CarWillExit();
        navMeshAgent.enabled = false;
    }

    // 飞进边界
    public void boundEnterMap(Transform bounds) {
        var index = exitBounds.IndexOf(bounds);
        if (index != -1) {
            exitBounds.RemoveAt(index);
        }
    }

    /// <summary>
    /// This makes up to 300 tries at random points inside a sphere of radius r, keeping the first
    /// one that has NavMesh within 1 unit; if every try fails it returns false with Vector3.zero.
    /// </summary>
    bool RandomPoint(Vector3 center, float r, out Vector3 result)
    {
        for (int i = 0; i < 300; i++)
        {
            Vector3 randomPoint = center + UnityEngine.Random.insideUnitSphere * r;
            NavMeshHit hit;
            if (NavMesh.SamplePosition(randomPoint, out hit, 1.0f, NavMesh.AllAreas)){
                result = hit.position;
                return true;
            }
        }
        result = Vector3.zero;
        return false;
    }

    // ai是否到目标点
    bool pathComplete()
    {
        var distance = navMeshAgent.remainingDistance;
        // The car counts as arrived only on a complete path with more than 0 and less than 0.5
        // units left; an infinite or exactly zero distance does not count.
        if (distance != Mathf.Infinity && navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete && distance > 0 && distance < 0.5)
        {
            return true;
        }
        return false;
    }
}
