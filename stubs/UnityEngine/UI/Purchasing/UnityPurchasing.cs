// Stand-in for UnityEngine.Purchasing.UnityPurchasing (Unity IAP): starts the store (the FakeStore) with the configured products.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            FakeStore store = new FakeStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }
}
