/*
 * Sells the store's products through Unity IAP and grants each one when the store confirms
 * payment. Awake registers the products and starts the store, whose answer comes back through
 * OnInitialized or OnInitializeFailed. Until OnInitialized runs, purchases and restores are only
 * logged. Each paid product reaches ProcessPurchase, which changes the game manager's persistent
 * data, saves it through the identity manager and refreshes the upper bar. Gem packs add gems, the
 * superhero raises an event for its listener, and disabling ads grants nothing beyond the shared
 * flag.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the real-money products through the store and grants them once paid. Any paid purchase
/// marks <see cref="PersistentData.realPurchaseMade"/>, which also turns the ads off.
/// </summary>
[Prefab("PurchaseManager", true)]
public class PurchaseManager : Singleton<PurchaseManager>, IStoreListener
{
    #region Products

    private const string ProductGemsFew = "gems_few";
    private const string ProductGemsMedium = "gems_medium";
    private const string ProductGemsMany = "gems_many";
    private const string ProductDisableAds = "disable_ads";
    private const string ProductSuperhero = "superhero";

    /// <summary>
    /// Gems granted by each gem pack.
    /// </summary>
    private const int GemsFew = 500;
    private const int GemsMedium = 1500;
    private const int GemsMany = 5000;

    #endregion

    #region Fields

    /// <summary>
    /// Stays null until OnInitialized, so Purchase checks it before every sale.
    /// </summary>
    private IStoreController storeController;
    /// <summary>
    /// Also set only by OnInitialized; RestorePurchases checks it before asking for the Apple
    /// extension.
    /// </summary>
    private IExtensionProvider storeExtensions;

    #endregion

    #region Events

    /// <summary>
    /// Raised when the superhero product has been paid; the open unlock popup grants the hero.
    /// </summary>
    public event Action OnSuperheroPurchased = delegate { };

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        // The ids registered here must match the cases in ProcessPurchase, because an id with no
        // case is logged and granted nothing.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(ProductGemsFew, ProductType.Consumable);
        builder.AddProduct(ProductGemsMedium, ProductType.Consumable);
        builder.AddProduct(ProductGemsMany, ProductType.Consumable);
        builder.AddProduct(ProductDisableAds, ProductType.NonConsumable);
        builder.AddProduct(ProductSuperhero, ProductType.Consumable);

        // Starts the store with this object as its listener; the result arrives later, not during
        // this call.
        UnityPurchasing.Initialize(this, builder);
    }

    #endregion

    #region Purchases

    public void Purchase_GEMS_FEW()
    {
        Purchase(ProductGemsFew);
    }

    public void Purchase_GEMS_MEDIUM()
    {
        Purchase(ProductGemsMedium);
    }

    public void Purchase_GEMS_MANY()
    {
        Purchase(ProductGemsMany);
    }

    public void Purchase_DISABLE_ADS()
    {
        Purchase(ProductDisableAds);
    }

    public void Purchase_SUPERHERO()
    {
        Purchase(ProductSuperhero);
    }

    /// <summary>
    /// Asks the store to restore the purchases made on another device (Apple stores); the store
    /// grants them again through <see cref="ProcessPurchase"/>.
    /// </summary>
    public void RestorePurchases()
    {
        if (storeExtensions == null)
        {
            Debug.Log("PurchaseManager: the store is not ready to restore purchases.");
            return;
        }

        storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            Debug.Log("PurchaseManager: restore " + (result ? "finished." : "failed."));
        });
    }

    private void Purchase(string productId)
    {
        if (storeController == null)
        {
            Debug.Log("PurchaseManager: the store is not ready to sell " + productId);
            return;
        }

        // The outcome comes back through ProcessPurchase on success or OnPurchaseFailed otherwise.
        storeController.InitiatePurchase(productId);
    }

    #endregion

    #region IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("PurchaseManager: the store failed to initialize: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The grants below are made on the object returned here, and that object is what gets
        // saved afterwards.
        PersistentData persistentData = Singleton<GameManager>.Instance.PersistentData;
        string productId = args.purchasedProduct.definition.id;

        switch (productId)
        {
            case ProductGemsFew:
                // The pack adds to the balance rather than replacing it: 120 gems plus gems_medium
                // gives 1620.
                persistentData.gems += GemsFew;
                break;
            case ProductGemsMedium:
                persistentData.gems += GemsMedium;
                break;
            case ProductGemsMany:
                persistentData.gems += GemsMany;
                break;
            case ProductDisableAds:
                // Nothing more to grant: the flag set below turns the ads off.
                break;
            case ProductSuperhero:
                // The event starts with an empty delegate, so raising it with no listener grants
                // nothing and does not throw.
                OnSuperheroPurchased();
                break;
            default:
                Debug.Log("PurchaseManager: unknown product " + productId);
                // Completes the transaction without setting the flag or saving, so the store
                // treats it as finished.
                return PurchaseProcessingResult.Complete;
        }

        // Set for every known product, gem packs included, not only for disable_ads.
        persistentData.realPurchaseMade = true;
        // Saves under the type's name, on the device and in the cloud when signed in; a failure is
        // reported only through the identity manager's events.
        PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save(persistentData);

        // Refreshes the upper bar, if one is in the scene, so it shows the new balance at once.
        UpperBarDecoration upperBar = FindObjectOfType<UpperBarDecoration>();

        if (upperBar != null)
        {
            upperBar.UpdateUI();
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("PurchaseManager: purchase of " + product.definition.id + " failed: " + failureReason);
    }

    #endregion
}
