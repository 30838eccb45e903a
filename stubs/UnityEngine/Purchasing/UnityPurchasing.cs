// Stand-in for Unity IAP's UnityPurchasing, store listener/controller/extension interfaces and result types: a billing stand-in that answers unpaid.
using System;
using System.Linq;

namespace UnityEngine.Purchasing
{
    // The stand-in store never fails to initialize, so no reason is ever given.
    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        /// <summary>Calls listener.OnInitialized at once, with every product of the builder available.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder);
            // OnInitialized runs synchronously inside Initialize in this stub, before Initialize
            // returns; Unity IAP reports initialization later, asynchronously, once the store has
            // answered.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The stand-in store. Every purchase calls OnPurchaseFailed(product, PaymentDeclined), unless a test set
    /// StandardPurchasingModule.TestPays, when it calls ProcessPurchase. Restoring replays the non-consumables
    /// paid in this store, then reports success.
    /// </summary>
    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;
        private readonly Product[] products;

        public StandInStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            products = builder.products.Select(d => new Product(d, true)).ToArray();
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.FirstOrDefault(p => p.definition.id == productId) ?? new Product(new ProductDefinition(productId, ProductType.Consumable), false));
        }

        private void InitiatePurchase(Product product)
        {
            if (!product.availableToPurchase)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
            }
            else if (!StandardPurchasingModule.TestPays)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
            else
            {
                product.hasReceipt = product.definition.type != ProductType.Consumable;
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product product in products.Where(p => p.hasReceipt))
            {
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            if (callback != null)
            {
                // The restore always reports true in this stub, whereas Unity IAP's Apple
                // extension passes false when restoring fails.
                callback(true);
            }
        }
    }
}
