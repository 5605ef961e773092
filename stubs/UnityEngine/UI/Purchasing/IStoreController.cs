// Stand-in for UnityEngine.Purchasing.IStoreController (Unity IAP): starts purchases and confirms pending ones.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void InitiatePurchase(string productId, string payload);
        void ConfirmPendingPurchase(Product product);
    }
}
