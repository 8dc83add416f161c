// Stand-in for Albeza's SDK controller (ads, consent, settings, input blocking): a plain local version.
// Ads are always available and only printed; consent choices and settings are kept in SecurePrefs, the consent confirmation in its own file.
using System;
using System.IO;
using Five;
using UnityEngine;
using UnityEngine.Events;

namespace Albeza
{
    public class AlbezaController : Singleton<AlbezaController>
    {
        public enum InterstitialMethod { Counter, Timer }

        public enum IAPType { Consumable, NonConsumable }

        [Serializable]
        public class IAPItem
        {
            public string id;
            public IAPType type;
        }

        private const string AnalyticsConsentKey = "gdpr_analytics";
        private const string AdsConsentKey = "gdpr_ads";
        private const string ConsentConfirmedFile = "gdpr_confirmed";
        private const string MuteMusicKey = "mute_music";
        private const string MuteSFXKey = "mute_sfx";
        private const string RemoveAdsKey = "remove_ads";

        public UnityEvent onSecurePrefsInitialized = new UnityEvent(), onRemoteVarsUpdated = new UnityEvent();
        public InterstitialMethod interstitialMethod;
        public IAPItem[] iapItems;

        private bool inputEnabled = true;

        /// <summary>True once the instance exists and SecurePrefs is loaded.</summary>
        public static bool IsReady
        {
            get { return Instance != null && SecurePrefs.IsInitialized; }
        }

        public bool IsInputEnabled
        {
            get { return inputEnabled; }
        }

        public string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
        }

        public bool AnalyticsConsent
        {
            get { return SecurePrefs.GetBool(AnalyticsConsentKey); }
        }

        public bool AdsConsent
        {
            get { return SecurePrefs.GetBool(AdsConsentKey); }
        }

        /// <summary>The SDK keeps the confirmation in its own file, apart from SecurePrefs, so a cloud restore keeps it.</summary>
        public bool IsGDPRConsentConfirmed
        {
            get { return File.Exists(Path.Combine(PersistentDataPath, ConsentConfirmedFile)); }
        }

        /// <summary>Whether the player is where GDPR applies; the stand-in takes that it does.</summary>
        public bool? IsGDPRApplicable
        {
            get { return true; }
        }

        public bool IsMuted
        {
            get { return SecurePrefs.GetBool(MuteMusicKey); }
        }

        public bool IsSFXMuted
        {
            get { return SecurePrefs.GetBool(MuteSFXKey); }
        }

        public bool HasRemoveAds
        {
            get { return SecurePrefs.GetBool(RemoveAdsKey); }
        }

        /// <summary>The stand-in always has a rewarded ad ready.</summary>
        public bool IsRewardedAdAvailable
        {
            get { return true; }
        }

        public bool IsAllowedToPreloadAds
        {
            get { return !HasRemoveAds && (IsGDPRApplicable != true || IsGDPRConsentConfirmed); }
        }

        protected override void Awake()
        {
            base.Awake();
            if (!object.ReferenceEquals(Instance, this)) return;
            SecurePrefs.Load(Application.persistentDataPath);
            onSecurePrefsInitialized.Invoke();
        }

        private void Start()
        {
            // No remote-config server: the defaults the code added are the values, so they are "updated" once.
            if (object.ReferenceEquals(Instance, this)) onRemoteVarsUpdated.Invoke();
        }

        public void DisableInput()
        {
            inputEnabled = false;
        }

        public void EnableInput()
        {
            inputEnabled = true;
        }

        public void SaveProgress()
        {
            SecurePrefs.Save();
        }

        public void SetConsentEnabled(bool analytics, bool ads)
        {
            SecurePrefs.SetBool(AnalyticsConsentKey, analytics);
            SecurePrefs.SetBool(AdsConsentKey, ads);
        }

        public void ConfirmGDPRConsent()
        {
            File.WriteAllText(Path.Combine(PersistentDataPath, ConsentConfirmedFile), "1");
        }

        public void ToggleMuteMusic()
        {
            SecurePrefs.SetBool(MuteMusicKey, !IsMuted);
        }

        public void ToggleMuteSFX()
        {
            SecurePrefs.SetBool(MuteSFXKey, !IsSFXMuted);
        }

        public void ApplyRemoveAds()
        {
            SecurePrefs.SetBool(RemoveAdsKey, true);
        }

        /// <summary>Plays a rewarded ad: the stand-in reports it watched and calls done.</summary>
        public void ShowRewardedAd(Action done, string source)
        {
            Debug.Log("Ad: rewarded (" + source + ") watched");
            if (done != null) done();
        }

        public void ShowInterstitialAd()
        {
            if (HasRemoveAds) return;
            Debug.Log("Ad: interstitial (" + interstitialMethod + ")");
        }

        /// <summary>Reloads the ads; the stand-in's are always loaded.</summary>
        public void RefreshAllAds()
        {
        }

        /// <summary>
        /// Asks for a store rating with a popup whose actions are labelled rate, no and later. The stand-in popup
        /// cannot be dismissed without an action, so dismissed is never called.
        /// </summary>
        public void ShowRateUs(string appId, string title, string message, string rate, string no, string later,
            Action onRate, Action onNo, Action onLater, Action onDismissed)
        {
            var popup = new MNPopup(title, message);
            popup.AddAction(rate, onRate);
            popup.AddAction(no, onNo);
            popup.AddAction(later, onLater);
            popup.Show();
        }

        /// <summary>A haptic tap; there is no device to vibrate.</summary>
        public void TriggerTaptic(float intensity)
        {
        }
    }
}
