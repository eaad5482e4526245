// Stand-in for Unity IAP (UnityEngine.Purchasing): no store is reached. Initialize hands back the
// configured products; a purchase answers unpaid (OnPurchaseFailed) unless a test's own call has
// approved the next payment. Restore finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public void AddProduct(string id, ProductType type) =>
            products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id, type = type }, metadata = new ProductMetadata { localizedTitle = id } });
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public decimal localizedPrice;
        public string localizedPriceString = "", localizedTitle = "", localizedDescription = "";
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase = true;
        public string receipt, transactionID;
    }

    public class ProductCollection
    {
        internal List<Product> all;
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        static bool approved;

        /// <summary>For a test's own call only: the next purchase is paid.</summary>
        public static void ApproveNextPayment() => approved = true;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = new ProductCollection { all = builder.products } };
            // OnInitialized runs before Initialize returns here, while Unity IAP calls it later,
            // once the store has replied.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            public ProductCollection products { get; internal set; }

            /// <summary>
            /// The failure or ProcessPurchase call comes before InitiatePurchase returns, unlike
            /// Unity IAP's later callbacks, and the value ProcessPurchase returns is not used.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                Debug.Log("Store: purchase " + product.definition.id + (approved ? " paid" : " unpaid"));
                if (!approved)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                approved = false;
                product.transactionID = Guid.NewGuid().ToString();
                product.receipt = "{\"Store\":\"stand-in\",\"TransactionID\":\"" + product.transactionID + "\"}";
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("Store: nothing to restore");
                callback(false);
            }
        }
    }
}
