/*
 * Acts on store purchase results. A product with id "no_ads" or "noAds" turns ads off, saves game
 * data, hides the spinner and shows a thank-you; a failure hides the spinner and shows a failure
 * message. Restores run only on iPhone, macOS and tvOS players, through the Apple extension of the
 * IAP button store manager. A successful restore removes ads if either id has a receipt and counts
 * as a failure otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class PurchaseManager : MonoBehaviour
{
    GameController gc;
    public GameObject spinner;

    void Start()
    {
        gc = GameController.instance;      
    }

    public void Fulfill(Product product)
    {
        // A null product is ignored without any message.
        if (product != null)
        {
            switch (product.definition.id)
            {
                case "no_ads":
                case "noAds":
                    RemoveAds();
                    break;

                default:
                    Debug.Log(string.Format("Unrecognized productId \"{0}\"", product.definition.id));
                    break;
            }
        }
    }

    void RemoveAds()
    {
        Debug.Log("You Removed Ads!");
        // Saving right after clearing the flag keeps the no-ads state across sessions.
        gc.adsEnabled = false;
        gc.SaveGameData();
        spinner.SetActive(false);
        gc.ui.DisplayThankYou();
    }

    public void Failed()
    {
        Debug.Log("Purchase failed");
        spinner.SetActive(false);
        gc.ui.DisplayFailedPurchase();
    }

    public void RestoreTransactions()
    {
        Debug.Log("Attempting restore");
        // On any other platform the call only logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.tvOS)
        {
            IAppleExtensions appleExtensions = IAPButton.IAPButtonStoreManager.Instance.ExtensionProvider.GetExtension<IAppleExtensions>();
            appleExtensions.RestoreTransactions(OnTransactionsRestored);
        }
    }

    void OnTransactionsRestored(bool success)
    {
        if(success)
        {
            Debug.Log("Transactions restored " + success.ToString());
            if (OwnsNoAds())
            {
                RemoveAds();
            }
            else
            {
                Failed();
            }
        }
        else
        {
            Failed();
        }
    }

    bool OwnsNoAds()
    {
        var storeManager = IAPButton.IAPButtonStoreManager.Instance;
        // Checks both ids that Fulfill accepts; a receipt on either one is enough.
        foreach (string id in new[] { "no_ads", "noAds" })
        {
            Product product = storeManager.GetProduct(id);
            if (product != null && product.hasReceipt) return true;
        }
        return false;
    }

    void OnProductsRetrieved(List<ProductDescription> products)
    {
            // When products are retrieved, the only action is to hide the spinner.
            spinner.SetActive(false);
            Debug.Log("Stop Spinner");
    }
}
