/*
 * Wraps Unity IAP as a singleton. Init registers a remove-ads non-consumable and a VIP
 * subscription and starts initialization; OnInitialized then stores the controller and extensions
 * that every purchase, price and receipt query depends on. Purchase shows a loading popup and
 * hands off to the store, whose answer arrives at ProcessPurchase or OnPurchaseFailed, and both of
 * these hide the popup. A purchase whose receipt validates re-evaluates subscription state and
 * raises OnPurchaseCompleted, and a non-subscription purchase is also reported through the SDK
 * manager. Subscription age milestones are kept in PlayerPrefs so HasAds and other callers can
 * read them across sessions.
 */
using GarnoNo;
using GarnoNo.Popup;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace GarnoNo
{
    public class PurchaseManager : MonoSingleton<PurchaseManager>, IStoreListener
    {
        /// <summary>
        /// Prefab cloned on each ShowLoadingPopup; loadingPopup holds the live clone, or null when
        /// none is shown.
        /// </summary>
        [SerializeField] private PopupLoading loadingPopupTemplate;
        private PopupLoading loadingPopup;

        /// <summary>
        /// Raised from ProcessPurchase with the purchased product's definition id, and only after
        /// its receipt validates.
        /// </summary>
        public UnityAction<string> OnPurchaseCompleted;
        /// <summary>
        /// Raised only from OnInitialized, so a failed initialization never fires it.
        /// </summary>
        public UnityAction OnPurchaseInitialized;

        private IStoreController controller;
        private IExtensionProvider extensions;

        /// <summary>
        /// Whole days since the renewing subscription's purchase time, written by
        /// CheckIfSubscriptionIsActive; it stays 0 until a renewing receipt is found.
        /// </summary>
        public int TotalSubscriptionTime = 0;

        /// <summary>
        /// Ads show only when there is no remove-ads receipt, no active renewing subscription and
        /// no persisted charged flag. Before initialization the receipt and subscription checks
        /// both yield false, so the result then rests on the PlayerPrefs flag alone.
        /// </summary>
        public bool HasAds => !CheckIfItemPurchased("removeads") && !IsSubActive && !HasSubscriptionCharged;


        private bool isSubActive = false;
        /// <summary>
        /// Cached rather than computed on each read; it is refreshed in Init, in OnInitialized and
        /// after each valid purchase.
        /// </summary>
        public bool IsSubActive
        {
            get => isSubActive;
            private set => isSubActive = value;
        }

        /// <summary>
        /// Persisted as 0/1 in PlayerPrefs so it survives restarts; within this class it is only
        /// ever set to true, once a renewing subscription is more than three days old.
        /// </summary>
        public bool HasSubscriptionCharged
        {
            get => PlayerPrefs.GetInt("HasSubscriptionChargedKey", 0) == 1;
            private set => PlayerPrefs.SetInt("HasSubscriptionChargedKey", value ? 1 : 0);
        }

        /// <summary>
        /// Uses the same persistence scheme and is set once the subscription is more than 14 days
        /// old (1,209,600 seconds).
        /// </summary>
        public bool Has2WeeksSubscriptionPassed
        {
            get => PlayerPrefs.GetInt("Has2WeeksSubscriptionPassedKey", 0) == 1;
            private set => PlayerPrefs.SetInt("Has2WeeksSubscriptionPassedKey", value ? 1 : 0);
        }

        /// <summary>
        /// Set past 28 days (2,419,200 seconds); none of these milestone flags is cleared in this
        /// class.
        /// </summary>
        public bool Has4WeeksSubscriptionPassed
        {
            get => PlayerPrefs.GetInt("Has4WeeksSubscriptionPassedKey", 0) == 1;
            private set => PlayerPrefs.SetInt("Has4WeeksSubscriptionPassedKey", value ? 1 : 0);
        }

        /// <summary>
        /// Each product uses one id for both its Google Play and its Mac App Store entry.
        /// UnityPurchasing.Initialize completes asynchronously through OnInitialized or
        /// OnInitializeFailed.
        /// </summary>
        public override void Init()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            builder.AddProduct("removeads", 
                ProductType.NonConsumable, new IDs
            {
                {"removeads", GooglePlay.Name},
                {"removeads", MacAppStore.Name}
            });

            builder.AddProduct("com.belvotec.slingdrift.vip", ProductType.Subscription, new IDs
            {
                {"com.belvotec.slingdrift.vip", GooglePlay.Name},
                {"com.belvotec.slingdrift.vip", MacAppStore.Name}
            });

            UnityPurchasing.Initialize(this, builder);

            // controller is still null at this point, so this yields false; the real check runs
            // again in OnInitialized.
            IsSubActive = CheckIfSubscriptionIsActive();
        }

        public void RemoveAds()
        {
            Purchase("removeads");
        }

        // Subscribes a user for a VIP deal
        public void PurchaseVIP()
        {
            Purchase("com.belvotec.slingdrift.vip");
        }

        /// <summary>
        /// Does nothing beyond logging unless initialization has finished and the store reports the
        /// product as available; in that case no popup appears and neither callback is expected.
        /// </summary>
        public void Purchase(string productId)
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                var product = controller.products.WithID(productId);
                
                Debug.Log("Definition Id " + product.definition.id);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    // Hidden again by ProcessPurchase or OnPurchaseFailed; ShowLoadingPopup
                    // ignores repeat calls while one is already open.
                    ShowLoadingPopup();

                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    controller.InitiatePurchase(product);  
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("Purchase: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. 
                // Consider waiting longer or retrying initialization.
                Debug.Log("Purchase FAIL. Not initialized.");
            }
        }

        public string GetItemPriceText(string itemId)
        {
            // Returns "-" before initialization, and after it the localized price string from the
            // store metadata for the given id.
            return IsInitialized() ? controller.products.WithID(itemId).metadata.localizedPriceString : "-";
        }

        /// <summary>
        /// True when any store product with this definition id carries a receipt, which for the
        /// non-consumable remove-ads item means it is owned; false before initialization because
        /// controller is null.
        /// </summary>
        public bool CheckIfItemPurchased(string itemId)
        {
            if(controller == null) return false;

            foreach (var item in controller.products.all)
            {
                GooglePurchaseData googleData = new GooglePurchaseData(item.receipt);

                if (item.hasReceipt && item.definition.id == itemId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true at the first product with a receipt whose Google purchase JSON has
        /// autoRenewing equal to the string "true", after updating the day count and milestone
        /// flags from its purchaseTime. Receipts that are not renewing are logged and the scan
        /// continues; if none is found the result is false.
        /// </summary>
        private bool CheckIfSubscriptionIsActive()
        {
            if (controller == null) return false;

            foreach (var item in controller.products.all)
            {
                GooglePurchaseData googleData = new GooglePurchaseData(item.receipt);

                if (item.hasReceipt)
                {

                    Debug.Log("autoRenewing: " + googleData.json.autoRenewing);

                    if (googleData.json.autoRenewing == "true")
                    {

                        try
                        {
                            DateTime result;
                            DateTime.TryParse(googleData.json.purchaseTime, out result);

                            double time = (DateTime.UtcNow - result).TotalSeconds;
                            // Example: a purchaseTime 300,000 seconds ago gives
                            // TotalSubscriptionTime 3 (integer division by 86,400). It also sets
                            // the charged flag, since 300,000 exceeds 259,200 (three days), but it
                            // does not set the two-week flag.
                            TotalSubscriptionTime = (int)time / (86400);


                            // Can charge after 3 days
                            if (time > 3 * 24 * 60 * 60)
                            {
                                HasSubscriptionCharged = true;
                                Debug.Log("HasSubscriptionCharged true");
                            }

                            // Past 2 weeks
                            if (time > 2*7 * 24 * 60 * 60)
                            {
                                Has2WeeksSubscriptionPassed = true;
                            }

                            // Past 4 weeks
                            if (time > 4*7 * 24 * 60 * 60)
                            {
                                Has4WeeksSubscriptionPassed = true;
                            }


                        }
                        catch (Exception)
                        {

                        }
                        // The catch ignores any exception from the date handling, so a renewing
                        // receipt still counts as active.
                        return true;
                    }

                    Debug.Log(googleData.json.orderId);
                    Debug.Log(googleData.json.packageName);
                    Debug.Log(googleData.json.productId);
                    Debug.Log(googleData.json.purchaseTime);
                    Debug.Log(googleData.json.purchaseState);
                    Debug.Log(googleData.json.purchaseToken);
                }
            }

            return false;
        }

        /// <summary>
        /// Only iOS restores here; every other platform logs and returns.
        /// </summary>
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                ShowLoadingPopup();

                // Fetch the Apple store-specific subsystem.
                var apple = extensions.GetExtension<IAppleExtensions>();

                apple.RestoreTransactions((result) =>
                {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    if (result)
                    {
                        Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                    }

                    // Hidden whether or not the restore request succeeded.
                    HideLoadingPopup();
                });
            }
            // Otherwise ...
            else
            {
                // ... report the fact the platform does not support IAP.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);           
            }
        }

        #region CallBacks
        // Invoked when Unity IAP initializes succesfully
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Both references are stored first so that IsInitialized and the receipt checks work
            // in the lines that follow and in listeners of OnPurchaseInitialized.
            this.controller = controller;
            this.extensions = extensions;

            IsSubActive = CheckIfSubscriptionIsActive();

            // init Ads here
            MonoSingleton<AdsManager>.Instance.InitializeSdk();

            if (OnPurchaseInitialized != null)
                OnPurchaseInitialized();
        }

        /// <summary>
        /// Ads are initialized on failure as well, so the ads SDK starts whichever way store
        /// initialization ends.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            MonoSingleton<AdsManager>.Instance.InitializeSdk();
        }

        // Occurs when a purchase succefull
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // Starts true and is cleared only when the validator throws IAPSecurityException;
            // other exceptions from Validate are not caught here.
            var validPurchase = true;

            // Prepare the validator with the secrets we prepared in the Editor
            // obfuscation window
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                 AppleTangle.Data(), Application.identifier);

            try
            {
                // On Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.
                var result = validator.Validate(e.purchasedProduct.receipt);

                // For informational purposes, we list the receipt(s)
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                validPurchase = false;
            }

            if (validPurchase)
            {
                IsSubActive = CheckIfSubscriptionIsActive();

                Debug.Log("Starts Here");
                Debug.Log("Id" + e.purchasedProduct.definition.id);
                Debug.Log("Currency " + e.purchasedProduct.metadata.isoCurrencyCode);
                Debug.Log("localizedPrice " + e.purchasedProduct.metadata.localizedPrice);
                Debug.Log("transactionID " + e.purchasedProduct.transactionID);
                Debug.Log("receipt " + e.purchasedProduct.receipt);


                if (OnPurchaseCompleted != null)
                    OnPurchaseCompleted(e.purchasedProduct.definition.id);

                string localizedPrice = e.purchasedProduct.metadata.localizedPriceString;
                string isoCurrencyCode = e.purchasedProduct.metadata.isoCurrencyCode;

                // The receipt is decoded as a JSON object whose Payload field is itself JSON
                // holding the store's json and signature strings, which are passed on as the
                // receipt and the signature.
                Dictionary<string, object> appleProduct = (Dictionary<string, object>)MiniJson.JsonDecode(e.purchasedProduct.receipt);
               
                // The VIP subscription is left out of transaction reporting.
                if (appleProduct != null && e.purchasedProduct.definition.id != "com.belvotec.slingdrift.vip")
                {
                   
                    string Payload = (string)appleProduct["Payload"];
                    string ProductId = e.purchasedProduct.definition.id;
                    double UnitPrice = 0;
                    // If the localized price string does not parse as a plain number, for instance
                    // because it carries a currency symbol, UnitPrice stays 0.
                    double.TryParse(localizedPrice, out UnitPrice);

                    Dictionary<string, object> json = (Dictionary<string, object>)MiniJson.JsonDecode(Payload);
                    string receiptJson = (string)json["json"];
                    string signature = (string)json["signature"];

                    CompletedAndroidPurchase(ProductId, isoCurrencyCode, 1, UnitPrice,
                               receiptJson, signature);
                }
            }

            HideLoadingPopup();

            // Complete is returned for valid and invalid receipts alike, after hiding the popup,
            // which tells Unity IAP the transaction is finished.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Forwards to the SDK manager's Transaction with a null transaction id, while the iOS
        /// variant below passes a transaction id and a null signature.
        /// </summary>
        private static void CompletedAndroidPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string Receipt, string Signature)
        {
            MonoSingleton<TenjinSDKManager>.Instance.BaseTenjin.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, null, Receipt, Signature);
        }
        private static void CompletedIosPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt)
        {
            MonoSingleton<TenjinSDKManager>.Instance.BaseTenjin.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, TransactionId, Receipt, null);
        }





        // Occurs when a puchase failed
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            HideLoadingPopup();
        }
        #endregion

        #region Loading Popup
        /// <summary>
        /// Returns early while a popup is already open, so overlapping purchase or restore calls
        /// share one popup.
        /// </summary>
        private void ShowLoadingPopup()
        {
            if (loadingPopup)
            {
                return;
            }

            loadingPopup = Instantiate(loadingPopupTemplate);

            PopupManager.Instance.Show(loadingPopup, 0f, false);
        }

        private void HideLoadingPopup()
        {
            if (!loadingPopup)
            {
                return;
            }

            loadingPopup.Close(0f);
            // Clearing the reference makes the next ShowLoadingPopup instantiate a fresh clone.
            loadingPopup = null;
        }
        #endregion

        #region Helpers
        public bool IsInitialized()
        {
            // Both references are set together in OnInitialized, so either one being null means
            // the store has not finished initializing.
            return controller != null && extensions != null;
        }
        #endregion
    }
}
