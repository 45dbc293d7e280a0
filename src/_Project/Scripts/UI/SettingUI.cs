/*
 * Settings panel that hides itself on any pointer press it receives. It flips and saves the shake
 * setting, redrawing its icon, and forwards restore requests to GameManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingUI : MonoBehaviour, IPointerDownHandler
{
    [Header("震动开关")] public GameObject shakeGameObject;
    [Header("开关图片")] public Sprite[] shakeImages;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        gameObject.SetActive(false);
    }

    public void ChangeShakeAction()
    {
        // Reads the stored value, saves its inverse, then redraws so the icon matches what was
        // saved.
        var disable = !SaveManager.Instance.disableShake;
        SaveManager.Instance.SaveShake(disable);
        UpdateShakeImage();
    }

    public void RestoreAction()
    {
        GameManager.Instance.IAPRestore();
    }

    private void OnEnable()
    {
        UpdateShakeImage();
    }

    private void UpdateShakeImage()
    {
        var image = shakeGameObject.GetComponent<Image>();
        // Index 0 is shown when shake is disabled and index 1 when enabled, so the array needs at
        // least two sprites.
        image.sprite = shakeImages[SaveManager.Instance.disableShake ? 0 : 1];
    }
}
