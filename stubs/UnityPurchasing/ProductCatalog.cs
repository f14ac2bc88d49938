// Stands in for Unity IAP's product catalog (UnityEngine.Purchasing.ProductCatalog), read from JSON by JsonUtility.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    [Serializable]
    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
    }

    [Serializable]
    public class ProductCatalog
    {
        public List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allValidProducts =>
            products.Where(p => !string.IsNullOrEmpty(p.id)).ToList();
    }
}
