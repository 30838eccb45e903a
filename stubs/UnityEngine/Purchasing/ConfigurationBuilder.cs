// Stand-in for Unity IAP's ConfigurationBuilder, IPurchasingModule and StandardPurchasingModule: the product list handed to UnityPurchasing.Initialize.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>
        /// Stand-in only, for tests: false (the default) makes every purchase fail with PaymentDeclined;
        /// true makes purchases succeed. Only a test's own call may set it; the game and the player never do.
        /// </summary>
        public static bool TestPays;

        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }
}
