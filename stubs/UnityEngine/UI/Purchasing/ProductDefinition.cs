// Stand-in for UnityEngine.Purchasing.ProductDefinition (Unity IAP): a product's id and type.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get { return id; } }
        public ProductType type { get; }
    }
}
