/*
 * Shows the HUD with one panel picked by category, loading, success or fail, and hides the other
 * two. A success or fail panel hides the whole HUD two seconds later, while loading stays up. Each
 * toggle first cancels any pending hide, so an older timer can't close a newer panel.
 */
using System.Collections;
using UnityEngine;

public class HUDUI : MonoBehaviour
{
    [Header("加载")] public GameObject loadingView;
    [Header("成功")] public GameObject successView;
    [Header("失败")] public GameObject failView;

    public void ToggleVisible(bool show, HUDCategory category)
    {
        StopAllCoroutines();
        gameObject.SetActive(show);
        loadingView.SetActive(category == HUDCategory.HUDCategoryWaiting);
        successView.SetActive(category == HUDCategory.HUDCategorySuccess);
        failView.SetActive(category == HUDCategory.HUDCategoryFail);
        if (show && category != HUDCategory.HUDCategoryWaiting)
        {
            StartCoroutine(DelayHidden());
        }
    }

    private IEnumerator DelayHidden()
    {
        yield return new WaitForSeconds(2.0f);
        gameObject.SetActive(false);
    }
}
