// Stand-ins for the ad, billing, analytics and rating-prompt services. None of them reaches a
// server: ads answer ready and report Finished; the store initialises with the products added,
// declines every purchase (unpaid) and restores no receipts, unless a test's own call sets
// Services.StorePaid; analytics and the rate box print a line.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine
{
    public static class Services
    {
        /// <summary>Only a test sets this: the store then answers paid and keeps a receipt.</summary>
        public static bool StorePaid;

        internal static void Reset()
        {
            StorePaid = false;
            Purchasing.StoreStandIn.products.Clear();
            Purchasing.IAPButton.IAPButtonStoreManager.instance = null;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;
        public static void Show(string placementId, ShowOptions options)
        {
            Engine.Log("[ad] " + placementId);
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string name) => CustomEvent(name, null);
        public static void CustomEvent(string name, IDictionary<string, object> data)
        {
            string args = data == null ? "" : " " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value));
            Engine.Log("[analytics] " + name + args);
        }
    }
}

namespace PaperPlaneTools
{
    public class Alert { }

    public class RateBox
    {
        public static RateBox Instance { get; } = new RateBox();
        public void Show() => UnityEngine.Engine.Log("[rate box] shown");
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public class ProductDescription { }
    public interface IPurchasingModule { }
    public interface IStoreExtension { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
        public bool hasReceipt;
    }

    public class ProductCollection
    {
        public Product WithID(string id) => StoreStandIn.products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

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
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    /// <summary>The store: declines unless Services.StorePaid; a restore succeeds with the receipts it holds.</summary>
    internal class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static List<Product> products = new List<Product>();
        readonly Action<Product, bool> report;

        internal StoreStandIn(IEnumerable<ProductDefinition> definitions, Action<Product, bool> report)
        {
            foreach (ProductDefinition d in definitions)
                if (products.All(p => p.definition.id != d.id)) products.Add(new Product { definition = d });
            this.report = report;
        }

        readonly ProductCollection collection = new ProductCollection();
        ProductCollection IStoreController.products => collection;

        public void InitiatePurchase(Product product)
        {
            Engine.Log("[store] purchase " + product.definition.id + ": " + (Services.StorePaid ? "paid" : "declined"));
            if (Services.StorePaid) product.hasReceipt = true;
            report(product, Services.StorePaid);
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        public void RestoreTransactions(Action<bool> callback)
        {
            Engine.Log("[store] restore: " + products.Count(p => p.hasReceipt) + " receipts");
            // A real restore also calls ProcessPurchase for each restored product; here only the
            // callback runs, always with true, and no listener hears of the receipts.
            callback(true);
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreStandIn store = null;
            store = new StoreStandIn(builder.products, (product, paid) =>
            {
                if (paid) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
            // Here OnInitialized runs before Initialize returns; the real service answers later,
            // after reaching the store.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The billing package's purchase button: a click buys its product and reports the result.</summary>
    public class IAPButton : MonoBehaviour
    {
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        [NonSerialized] public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        [NonSerialized] public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Start()
        {
            IAPButtonStoreManager.Instance.Add(productId);
            GetComponent<UI.Button>()?.onClick.AddListener(Purchase);
        }

        void Purchase() => IAPButtonStoreManager.Instance.Buy(this);

        public class IAPButtonStoreManager
        {
            internal static IAPButtonStoreManager instance;
            public static IAPButtonStoreManager Instance => instance ?? (instance = new IAPButtonStoreManager());
            StoreStandIn store;
            IAPButton buyer;

            public IExtensionProvider ExtensionProvider => Store;
            StoreStandIn Store => store ?? (store = new StoreStandIn(new ProductDefinition[0], Report));

            internal void Add(string id) => store = new StoreStandIn(new[] { new ProductDefinition { id = id, storeSpecificId = id, type = ProductType.NonConsumable } }, Report);

            public Product GetProduct(string id) => ((IStoreController)Store).products.WithID(id);

            internal void Buy(IAPButton button)
            {
                buyer = button;
                Product product = GetProduct(button.productId);
                if (product != null) Store.InitiatePurchase(product);
            }

            void Report(Product product, bool paid)
            {
                if (paid) buyer.onPurchaseComplete.Invoke(product);
                else buyer.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
