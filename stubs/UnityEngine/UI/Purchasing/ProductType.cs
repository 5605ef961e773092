// Stand-in for UnityEngine.Purchasing.ProductType (Unity IAP): whether a product is used up, kept or renewed.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
