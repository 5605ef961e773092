using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Manager;
using UnityEngine;
using UnityEngine.Purchasing;
using static FensaRo.Garrison.Utils.MySqlSerialization;

/// <summary>
/// Sells the real-money store items through the app store (Unity IAP). The products are the
/// IAP products of info_product.json. A paid purchase is sent to the game server (IAPAction) and
/// kept pending with the store until the server confirms it.
/// </summary>
public class UnityIAPHelper : MonoBehaviour, IStoreListener
{
    private IStoreController controller;
    private readonly HashSet<string> awaitingServer = new HashSet<string>();

    public void UnityIAPInit()
    {
        List<IAPProductInfo> products = GarrisonSingleton<StoreItemManager>.Instance == null
            ? null : GarrisonSingleton<StoreItemManager>.Instance.GetIAPProduct();
        if (products == null || products.Count == 0)
        {
            Debug.LogWarning("no IAP products to sell");
            return;
        }
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (IAPProductInfo product in products)
        {
            builder.AddProduct(product.element.productid, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Starts buying the IAP product of a store item; callBackInfo travels with the purchase.
    /// </summary>
    public void UnityIAPPay(string storeID, string callBackInfo)
    {
        IAPProductInfo product = FindProduct(storeID);
        if (controller == null || product == null)
        {
            Debug.LogErrorFormat("store item {0} cannot be bought now", storeID);
            UIMessageView.ToggleBlockScreen(false);
            return;
        }
        controller.InitiatePurchase(product.element.productid, callBackInfo);
    }

    /// <summary>
    /// The price shown for a real-money store item.
    /// </summary>
    public string GetProductPriceFromStoreId(string storeID, int quantity)
    {
        IAPProductInfo product = FindProduct(storeID);
        return (product == null ? quantity : product.element.price).ToString("N0");
    }

    /// <summary>
    /// The server accepted the purchase: the store may finish it.
    /// </summary>
    public void ConfirmPendingPurchase(string transactionID)
    {
        if (controller == null)
        {
            return;
        }
        foreach (Product product in controller.products.all)
        {
            if (product.transactionID == transactionID)
            {
                controller.ConfirmPendingPurchase(product);
                return;
            }
        }
    }

    /// <summary>
    /// The server answered for this purchase, whether it accepted it or not.
    /// </summary>
    public void ResponseReceived(string transactionID)
    {
        awaitingServer.Remove(transactionID);
        UIMessageView.ToggleBlockScreen(false);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogErrorFormat("store failed to start: {0}", error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;
        awaitingServer.Add(product.transactionID);
        NMOperation.IAPAction command = NMOperation.IAPAction.CreateCommand<NMOperation.IAPAction>();
        command.Request.TransactionID = product.transactionID;
        command.Request.Receipt = product.receipt;
        command.Request.ProductID = product.definition.id;
        command.Request.Platform = (int)PaymentPlatform.GOOGLEPLAY;
        NetworkManager.Instance.QueryServerEvent(command, true);
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.LogWarningFormat("purchase of {0} failed: {1}", product.definition.id, reason);
        UIMessageView.ToggleBlockScreen(false);
    }

    private IAPProductInfo FindProduct(string storeID)
    {
        List<IAPProductInfo> products = GarrisonSingleton<StoreItemManager>.Instance == null
            ? null : GarrisonSingleton<StoreItemManager>.Instance.GetIAPProduct();
        return products == null ? null : products.Find(p => p.element.storeid == storeID);
    }
}
