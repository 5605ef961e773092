// Stand-in for UnityEngine.Purchasing.PurchaseProcessingResult (Unity IAP): whether the game finished a purchase or keeps it pending until confirmed.
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }
}
