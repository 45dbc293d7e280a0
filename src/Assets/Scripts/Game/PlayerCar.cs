/*
 * Controls the player's car. It places the camera behind and above the car and keeps that offset
 * in LateUpdate. While playing it drives forward along the car's current yaw, which DoRotate sets
 * from drag input. It also shows a "+N" tip after each kill, vibrates on hits and on death unless
 * shaking is off, and cycles through the saved skin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class PlayerCar : Car {
    [Header("相机距离玩家的距离")]
    public float cameraDistance = 40f;

    [Header("玩家在竖直方向上的偏移量")]
    public float cameraOffset = -2f;

    [Header("积分提示")]
    public GameObject killTipGameObject;

    private Vector3 world;

    private Camera ca;

    private Vector3 offset;

    private Vector2 startPos;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();

        this.ca = Camera.main;
        // The horizontal distance behind the car comes from the camera pitch: at 45 degrees,
        // tan(45) * 40 puts it 40 units back, and the -2 offset moves it 2 units forward.
        float yD = Mathf.Tan((90f - this.ca.transform.rotation.eulerAngles.x) * Mathf.Deg2Rad) * this.cameraDistance;

        this.ca.transform.position = new Vector3(this.transform.position.x, this.cameraDistance, this.transform.position.z - yD - this.cameraOffset);

        UpdateCarSkin();

        this.userName = SaveManager.Instance.playerName;

        // The offset is stored once, so LateUpdate keeps the same framing as the car moves.
        this.offset = this.ca.transform.position - this.transform.position;
    }

    protected override void FixedUpdate()
    {
        if (willDie) {
            base.FixedUpdate();
            return;
        }

        // The victory check comes before the state check, so the crown and freeze can apply
        // whatever the game state is.
        if (carsController.Victory()) {
            VictoryUpdate();
            return;
        }

        if (GameManager.Instance.gameState != GameState.GameStatePlaying) {
            base.FixedUpdate();
            return;
        }

        if (!disableAuto) {
            // Each step overwrites the velocity at a constant speed along the current yaw; a hit
            // takes over only while disableAuto is set.
            rb.velocity = Util.GetForceByAngles(this.transform.rotation.eulerAngles.y, speed);
        } else {
            base.FixedUpdate();
        }
    }

    protected override void LateUpdate() {
        base.LateUpdate();

        if (!willDie) {

            // The camera stops following once the car is falling, so it stays on the map.
            this.ca.transform.position = this.transform.position + this.offset;
        }

        

        this.killTipGameObject.transform.localRotation = Quaternion.Euler(this.ca.transform.rotation.eulerAngles.x, -this.transform.rotation.eulerAngles.y, 0);

        var tipScale = 0.05f;
        // Dividing by the car's scale keeps the tip at a constant size as kills grow the car: at a
        // car scale of 0.8 the local scale is 0.0625.
        this.killTipGameObject.transform.localScale = new Vector3(tipScale / this.transform.localScale.x, tipScale / this.transform.localScale.y, tipScale / this.transform.localScale.z);
    }

    protected override void AddScore(int targetKillNumber) {
        base.AddScore(targetKillNumber);
        
        StopCoroutine(this.delayHiddenTip());
        // Copies the kill count to the controller.
        this.carsController.killCount = this.killNumber;
        this.killTipGameObject.GetComponent<TextMesh>().text = "+" + targetKillNumber;
        this.killTipGameObject.SetActive(true);
        StartCoroutine(this.delayHiddenTip());

    }

    protected override void OnCarCollision(Vector3 collisionPoint) {
        base.OnCarCollision(collisionPoint);

        if (!SaveManager.Instance.disableShake) {
            NativeBridge.Vibration(100);//震动
        }
    }

    private IEnumerator delayHiddenTip() {
        yield return new WaitForSeconds(2.0f);
        this.killTipGameObject.SetActive(false);
    }

    /// <summary>
    /// 车辆即将飞出地图死亡
    /// </summary>
    public override void CarWillExit() {
        base.CarWillExit();
        this.carsController.killerName = this.killerName;

        if (!SaveManager.Instance.disableShake) {
            NativeBridge.Vibration(250);//震动
        }
    }

    // 改变皮肤
    public void ChangePlayerCarSkin(bool next) {
        var skinIndex = SaveManager.Instance.playerSkin;
        if (next) {
            skinIndex++;
        } else {
            skinIndex--;
        }

        // Skins are numbered from 1, and the index wraps at both ends: with 5 textures, next from
        // 5 gives 1 and previous from 1 gives 5.
        if (skinIndex > carBodyTextures.Length) {
            skinIndex = 1;
        } else if (skinIndex < 1) {
            skinIndex = carBodyTextures.Length;
        }

        
        SaveManager.Instance.SavePlayerSkin(skinIndex);

        UpdateCarSkin();
    }

    public void DoRotate(Vector3 d) {

        if (d.y.Equals(0)) {
            return;
        }

        // The drag's x over y gives the yaw, and 180 is added when y is negative: (1, 1) gives 45
        // degrees and (0, -1) gives 180. A drag with zero y is ignored above.
        float angle = Mathf.Atan(d.x / d.y) * Mathf.Rad2Deg;
        if (d.y < 0) {
            angle = angle + 180.0f;
        }

        this.transform.rotation = Quaternion.Euler(0, angle, 0);
    }

    // 更新小车的皮肤
    void UpdateCarSkin() {
        var skinIndex = SaveManager.Instance.playerSkin;
        // The saved skin number starts at 1, so skin 1 uses texture 0.
        int index = skinIndex - 1;

        Renderer carRender = car.transform.Find("Car_body").GetComponent<Renderer>();
        carRender.material.mainTexture = carBodyTextures[index];
        Renderer carFaceRender = car.transform.Find("Car_Face").GetComponent<Renderer>();
        carFaceRender.material.mainTexture = carFaceTextures[index];
    }
}
