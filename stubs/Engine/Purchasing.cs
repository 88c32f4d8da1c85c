// Stand-in for Unity IAP, the app store's billing: the store answers on a later frame with the prices of
// Products.json beside this library, and never reports a purchase, so everything stays unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store listener here declares only OnInitialized; the Unity IAP listener also has
    /// OnInitializeFailed, ProcessPurchase and OnPurchaseFailed.
    /// </summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        /// <summary>
        /// The product type is ignored here, while Unity IAP keeps it with the product.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductMetadata metadata { get; internal set; }
    }

    public class ProductCollection
    {
        internal Dictionary<string, Product> byId;

        public Product WithID(string id) => byId.TryGetValue(id, out Product product) ? product : null;
    }

    public static class UnityPurchasing
    {
        class Store : IStoreController, IExtensionProvider
        {
            public ProductCollection products { get; set; }
        }

        /// <summary>
        /// Only ids that have a price in Products.json become products, so WithID gives null for
        /// the rest.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var prices = JsonSerializer.Deserialize<Dictionary<string, string>>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Products.json")));
            var store = new Store
            {
                products = new ProductCollection
                {
                    byId = builder.ids.Where(prices.ContainsKey).ToDictionary(id => id,
                        id => new Product { metadata = new ProductMetadata { localizedPriceString = prices[id] } })
                }
            };
            Engine.nextFrame.Add(() => listener.OnInitialized(store, store));
        }
    }
}
