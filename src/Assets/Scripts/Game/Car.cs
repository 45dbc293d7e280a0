/*
 * Holds the shared behaviour of every bumper car. Start builds the visual model and its tail
 * effects, and a car-to-car hit turns off auto-driving and applies an impulse whose direction and
 * strength depend on which colliders touched. resumeAuto gives control back after a short delay.
 * CarWillExit starts the fall off the map and credits the last car that hit this one, and AddScore
 * grows that winner. Touching an ocean or magma trigger reports the death to carsController once.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Car : MonoBehaviour
{
    [Header("车")]
    public GameObject carPrefab;

    [Header("碰碰车速度")]
    public float speed = 7;

    [Header("碰撞粒子")]
    public GameObject collisionPrefab;

    [Header("死亡粒子(海洋)")]
    public GameObject diePrefab;

    [Header("死亡粒子(岩浆)")]
    public GameObject dieMagmaPrefab;

    [Header("尾巴粒子")]
    public GameObject tailPrefab;

    [Header("尾灯")]
    public GameObject lightPrefab;

    [Header("碰撞速度")]
    public float collisionSpeed = 6;

    [Header("加速粒子")]
    public GameObject acceleratePrefab;

    [Header("车身贴图")]
    public Texture[] carBodyTextures;

    [Header("车脸贴图")]
    public Texture[] carFaceTextures;

    [Header("每一次杀敌的放大倍数")]
    public float scaleRate = 0.1f;

    [Header("每一次杀敌的质量倍数")]
    public float messRate = 0.05f;

    /// <summary>
    /// This is the last car that hit this one, and CarWillExit credits it with the kill.
    /// </summary>
    [HideInInspector]
    public GameObject lastCollisionCar;

    [HideInInspector]
    public CarsController carsController;

    protected Rigidbody rb;

    protected bool disableAuto = false;
    protected bool willDie = false;
    protected bool died = false;
    protected float dieTimeOff = 0.0f;

    protected GameObject car;
    private Coroutine resumeCoroutine;

    protected GameObject carTailAccelerate;

    protected GameObject carTail;

    protected GameObject carTailEF;

    protected GameObject carCrown;

    protected Transform carExit;
    // 角色环境的光源
    protected Transform ownerLight;

    private Vector3 originLightPosition;

    private Vector3 originLightRotate;

    [HideInInspector]
    public string userName;

    [HideInInspector]
    public string killerName;

    [HideInInspector]
    public int killNumber = 0;

    [HideInInspector]
    public int scoreNumber = 0;

    private System.DateTime lastCollisionTime = System.DateTime.Now;

    // Start is called before the first frame update
    protected virtual void Start() {
        car = Instantiate(carPrefab, this.transform);
        car.transform.localPosition = Vector3.zero;

        // The model's Exit child gets this car as its owner, so that leaving the Map calls
        // CarWillExit here.
        carExit = car.transform.Find("Exit");
        CarExit e = carExit.GetComponent<CarExit>();
        e.carObject = this.gameObject;

        carTailEF = Instantiate(tailPrefab, car.transform);

        carTailEF.SetActive(false);
        carTailEF.transform.localPosition = Vector3.zero;

        carTail = car.transform.Find("Car_Tail").gameObject;
        carTailAccelerate = Instantiate(lightPrefab, carTail.transform);
        carTailAccelerate.transform.localPosition = new Vector3(0f, 0.05f, 0.09f);

        carCrown = car.transform.Find("Car_Crown").gameObject;

        rb = GetComponent<Rigidbody>();
    }

    public virtual void BeginGame() {
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (GameManager.Instance.gameState == GameState.GameStatePlaying && carTailEF.activeSelf == false) {
            carTailEF.SetActive(true);
        }
    }

    protected virtual void FixedUpdate() {
        if (willDie) {
            // While dying, only a fixed downward velocity is applied, so the car sinks through its
            // trigger colliders.
            rb.velocity = new Vector3(0f, -10f, 0f);
            return;
        }
    }

    public void VictoryUpdate() {
        carCrown.SetActive(true);
        rb.velocity = Vector3.zero;
        // Kinematic stops all further physics pushes on the winning car.
        rb.isKinematic = true;
    }

    protected virtual void LateUpdate() {
    }

    private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.CompareTag("Car")) {

            // Hits from a car that is already leaving the map are ignored, so a dying car can
            // neither push nor score.
            if (collision.gameObject.GetComponent<Car>().GetWillDie()) {
                return;
            }

            // Stopping the pending resume restarts the 0.34 s window from this hit.
            if (resumeCoroutine != null) {
                StopCoroutine(resumeCoroutine);
            }
            lastCollisionCar = collision.gameObject;

            // The push follows the other car's heading, and its mass scales the force.
            float eulerY = collision.gameObject.transform.localRotation.eulerAngles.y;
            float otherMass = collision.gameObject.GetComponent<Rigidbody>().mass;
            // 原自己的tailCollider
            bool oldHaveTailCollider = false;

            // 现自己的tailCollider
            bool newHaveTailCollider = false;
            Vector3 midPoint = Vector3.zero;

            if (collision.contacts.Length > 0) {
                ContactPoint contact = collision.contacts[0];
            

                if (contact.thisCollider.tag == "CarTail") {
                    oldHaveTailCollider = true;
                }

                if (contact.otherCollider.tag == "CarTail") {
                    newHaveTailCollider = true;
                }

                midPoint = contact.point;
            }


            disableAuto = true;

            // The height is fixed at 1, so effects appear at a constant height and the same
            // contact gives the same key in CarsController.CollisionEF.
            OnCarCollision(new Vector3(midPoint.x, 1f, midPoint.z));

            // The velocity is cleared so that the impulse alone sets the new motion.
            rb.velocity = Vector3.zero;

            if (oldHaveTailCollider) {
                // If this car's tail was hit it gets the strongest push: collisionSpeed * (1.5 +
                // (m - 1)) * m. With the default speed 6 and m 1 that is 9; with m 1.5 it is 18.
                // If instead it rammed the other car's tail, it is pushed backward along its own
                // heading with m * collisionSpeed / 2, which is 3 at m 1.
                Vector3 force = Util.GetForceByAngles(eulerY, collisionSpeed * (1.5f + (otherMass - 1)) * otherMass);
                rb.AddForce(force, ForceMode.Impulse);

                GameObject effect = Instantiate(acceleratePrefab, carTail.transform);
                effect.transform.localPosition = Vector3.zero;
                Destroy(effect, 0.3f);
            }
            else if (newHaveTailCollider)
            {
                //爆炸
                rb.AddForce(Util.GetForceByAngles(180+this.transform.rotation.eulerAngles.y, otherMass * collisionSpeed/2), ForceMode.Impulse);
            }
            else {
                // In a plain body-to-body hit the push is collisionSpeed * m along the other car's
                // heading, which is 6 at m 1.
                rb.AddForce(Util.GetForceByAngles(eulerY, collisionSpeed * otherMass), ForceMode.Impulse);
            }

            lastCollisionTime = System.DateTime.Now;
            resumeCoroutine = StartCoroutine(resumeAuto());
        }
    }

    

    /// <summary>
    /// 小车恢复自动走动
    /// </summary>
    private IEnumerator resumeAuto() {
        yield return new WaitForSeconds(0.34f);
        if (willDie) {
            yield return null;
        }
        // The velocity is cleared so that the knock-back stops when auto-driving resumes.
        disableAuto = false;
        rb.velocity = Vector3.zero;
    }

    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("OceanDie") || other.CompareTag("OceanDieMagma")) {

            //歼灭自己
            if (!died) {

                GameObject diePrefabToUse = diePrefab;
                if (other.CompareTag("OceanDieMagma")) {
                    diePrefabToUse = dieMagmaPrefab;
                }

                // died guards against the two tags or repeated trigger contacts reporting one
                // death twice.
                died = true;
                // The effect is placed at the car's x and z, just above the surface of the trigger
                // it fell into.
                var effect = Instantiate(diePrefabToUse, new Vector3(this.transform.position.x, other.gameObject.transform.position.y + 0.1f, this.transform.position.z), Quaternion.identity);
                
                Destroy(effect, 2f);

                carsController.CarDie(this.gameObject);
            }
        }
    }

    /// <summary>
    /// 处理自己汽车碰撞
    /// </summary>
    /// <param name="collisionPoint">碰撞点</param>
    protected virtual void OnCarCollision(Vector3 collisionPoint) {
    }

    /// <summary>
    /// 车辆即将飞出地图死亡
    /// </summary>
    public virtual void CarWillExit() {
        // willDie makes this run once per car.
        if (willDie) {
            return;
        }
        willDie = true;

        if (lastCollisionCar != null) {
            var killer = lastCollisionCar.GetComponent<Car>();
            killerName = killer.userName;
            if (!killer.GetWillDie()) {
                // The killer gains the victim's kills plus one: a victim with 2 kills gives 3
                // points.
                killer.AddScore(this.killNumber + 1);
            }
        }

        var carModel = car.transform.Find("Car_body").GetComponent<CapsuleCollider>();
        // Turning the body and tail colliders into triggers lets the car fall through the map
        // instead of resting on it.
        carModel.isTrigger = true;

        var carTail = car.transform.Find("Car_Tail").GetComponent<CapsuleCollider>();
        carTail.isTrigger = true;
    }

    public bool GetWillDie() {
        return willDie;
    }

    protected virtual void AddScore(int targetKillNumber) {

        scoreNumber += targetKillNumber;
        killNumber++;

        // With scaleRate 0.1 and a score of 3, the scale is 0.8, the Exit height becomes max(0.6 /
        // 0.8, 0.5) = 0.75, the mass becomes 1 + 3 * 0.05 = 1.15, and the trail width is 1.3.
        float scale = 0.5f + scoreNumber * scaleRate;
        transform.DOScale(new Vector3(scale, scale, scale), 0.5f);
        carExit.localScale = new Vector3(1, Mathf.Max(0.6f / scale, 0.5f), 1);
        rb.mass = 1f + scoreNumber * messRate;

        float scaleWidthTrail = 1.0f + scoreNumber * scaleRate;

        carTailEF.GetComponentInChildren<TrailRenderer>().widthMultiplier = scaleWidthTrail;
    }
}
