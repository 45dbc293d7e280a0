/*
 * Runs Unity IAP for the shop and keeps the no-ads state in the static isNoAds flag, which
 * AdsManager checks before banner and interstitial calls. Awake restores the flag from
 * PlayerPrefs, Start builds the product list from the default catalog and starts asynchronous
 * initialization, and OnInitialized stores the controller and extension provider that purchases
 * and restores need. A purchase click shows the loading overlay, and ProcessPurchase or
 * OnPurchaseFailed hides it and shows a success or fail HUD. Restores go through the Apple
 * extension on Apple players and are simulated in the editor.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static so AdsManager can read it without a reference; set from PlayerPrefs in Awake and by
    /// ProcessPurchase.
    /// </summary>
    public static bool  isNoAds = false;

    private IStoreController   controller;
    private IExtensionProvider extension;

    private string[] kProducts = new string[] { "No_Ads" };

    private void Awake()
    {
        string noads = PlayerPrefs.GetString("noads");
        // A missing key gives a value that is not "true", so the flag stays false until a purchase
        // is processed.
        if (noads != null && noads == "true")
        {
            isNoAds = true;
        }
    }

    void Start()
    {
        InitializePurchasing();
    }
    
    bool IsInitialized()
    {
        // Both are set together in OnInitialized, so this stays false until initialization
        // succeeds.
        return (controller != null && extension != null);
    }

    //初始化
    private void InitializePurchasing()
    {
        if (IsInitialized())
        {
            Debug.Log("初始化失败");
            return;
        }

        var module = StandardPurchasingModule.Instance();

        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

        var builder = ConfigurationBuilder.Instance(module);

        ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog();

        foreach (var product in catalog.allProducts)
        {
            // Products with store-specific IDs register each ID under its store name, while
            // products without any register under their catalog ID alone.
            if (product.allStoreIDs.Count > 0)
            {
                var ids = new IDs();
                foreach (var storeID in product.allStoreIDs)
                {
                    ids.Add(storeID.id, storeID.store);
                }

                builder.AddProduct(product.id, product.type, ids);
            }
            else
            {
                builder.AddProduct(product.id, product.type);
            }

            Debug.Log("product:" + product.id);
        }

        // Asynchronous: the outcome arrives later in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    //初始化成功回调
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("初始化成功");

        //初始化成功后将controller和extensions保存起来  用于调用具体的内购方法
        this.controller = controller;
        this.extension = extensions;
    }

    //初始化失败的回调
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("初始化失败");
    }

    //购买结果回调  只有在ConfirmPendingPurchase后，购买才算完成   否者购买掉单
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Does not inspect e: any processed product hides the loading overlay, shows success,
        // hides the banner and saves the no-ads flag. SwitchBanner has to run before isNoAds is
        // set, because AdsManager ignores banner calls once the flag is true.
        UIManager.Instance.ToggleLoading(false);
        UIManager.Instance.ShowHud(HUDCategory.HUDCategorySuccess);

        Debug.Log("购买成功！");

        AdsManager.Instance.SwitchBanner(false);
        isNoAds = true;
        PlayerPrefs.SetString("noads", "true");

        // Complete tells Unity IAP the purchase is finished and need not be delivered again.
        return PurchaseProcessingResult.Complete;
    }

    //购买失败回调
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        UIManager.Instance.ToggleLoading(false);
        UIManager.Instance.ShowHud(HUDCategory.HUDCategoryFail);
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}"
            , product.definition.storeSpecificId, failureReason));

        if (failureReason == PurchaseFailureReason.UserCancelled)
        {
            Debug.Log("用户取消交易");
        }
        else if (failureReason == PurchaseFailureReason.ExistingPurchasePending)
        {
            Debug.Log("上一笔交易还未完成");
        }
        else if (failureReason == PurchaseFailureReason.PaymentDeclined)
        {
            Debug.Log("拒绝付款");
        }
        else if (failureReason == PurchaseFailureReason.ProductUnavailable)
        {
            Debug.Log("商品不可用");
        }
        else if (failureReason == PurchaseFailureReason.PurchasingUnavailable)
        {
            Debug.Log("支付不可用");
        }
        else
        {
            Debug.Log("位置错误");
        }
    }

    public void OnPurchaseComplete(Product product)
    {
        // Shows the success UI only; unlike ProcessPurchase it leaves isNoAds and the saved
        // preference untouched.
        UIManager.Instance.ToggleLoading(false);
        UIManager.Instance.ShowHud(HUDCategory.HUDCategorySuccess);
        Debug.Log("购买成功！手动回调");
    }

    //购买按钮点击触发的方法
    public void OnPurchaseClicked(string productId)
    {
        Debug.Log("OnPurchaseClicked:::::" + productId);
        if (IsInitialized())
        {
            Debug.Log("Buy ProductID: " + productId);
            // WithID returns null for an unknown ID; that case and an unavailable product are only
            // logged, and no loading overlay is shown for them.
            Product product = controller.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // Shown before InitiatePurchase and hidden again by ProcessPurchase or
                // OnPurchaseFailed.
                UIManager.Instance.ToggleLoading(true);
                controller.InitiatePurchase(product);
            }
            else
            {
                Debug.Log(
                    "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("没出初始化");
        }
    }

    //点击恢复内购
    public void OnRestore()
    {
        // In the editor no store restore runs, and success is reported at once.
        if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor){
            UIManager.Instance.ToggleLoading(false);
            UIManager.Instance.ShowHud(HUDCategory.HUDCategorySuccess);
            Debug.Log("Restore success!");
        }
        else{
            RestorePurchases();
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("没出初始化");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            IAppleExtensions apple = extension.GetExtension<IAppleExtensions>();

            UIManager.Instance.ToggleLoading(true);
            // Each restored transaction comes back through ProcessPurchase, which sets isNoAds;
            // HandleRestored receives only the overall result and hides the overlay.
            apple.RestoreTransactions(HandleRestored);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            //Google Play 没有恢复内购机制
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    void HandleRestored(bool result)
    {
        UIManager.Instance.ToggleLoading(false);

        if (result)
        {
            Debug.Log("Restore success!");
            UIManager.Instance.ShowHud(HUDCategory.HUDCategorySuccess);
        }
        else
        {
            Debug.Log("Restore Failed!");
            UIManager.Instance.ShowHud(HUDCategory.HUDCategoryFail);
        }
    }

    public void ClosePanel_Shop()
    {
        // Deactivating the object also disables this component; the loading overlay is hidden in
        // case a purchase or restore was still showing it.
        gameObject.SetActive(false);
        UIManager.Instance.ToggleLoading(false);
    }
}
