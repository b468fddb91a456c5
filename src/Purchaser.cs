using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CompleteProject
{
    /// <summary>
    /// In-app billing for the store. InAppPaymentScript fills productsIDS from the "GAP" catalogue
    /// and calls initINAPP; the store view sets storeScript and buys through BuyProductID. A paid
    /// purchase goes back to the store script, which sends it to the server with "PUR".
    /// </summary>
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        public List<string> productsIDS = new List<string>();
        public newStoreScript storeScript;

        private IStoreController storeController;
        private IExtensionProvider storeExtensionProvider;

        public void initINAPP()
        {
            if (isInitialized())
            {
                return;
            }
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Store product ids are the lower-cased "pen" values, as the store view buys them.
            foreach (string productId in productsIDS)
            {
                builder.AddProduct(productId.ToLower(), ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        private bool isInitialized()
        {
            return storeController != null && storeExtensionProvider != null;
        }

        /// <summary>
        /// Gives the store view the local price of each product, keyed by product id.
        /// </summary>
        public void loadItemsData()
        {
            if (!isInitialized() || storeScript == null)
            {
                return;
            }
            foreach (Product product in storeController.products.all)
            {
                storeScript.storeProducts[product.definition.id] = product.metadata.localizedPriceString;
            }
        }

        public void BuyProductID(string productId)
        {
            Product product = isInitialized() ? storeController.products.WithID(productId) : null;
            if (product != null && product.availableToPurchase)
            {
                print("Purchasing product: " + product.definition.id);
                newStoreScript.responseState = "Purchasing";
                newStoreScript.isUpdatedTransactions = true;
                storeController.InitiatePurchase(product);
            }
            else
            {
                storeScript.pluginCallBack("Error: " + productId + " is not available to purchase");
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            print("In-app purchasing initialized");
            storeController = controller;
            storeExtensionProvider = extensions;
            loadItemsData();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            print("In-app purchasing failed to initialize: " + error);
        }

        /// <summary>
        /// A paid purchase: Android sends the purchase token and product id ("PUR" provider 2),
        /// iOS the receipt (provider 1).
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Product product = args.purchasedProduct;
            print("Purchased: " + product.definition.id);
            newStoreScript.responseState = "Purchased";
            newStoreScript.isRemovedTransactions = true;
#if UNITY_IOS
            storeScript.Purchased(product.receipt);
#else
            storeScript.pluginCallBack(product.transactionID + "," + product.definition.id);
#endif
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            print("Purchase failed: " + product.definition.id + " " + failureReason);
            newStoreScript.responseState = failureReason.ToString();
            newStoreScript.isRemovedTransactions = true;
            storeScript.pluginCallBack("Error: " + product.definition.id + " was not purchased (" + failureReason + ")");
        }
    }
}
