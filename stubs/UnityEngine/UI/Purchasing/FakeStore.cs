// Stand-in for the app store behind Unity IAP (a billing service): nothing is paid, so every purchase
// fails as declined and no product is owned. Only a test's own SetPaidForTest call pays one purchase.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public class FakeStore : IStoreController, IExtensionProvider
    {
        private static readonly List<string> paidForTest = new List<string>();
        private static int lastTransaction;
        private readonly IStoreListener listener;
        private readonly List<Product> pending = new List<Product>();

        internal FakeStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            List<Product> list = new List<Product>();
            foreach (ProductDefinition d in definitions)
            {
                list.Add(new Product(d));
            }
            products = new ProductCollection(list);
        }

        // For tests only: the next purchase of this product is paid.
        public static void SetPaidForTest(string productId)
        {
            lock (paidForTest)
            {
                paidForTest.Add(productId);
            }
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(productId, "");
        }

        public void InitiatePurchase(string productId, string payload)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (pending.Contains(product))
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            bool paid;
            lock (paidForTest)
            {
                paid = paidForTest.Remove(productId);
            }
            if (!paid)
            {
                Debug.Log("[Store] purchase of " + productId + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = "fake-" + (++lastTransaction);
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", "FakeStore" }, { "TransactionID", product.transactionID }, { "Payload", payload ?? "" }
            });
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
            {
                pending.Add(product);
            }
        }

        public void ConfirmPendingPurchase(Product product)
        {
            // Only drops the product from the pending list; Unity IAP would also tell the store
            // the purchase is finished.
            pending.Remove(product);
        }
    }
}
