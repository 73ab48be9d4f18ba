/*
 * Singleton hub for game state: it holds the phase, the continue count and the user data, and
 * announces each phase change by BroadcastMessage to this object and its children. Awake loads
 * saved data and sets up the ad and helper services, then Start enters PREPARE. GameOver records
 * the score once per round, even if it is called again.
 */
using UnityEngine;

public class GameRuntime : MonoBehaviour
{
    private static GameRuntime m_instance = null;

    public int ContinueTimes;

    public enum State
    {
        PREPARE,
        PLAYING,
        GAMEOVER,
    }

    public State state = State.PLAYING;

    public UserData userData = new UserData();

    public GameRuntime()
    {
        // Instance is set in the constructor, so it points to the most recently constructed
        // component.
        m_instance = this;
    }

    public static GameRuntime Instance
    {
        get
        {
            return m_instance;
        }
    }

    public void LoadUserData()
    {
        userData.LoadFile("user.data");
    }

    public void SaveUserData()
    {
        userData.SaveFile("user.data");
    }

    void Awake()
    {
        PlatformUtils.InitApplovin();
        LoadUserData();
        Setting.Instance.Load();
        MainThreadRunner.Instance.Init();
        AdManager.Instance.Init();
    }

    public Rect ScreenRect
    {
        // Needs a RectTransform on the same object.
        get { return GetComponent<RectTransform>().rect; }
    }

    void Start()
    {
        PrepareGame();
    }

    void Update()
    {
        if(state != State.PLAYING && Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
        }
    }

    // 准备游戏
    public void PrepareGame()
    {
        state = State.PREPARE;
        // Each new round resets the continue count that GameOverPanel checks against MAX_CONTINUE.
        ContinueTimes = 0;
        ShowInterstitial();
        AdManager.Instance.ShowBanner();
        Debug.LogWarning("PrepareGame");
        BroadcastMessage("onGamePrepare", SendMessageOptions.DontRequireReceiver);
        SoundManager.Instance.playMusic();
    }

    // 开始游戏
    public void StartGame(int levelIndex)
    {
        state = State.PLAYING;
        BroadcastMessage("onGameStart", levelIndex, SendMessageOptions.DontRequireReceiver);
        AdManager.Instance.ShowBanner();
    }

    public void ContinueGame()
    {
        state = State.PLAYING;
        ContinueTimes += 1;
        BroadcastMessage("onGameContinue", SendMessageOptions.DontRequireReceiver);
        AdManager.Instance.ShowBanner();
        SoundManager.Instance.playMusic();
    }

    // 结束游戏
    public void GameOver(GameResult result)
    {
        ShowInterstitial();
        AdManager.Instance.ShowBanner();
        // The guard comes after the ad calls, so repeated calls still request ads but record and
        // save the score only once.
        if (state == State.GAMEOVER)
        {
            return;
        }
        userData.AddNewRound(result.score);
        SaveUserData();
        SoundManager.Instance.stopMusic();
        // Requests another interstitial half a second later.
        GameUtils.Delay(0.5f, () => {
            ShowInterstitial();
        });
        state = State.GAMEOVER;
        BroadcastMessage("onGameOver", result, SendMessageOptions.DontRequireReceiver);
    }
    public void ShowInterstitial()
    {
        AdManager.Instance.ShowInterstitial();
    }
}
