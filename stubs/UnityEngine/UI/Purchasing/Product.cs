// Stand-in for UnityEngine.Purchasing.Product (Unity IAP): a store product and, once paid, its receipt and transaction id.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; internal set; }
        // JSON with Store, TransactionID and Payload, as the stores give it.
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }
}
