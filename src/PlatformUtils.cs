/// <summary>
/// Sets the AppLovin MAX SDK key from GameDefine, then initializes the SDK.
/// </summary>
public class PlatformUtils
{
    public static void InitApplovin()
    {
        MaxSdk.SetSdkKey(GameDefine.APPLOVIN_KEY);
        MaxSdk.InitializeSdk();
    }
}
