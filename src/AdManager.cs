using System;
using GoogleMobileAds.Api;

/// <summary>
/// Banner, interstitials and the rewarded video, with the ids in GameDefine. Ads that failed to
/// load are asked for again when next wanted; the video's result is handed to MainThreadRunner.
/// </summary>
public class AdManager : Singleton<AdManager>
{
    private BannerView m_banner;

    private InterstitialAd[] m_interstitials;

    private RewardedAd m_rewardVideo;

    public void Init()
    {
        MobileAds.Initialize(status => { });
        m_banner = new BannerView(GameDefine.ADMOB_BANNER, AdSize.Banner, AdPosition.Bottom);
        m_interstitials = new InterstitialAd[GameDefine.ADMOB_INTERSTITIAL.Length];
        LoadInterstitials();
        LoadRewardVideo();
    }

    public void ShowBanner()
    {
        m_banner.LoadAd(new AdRequest());
    }

    /// <summary>
    /// Shows the first interstitial ready, in the order of the ids, and loads another in its place.
    /// </summary>
    public void ShowInterstitial()
    {
        for (int i = 0; i < m_interstitials.Length; i++)
        {
            InterstitialAd ad = m_interstitials[i];
            if (ad != null && ad.CanShowAd())
            {
                m_interstitials[i] = null;
                ad.Show();
                break;
            }
        }
        LoadInterstitials();
    }

    private void LoadInterstitials()
    {
        for (int i = 0; i < m_interstitials.Length; i++)
        {
            int index = i;
            if (m_interstitials[index] == null)
            {
                InterstitialAd.Load(GameDefine.ADMOB_INTERSTITIAL[index], new AdRequest(), (ad, error) => {
                    m_interstitials[index] = ad;
                });
            }
        }
    }

    public bool IsRewardVideoReady()
    {
        if (m_rewardVideo == null)
        {
            LoadRewardVideo();
        }
        return m_rewardVideo != null && m_rewardVideo.CanShowAd();
    }

    /// <summary>
    /// The callback gets true when the video was watched to the end.
    /// </summary>
    public void ShowRewardVideo(Action<bool> callback)
    {
        RewardedAd ad = m_rewardVideo;
        bool rewarded = false;
        m_rewardVideo = null;
        ad.OnAdFullScreenContentFailed += error => MainThreadRunner.Instance.Run(() => callback(false));
        ad.OnAdFullScreenContentClosed += () => MainThreadRunner.Instance.Run(() => callback(rewarded));
        ad.Show(reward => rewarded = true);
        LoadRewardVideo();
    }

    private void LoadRewardVideo()
    {
        RewardedAd.Load(GameDefine.ADMOB_REWARD_VIDEO, new AdRequest(), (ad, error) => {
            m_rewardVideo = ad;
        });
    }
}
