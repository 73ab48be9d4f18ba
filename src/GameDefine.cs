/*
 * Shared tuning values and ad identifiers: block size, the per-index fall delay, the coin cost and
 * maximum count of continues, and the ad SDK and unit keys.
 */
using UnityEngine;

public class GameDefine
{
    public const string APPLOVIN_KEY = "YOUR_APPLOVIN_SDK_KEY";

    public static float BLOCK_SIZE = 32;

    public static float FALL_INTERVAL = 0.5f;

    public static int CONTINUE_COIN = 20;

    public static int MAX_CONTINUE = 3;

    public static string ADMOB_BANNER = "YOUR_ADMOB_BANNER_ID";
    public static string[] ADMOB_INTERSTITIAL = new string[] { "YOUR_ADMOB_INTERSTITIAL_ID_1" , "YOUR_ADMOB_INTERSTITIAL_ID_2", "YOUR_ADMOB_INTERSTITIAL_ID_3"};
    public static string ADMOB_REWARD_VIDEO = "YOUR_ADMOB_REWARD_VIDEO_ID";
}
