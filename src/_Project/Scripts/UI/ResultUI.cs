/*
 * Fills the result screen with rank, kill count and killer name from GameManager each time it is
 * enabled. It keeps the remove-ads button visible only while PurchaseManager.isNoAds is false. The
 * continue button only raises UIManager's hasContinue flag. Remove-ads forwards to GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultUI : MonoBehaviour
{
    [Header("继续")] public GameObject continueBtn;
    [Header("移除广告")] public GameObject removeAdBtn;
    [Header("排名")] public GameObject rankText;
    [Header("杀敌数")] public GameObject killText;
    [Header("被杀者名字")] public GameObject killerText;


    private void Start()
    {
        var button = continueBtn.GetComponent<Button>();
        var buttonRemove = removeAdBtn.GetComponent<Button>();
        button.onClick.AddListener(ContinueAction);
        buttonRemove.onClick.AddListener(RemoveAdsAction);
    }

    private void OnEnable()
    {
        rankText.GetComponent<Text>().text = "" + GameManager.Instance.getRank();
        killText.GetComponent<Text>().text = "" + GameManager.Instance.GetKillNum();
        // A null or empty killer name clears the field, so a name from an earlier round is not
        // left showing.
        if (GameManager.Instance.GetKillerName() != null && GameManager.Instance.GetKillerName() != string.Empty)
        {
            killerText.GetComponent<Text>().text = "Killed by " + GameManager.Instance.GetKillerName();
        }
        else
        {
            killerText.GetComponent<Text>().text = string.Empty;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // This is checked every frame, so the button hides as soon as the no-ads flag turns true.
        removeAdBtn.SetActive(!PurchaseManager.isNoAds);
    }

    public void ContinueAction()
    {
        UIManager.Instance.hasContinue = true;
    }

    public void RemoveAdsAction()
    {
        GameManager.Instance.RemoveAds();
    }
}
