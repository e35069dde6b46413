/*
 * Wraps Unity IAP: it registers the configured consumable and non-consumable product IDs, starts
 * purchases and reports their outcome. The first instance initializes the store in Awake, and the
 * GameObject is kept across scene loads. Store references arrive later in OnInitialized, and
 * buying does nothing until then. A Buy call remembers the product index and a callback.
 * ProcessPurchase validates the receipt locally, then matches the purchased ID against the
 * remembered index to pick the consumable or non-consumable success path, which invokes the
 * callback once. Every processed purchase is reported to the store as complete.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.SocialPlatforms;

public class IAPManager : MonoBehaviour, IStoreListener {
    public static IAPManager instance;

    /// <summary>
    /// Static, so all instances share them; both stay null until OnInitialized.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider; // Cached Purchasing references

    /// <summary>
    /// Shared by both product arrays. Only one pending purchase is tracked, since each Buy call
    /// overwrites this index and the callback.
    /// </summary>
    private int currentProductIndex;

    [SerializeField]
    private string[] NC_PRODUCTS;
    [SerializeField]
    private string[] C_PRODUCTS;

    private Action actionCallback;
    public delegate void OnFailedPurchase(Product product, PurchaseFailureReason failureReason);
    private static Action<bool> hv;
    

    /// <summary>Singleton</summary>
    void Awake() {
        if (instance == null) {
            instance = this;
            InitializePurchasing();
        }
        // Runs for every instance, including later duplicates that don't become the singleton.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// hasReceipt is true once the store holds a receipt for the product; this requires
    /// initialization first.
    /// </summary>
    private bool CheckBuyState(string id) {
        var product = m_StoreController.products.WithID(id);
        if (product.hasReceipt) {
            return true;
        }
        else {
            return false;
        }

    }

    private void InitializePurchasing() {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach(string p in C_PRODUCTS)
            builder.AddProduct(p, ProductType.Consumable);

        foreach(string np in NC_PRODUCTS)
            builder.AddProduct(np, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized() {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable(int index, Action callback) {
        currentProductIndex = index;
        actionCallback = callback;
        BuyProductID(C_PRODUCTS[index]);
    }

    public void BuyNonConsumable(int index, Action callback) {
        currentProductIndex = index;
        actionCallback = callback;
        BuyProductID(NC_PRODUCTS[index]);
    }

    /// <summary>Покупка итемов</summary>
    /// <param name="productId">ID покупаемого продукта</param>
    private void BuyProductID(string productId) {
        // Before initialization the call returns silently, so no callback and no failure is
        // reported.
        if (IsInitialized()) {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                // Goes to the same handler the store calls, so a missing product is logged with
                // null in place of its ID.
                OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
            }
        }
    }

    /// <summary>
    /// Восстановление продуктов которые были приобретены в прошлом(Требуется для iOS)
    /// </summary>
    public void RestorePurchases() {
        if (!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring runs only on Apple platforms, and its callback only logs the result.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        bool validPurchase = true;

        // The validator checks the receipt against the tangle data and this app's bundle
        // identifier. A failed check throws IAPSecurityException, which is caught below.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.bundleIdentifier);

        try {
            // On Google Play, result will have a single product Id.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(e.purchasedProduct.receipt);

            Debug.Log("Receipt is valid. Contents:");

            foreach (IPurchaseReceipt productReceipt in result) {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException) {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }

        if (validPurchase) {
            // Uses ordinal comparison against the entry at the remembered index, checking
            // consumables first; an ID that matches neither is only logged.
            if (C_PRODUCTS.Length > 0 && string.Equals(e.purchasedProduct.definition.id, C_PRODUCTS[currentProductIndex], StringComparison.Ordinal)) {
                OnSuccessC(e);
            }
            else if (NC_PRODUCTS.Length > 0 && string.Equals(e.purchasedProduct.definition.id, NC_PRODUCTS[currentProductIndex], StringComparison.Ordinal)) {
                OnSuccessNC(e);
            }
            else {
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", e.purchasedProduct.definition.id));
            }
        }

        // Complete is also returned for invalid receipts and unrecognized IDs, so none of them
        // stays pending.
        return PurchaseProcessingResult.Complete;
    }

    private void OnSuccessC(PurchaseEventArgs args) {
        if (actionCallback != null) {
            actionCallback.Invoke();
            // Clearing the callback keeps a later purchase from running it a second time.
            actionCallback = null;
        }
        Debug.Log(C_PRODUCTS[currentProductIndex] + " Buyed!");
    }

    private void OnSuccessNC(PurchaseEventArgs args) {
        // Only the first non-consumable runs the callback; other indices pass without invoking it
        // or logging.
        if (currentProductIndex == 0) {
            if (actionCallback != null) {
                actionCallback.Invoke();
                actionCallback = null;
            }
            Debug.Log(NC_PRODUCTS[currentProductIndex] + " Buyed!");
        }
    }

    /// <summary>
    /// Virtual so a subclass can change failure handling; this version logs the store-specific ID.
    /// </summary>
    protected virtual void OnFailedP(Product product, PurchaseFailureReason failureReason) {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product != null ? product.definition.storeSpecificId : "null", failureReason));
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        OnFailedP(product, failureReason);
    }
}
