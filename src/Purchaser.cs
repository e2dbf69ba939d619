/*
 * Sets up Unity IAP with a remove-ads non-consumable and a subscription that has per-store IDs,
 * then buys or restores these on request. Initialization is asynchronous:
 * UnityPurchasing.Initialize reports back through OnInitialized or OnInitializeFailed. The static
 * controller and extension references are set only on success, and the purchase and restore paths
 * check them first. Completed purchases arrive in ProcessPurchase, which acts only on the
 * remove-ads ID.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

//IAP
public class Purchaser : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    //商品ID
    public static string kProductIDConsumable = "consumable";   
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";
    public static string kProductIDRemoveAD = "remove_ad";

    /// <summary>
    /// Store-specific identifiers that InitializePurchasing maps to the generic subscription ID.
    /// </summary>
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    //对应价格显示Text
    public Text removeText;
    //对应按钮
    public Button removeAdsButton;

    //IAP建造者
    private ConfigurationBuilder builder;


    void Start()
    {
        // The controller reference is static and outlives instances, so a later Purchaser finds it
        // set and skips initialization.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    /// <summary>  
    /// 初始化构造器  
    /// </summary>  
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        // The standard module selects the store for the current platform.
        builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //添加商品.第一个参数是商品Id,第二个参数是商品类型  
        builder.AddProduct(kProductIDRemoveAD, ProductType.NonConsumable);

        // The IDs collection gives the subscription a different identifier on each of the two
        // stores.
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs(){{ kProductNameAppleSubscription, AppleAppStore.Name },{ kProductNameGooglePlaySubscription, GooglePlay.Name },});

        //购买监听：OnInitialized为成功，OnInitializeFailed为失败，ProcessPurchase为处理成功。  
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    //Purchase  
    public void BuyConsumable()
    {
        BuyProductID(kProductIDConsumable);
    }

    /// <summary>  
    /// 购买非消耗品.  
    /// </summary>  
    public void BuyNonConsumable()
    {
        BuyProductID(kProductIDNonConsumable);
    }

    /// <summary>  
    /// 购买订阅.  
    /// </summary>  
    public void BuySubscription()
    {
        BuyProductID(kProductIDSubscription);

    }

    public void BuyRemoveAds()
    {
        BuyProductID(kProductIDRemoveAD);
    }

    /// <summary>  
    /// 通过商品Id购买  
    /// </summary>  
    /// <param name="productId">商品Id</param>  
    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            //Product存储商品信息
            Product product = m_StoreController.products.WithID(productId);
            // A product can exist yet be unavailable, so both checks run before InitiatePurchase.
            // The result then arrives through ProcessPurchase or OnPurchaseFailed.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>  
    /// 还原购买  
    /// </summary>  
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        //苹果IOS的处理方式  
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Restoring is explicit only on Apple platforms. Restored products come back through
            // ProcessPurchase, so the remove-ads effect is applied again there.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect  
            // a confirmation response in the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.  
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>  
    /// Called when Unity IAP is ready to make purchases  
    /// 监听成功  
    /// </summary>  
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // Purchasing has succeeded initializing. Collect our Purchasing references.  
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Fills the price label with the store's localized price for remove-ads and enables the
        // button only once the store is ready.
        Product product = m_StoreController.products.WithID(kProductIDRemoveAD);
        if (removeText)
        {
            removeText.text = product.metadata.localizedPriceString;
            removeAdsButton.interactable = true;
        }
    }

    /// <summary>  
    /// 失败调用  
    /// </summary>  
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // On failure the label shows a failure word, and the button is left as it was.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        if (removeText)
        {
            removeText.text = "failed";
        }
    }

    /// <summary>  
    /// 购买成功处理方法（关键方法）  
    /// </summary>  
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {


        // Ordinal comparison matches the product ID exactly, without culture rules.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDRemoveAD, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GM.Instance.RemoveAds();
        }
        // Complete tells Unity IAP the purchase is finished and need not be delivered again. It is
        // returned for every ID, including ones that trigger nothing here.
        return PurchaseProcessingResult.Complete;//返回指示此方法已处理完成


    }

    /// <summary>  
    /// 购买失败方法  
    /// </summary>  
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing   
        // this reason with the user to guide their troubleshooting actions.  
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
