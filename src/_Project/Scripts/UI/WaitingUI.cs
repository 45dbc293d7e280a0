/*
 * Drives the pre-game screen. Start wires the play, settings, remove-ads, skin and name controls
 * to handlers. OnEnable refreshes the level name, level icon and player name from SaveManager each
 * time the screen is shown. Play only raises UIManager's hasReady flag, and the skin arrows ask
 * GameManager to step the car skin forward or back. LevelUp plays a short pulse on the level box.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WaitingUI : MonoBehaviour
{
    [Header("开始")] public GameObject playBtn;

    [Header("移除广告")] public GameObject removeAdBtn;

    [Header("设置")] public GameObject setBtn;

    [Header("皮肤上一个")] public GameObject skinLeftBtn;
    [Header("皮肤下一个")] public GameObject skinRightBtn;

    [Header("段位")] public GameObject levelBox;

    [Header("段位名称")] public GameObject levelText;

    [Header("段位图标")] public GameObject levelImage;

    [Header("名字输入域")] public GameObject nameInput;

    [Header("所有段位图标")] public Sprite[] levelImages;

    // Use this for initialization
    private void Start()
    {
        var button = playBtn.GetComponent<Button>();
        var leftbutton = skinLeftBtn.GetComponent<Button>();
        var rightbutton = skinRightBtn.GetComponent<Button>();
        var buttonRemove = removeAdBtn.GetComponent<Button>();
        var buttonsetting = setBtn.GetComponent<Button>();
        var input = nameInput.GetComponent<InputField>();
        button.onClick.AddListener(PlayAction);
        buttonsetting.onClick.AddListener(SettingAction);
        buttonRemove.onClick.AddListener(RemoveAdsAction);
        leftbutton.onClick.AddListener(() => { SkinAction(false); });
        rightbutton.onClick.AddListener(() => { SkinAction(true); });
        // Saves on every edit, not only on submit; the passed value is ignored and the text is
        // re-read from the field.
        input.onValueChanged.AddListener(b => { InputAction(); });
    }

    // Update is called once per frame
    private void Update()
    {
        removeAdBtn.SetActive(!PurchaseManager.isNoAds);
    }

    private void OnEnable()
    {
        var im = levelImage.GetComponent<Image>();
        var carLevel = CarLevelItem.GetCarLevel(SaveManager.Instance.playerLevel);
        if (carLevel != null)
        {
            levelText.GetComponent<Text>().text = carLevel.grade;
            // icon is used as 1-based, so icon 1 picks levelImages[0]; a null level leaves the
            // previous text and sprite as they were.
            im.sprite = levelImages[carLevel.icon - 1];
        }

        var inputField = nameInput.GetComponent<InputField>();
        inputField.text = SaveManager.Instance.playerName;
    }

    public void PlayAction()
    {
        UIManager.Instance.hasReady = true;
    }

    public void SettingAction()
    {
        UIManager.Instance.settingView.SetActive(true);
    }

    public void SkinAction(bool next)
    {
        GameManager.Instance.ChangePlayerCarSkin(next);
    }

    public void InputAction()
    {
        var inputField = nameInput.GetComponent<InputField>();
        SaveManager.Instance.SavePlayerName(inputField.text);
    }

    public void LevelUp()
    {
        var sequence = DOTween.Sequence();
        // After a one-second delay the box grows to 1.4 scale over 0.25 s. Append then adds a 0.25
        // s shrink back, so the pulse ends at 1.5 s.
        sequence.Insert(1.0f, levelBox.transform.DOScale(new Vector3(1.4f, 1.4f, 1f), 0.25f).SetEase(Ease.InQuad));
        sequence.Append(levelBox.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutQuad));
    }

    public void RemoveAdsAction()
    {
        GameManager.Instance.RemoveAds();
    }
}
