/*
 * Turns the time the app was away into a ruby reward, then either shows it in a popup or hands it
 * to a short-term callback. The last quit time is kept in PlayerPrefs as a UTC file-time string.
 * Timestamp reads it lazily, and quitting or SetTimestamp writes it again. Callers configure the
 * handler through chained Add and Set methods, then call ShowOfflineEarnings. That call clamps the
 * elapsed seconds, passes them through CalculateEarnings and decides whether to open a popup. The
 * popup's buttons route back through CollectPressed and CollectDoublePressed, and its close event
 * clears previousPopup so a later call can open a new one.
 */
using System;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo {
    public class OfflineEarningsHandler : MonoBehaviour {
        
        /// <summary>
        /// Receives the stored timestamp and returns seconds to add after the clamp, so these extra
        /// seconds are not limited by maximumSecondsAllowed.
        /// </summary>
        public delegate double ExtraSecondsOverride(DateTime timestamp);

        
        private static readonly string TimestampKey = "Timestamp";
        private bool isTimestampLoaded;
        /// <summary>
        /// Cached copy of the stored time; it is only meaningful once isTimestampLoaded is true.
        /// </summary>
        private DateTime timestamp;
        [SerializeField] private PopupOfflineEarnings offlineEarningsPopUpTemplate;
        [SerializeField] private Transform RubyPosition;
        [SerializeField] private float AnimTime = 2f;
        
        private UnityEngine.CanvasGroup _cg;
        
        /// <summary>
        /// Reward from the latest ShowOfflineEarnings call that earned more than zero;
        /// CollectPressed passes this value on.
        /// </summary>
        private double rubiesToCollect;
        /// <summary>
        /// Starts at 0, so until SetMaximumSecondsAllowed is called the clamp turns every absence
        /// into 0 seconds before any extra seconds are added.
        /// </summary>
        private double maximumSecondsAllowed;
        private double rubiesPerSecond;
        private double minimumSecondsToShowPanel;
        private UnityAction<double> OnCollectButtonPress;
        private UnityAction<PopupBase> OnCollectDoubleButtonPress;
        private UnityAction<double> OnCalculationFinish;
        private UnityAction<double> OnShortTermEarnings;
        /// <summary>
        /// For this and the other returning callbacks, if several are added only the last one's
        /// result is used, because a multicast delegate returns its final invocation's value.
        /// </summary>
        private Func<bool> ShortTermOverride;
        private Func<double, double> CalculationModify;
        private ExtraSecondsOverride ExtraSecondsOverrideMethod;
        /// <summary>
        /// Non-null while a popup from this handler is open; later calls then take the short-term
        /// path instead of stacking popups.
        /// </summary>
        private PopupOfflineEarnings previousPopup;
        
        public DateTime Timestamp {
            get {
                // PlayerPrefs is read only once; on first launch the default is the current time,
                // so the first elapsed time is about zero.
                if (!isTimestampLoaded) {
                    // Lets default it to the utc now
                    var rawTimestamp = PlayerPrefs.GetString(TimestampKey, DateTime.UtcNow.ToFileTimeUtc().ToString());
                    var fileTime = Convert.ToInt64(rawTimestamp);
                    isTimestampLoaded = true;
                    timestamp = DateTime.FromFileTimeUtc(fileTime);
                }

                return timestamp;
            }
            set {
                // Written through immediately, so the value survives a restart even if
                // OnApplicationQuit never runs.
                PlayerPrefs.SetString(TimestampKey, value.ToFileTimeUtc().ToString());
                timestamp = value;
            }
        }

        private double elapsedSeconds {
            get {
                var oldTime = Timestamp;
                var newTime = DateTime.UtcNow;
                var timeDelta = newTime.Subtract(oldTime);
                
                // The result is clamped to 0..maximumSecondsAllowed: with a maximum of 7200, an
                // absence of 10000 s gives 7200, and a clock set back gives 0.
                var totalSeconds = timeDelta.TotalSeconds;
                
                // If the total seconds is negative, lets have it not be
                var returnValue = totalSeconds > 0 ? totalSeconds : 0;
                
                // if the total seconds are greater than the maximum allowed, we set it to the maximum allowed
                returnValue = returnValue > maximumSecondsAllowed ? maximumSecondsAllowed : returnValue;

                // Extra seconds are added after the clamp, so 7200 plus an override returning 600
                // yields 7800.
                if (ExtraSecondsOverrideMethod != null) {
                    returnValue += ExtraSecondsOverrideMethod(oldTime);
                }

                return returnValue;
            }
        }

        private CanvasGroup cg => _cg ?? (_cg = GetComponent<CanvasGroup>());
        
        /// <summary>
        /// Each Add method appends to a multicast delegate, so repeated calls stack callbacks
        /// rather than replace them, and each returns this for chaining.
        /// </summary>
        public OfflineEarningsHandler AddOnCollectButtonPress(UnityAction<double> callback) {
            OnCollectButtonPress += callback;
            return this;
        }
        
        public OfflineEarningsHandler AddOnCollectDoubleButtonPress(UnityAction<PopupBase> callback) {
            OnCollectDoubleButtonPress += callback;
            return this;
        }

        public OfflineEarningsHandler AddOnShortTermEarnings(UnityAction<double> callback)
        {
            OnShortTermEarnings += callback;
            return this;
        }

        public OfflineEarningsHandler AddOnCalculationFinish(UnityAction<double> callback) {
            OnCalculationFinish += callback;
            return this;
        }

        public OfflineEarningsHandler AddShortTermOverride(Func<bool> callback) {
            ShortTermOverride += callback;
            return this;
        }

        public OfflineEarningsHandler AddCalculationModify(Func<double, double> callback) {
            CalculationModify += callback;
            return this;
        }

        public OfflineEarningsHandler AddExtraSecondsOverride(ExtraSecondsOverride callback) {
            ExtraSecondsOverrideMethod += callback;
            return this;
        }

        public OfflineEarningsHandler SetMaximumSecondsAllowed(double seconds) {
            this.maximumSecondsAllowed = seconds;
            return this;
        }

        public OfflineEarningsHandler SetRubiesPerSecond(double rps) {
            this.rubiesPerSecond = rps;
            return this;
        }

        public OfflineEarningsHandler SetMinimumSecondsToShowPanel(double seconds) {
            this.minimumSecondsToShowPanel = seconds;
            return this;
        }
        
        public Transform GetRubyTransform() {
            return RubyPosition;
        }
        
        public void ShowOfflineEarnings(bool isOnStart = false, bool collectDoubleEnabled = false)
        {
            // Read once into a local because the property recomputes against DateTime.UtcNow on
            // every access.
            var elapsedSeconds = this.elapsedSeconds;
            var calculatedEarnings = CalculateEarnings(elapsedSeconds);

            // Fires even for zero earnings, because it runs before the early return.
            if (OnCalculationFinish != null) {
                OnCalculationFinish(calculatedEarnings);
            } else {
                Debug.Log("OnCalculationFinish not assigned!");
            }

            // Nothing to collect, so neither a popup nor the short-term callback.
            if (calculatedEarnings <= 0) {
                return;
            }
            
            rubiesToCollect = calculatedEarnings;
                
            // The short-term path is taken when a popup is already open, the absence is under
            // minimumSecondsToShowPanel, or the override returns true; otherwise a fresh popup is
            // built.
            if (previousPopup != null || elapsedSeconds < minimumSecondsToShowPanel || (ShortTermOverride != null && ShortTermOverride()))
            {
                ShortTermEarnings();
            }
            else
            {
                // Clones the template and subscribes this handler to its collect, double-collect
                // and close events before showing it.
                var clonedTemplate = Instantiate(offlineEarningsPopUpTemplate);
                clonedTemplate.OnButtonTap += CollectPressed;
                clonedTemplate.OnDoubleButtonTap += CollectDoublePressed;
                clonedTemplate.OnClose +=OnPopupClose;
                clonedTemplate.AnimTime = AnimTime;
                PopupManager.Instance.Show(clonedTemplate, 0, false);
                clonedTemplate.IsOnStart = isOnStart;
                clonedTemplate.Init(rubiesToCollect);
                
                clonedTemplate.collectDoubleEnabled = collectDoubleEnabled;

                previousPopup = clonedTemplate;
            }
        }


        private void ShortTermEarnings() {
            if (OnShortTermEarnings != null) {
                OnShortTermEarnings(rubiesToCollect);
            }
            else {
                Debug.LogWarning("OnShortTermEarnings not assigned!");
            }
        }

        /// <summary>
        /// The modifier adjusts the seconds, not the result; for example, 3600 s at 2.5 rubies per
        /// second gives 9000.
        /// </summary>
        private double CalculateEarnings(double seconds) {
            if (CalculationModify != null) {
                seconds = CalculationModify(seconds);   
            }
            
            // Seconds * income per second
            var earnings = rubiesPerSecond * seconds;

            return earnings;
        }

        public void CollectPressed() {
            if (OnCollectButtonPress != null) {
                OnCollectButtonPress(rubiesToCollect);
            }
            else {
                Debug.LogWarning("OnCollectButtonPress not assigned!");
            }
        }

        /// <summary>
        /// Forwards the popup itself so the listener decides what a doubled collect does with it.
        /// </summary>
        public void CollectDoublePressed(PopupBase sender) {
            if (OnCollectDoubleButtonPress != null) {
                OnCollectDoubleButtonPress(sender);
            }
            else {
                Debug.LogWarning("OnCollectButtonPress not assigned!");
            }
        }
        
        /// <summary>
        /// Clearing the reference lets the next ShowOfflineEarnings open a popup again.
        /// </summary>
        public void OnPopupClose(PopupBase sender) {
            previousPopup = null;
        }

        /// <summary>
        /// Saving on quit lets the next launch measure how long the app was closed.
        /// </summary>
        private void OnApplicationQuit() {
            SetTimestamp();
        }

        public void SetTimestamp() {
            Timestamp = DateTime.UtcNow;
        }
    }
}
