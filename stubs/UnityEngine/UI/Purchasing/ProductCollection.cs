// Stand-in for UnityEngine.Purchasing.ProductCollection (Unity IAP): the configured products, found by id.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Lacks Unity's set and WithStoreSpecificID members.
    /// </summary>
    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product[] all
        {
            get { return products.ToArray(); }
        }

        public Product WithID(string id)
        {
            return products.Find(p => p.definition.id == id);
        }
    }
}
