// Stand-in for the ad networks: AdMob (GoogleMobileAds.Api: banner, interstitials, rewarded video)
// and AppLovin MAX (MaxSdk: started with a key). No ad server is reached: while the network switch
// MobileAds.NetworkReachable is on (the default) an ad loads at once and a shown ad writes one line,
// a video counting as watched to the end; while it is off nothing loads and a show fails.
using System;

namespace GoogleMobileAds.Api {
	public static class MobileAds {
		internal static bool initialized;

		/// <summary>Not part of AdMob: whether the ad network can be reached.</summary>
		public static bool NetworkReachable = true;

		public static void Initialize(Action<InitializationStatus> initCompleteAction) {
			initialized = true;
			initCompleteAction(new InitializationStatus());
		}

		internal static LoadAdError LoadError() => initialized && NetworkReachable ? null : new LoadAdError();
	}

	public class InitializationStatus { }
	public class AdRequest { }
	public class Reward { }
	public enum AdPosition { Bottom }

	public class AdSize {
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdError { }
	public class LoadAdError : AdError { }

	/// <summary>Shows itself as soon as it has loaded.</summary>
	public class BannerView {
		readonly string adUnitId;
		public BannerView(string adUnitId, AdSize adSize, AdPosition adPosition) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request) {
			if (MobileAds.LoadError() == null)
				Console.WriteLine("ad: banner " + adUnitId);
		}
	}

	public abstract class FullScreenAd {
		internal string adUnitId;
		bool shown;

		public event Action OnAdFullScreenContentClosed;
		public event Action<AdError> OnAdFullScreenContentFailed;

		public bool CanShowAd() => !shown;

		protected static void Load<T>(string adUnitId, Action<T, LoadAdError> callback) where T : FullScreenAd, new() {
			LoadAdError error = MobileAds.LoadError();
			callback(error == null ? new T { adUnitId = adUnitId } : null, error);
		}

		protected void Show(string kind, Action onWatched) {
			if (shown || !MobileAds.NetworkReachable) {
				OnAdFullScreenContentFailed?.Invoke(new AdError());
				return;
			}
			shown = true;
			Console.WriteLine("ad: " + kind + " " + adUnitId);
			onWatched?.Invoke();
			OnAdFullScreenContentClosed?.Invoke();
		}
	}

	public class InterstitialAd : FullScreenAd {
		public static void Load(string adUnitId, AdRequest request, Action<InterstitialAd, LoadAdError> callback) => Load<InterstitialAd>(adUnitId, callback);
		public void Show() => Show("interstitial", null);
	}

	public class RewardedAd : FullScreenAd {
		public static void Load(string adUnitId, AdRequest request, Action<RewardedAd, LoadAdError> callback) => Load<RewardedAd>(adUnitId, callback);
		public void Show(Action<Reward> userRewardEarnedCallback) => Show("rewarded video", () => userRewardEarnedCallback(new Reward()));
	}
}

public static class MaxSdk {
	static string s_sdkKey;

	public static void SetSdkKey(string sdkKey) => s_sdkKey = sdkKey;

	public static void InitializeSdk() {
		if (string.IsNullOrEmpty(s_sdkKey))
			throw new InvalidOperationException("AppLovin SDK key is not set");
		Console.WriteLine("ad: AppLovin started");
	}
}
