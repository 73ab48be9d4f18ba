/*
 * Runs the title and ball-selection screen and its coin label. It receives onGamePrepare,
 * onGameStart, onGameOver and onGameContinue from GameRuntime's broadcasts: it shows the title on
 * prepare, slides it away on start, and opens or hides the game-over panel. The player cycles
 * through BallManager items, and UpdateBall shows a play button for an owned ball, or else the
 * price and, if affordable, a buy button. OnPlay saves the chosen ball before starting.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameDialog : MonoBehaviour
{
    public Image backImg;

    public BallView ballView;

    public Text priceLabel;

    public GameObject buyButton;

    public GameObject playButton;

    public GameObject titleRoot;
    public GameObject selectRoot;

    public Text coinLabel;

    public GameOverPanel gameOverPanel;

    private int currentBall = 0;

    private void Start()
    {
        RandomBackground();
        currentBall = GameRuntime.Instance.userData.CurrentBall;
        UpdateBall();
    }

    private void Update()
    {

    }

    void onGamePrepare()
    {
        RandomBackground();
        this.titleRoot.SetActive(true);
        this.titleRoot.transform.localPosition = Vector3.zero;
        selectRoot.SetActive(true);
        coinLabel.text = GameRuntime.Instance.userData.CoinCount.ToString("N0");

        this.gameOverPanel.gameObject.SetActive(false);
    }

    void onGameStart() {
        // The title rises to y 90 and is deactivated only when the tween ends; onGamePrepare
        // resets its position to zero.
        this.titleRoot.transform.DOLocalMoveY( 90, 0.5f ).SetEase(Ease.InBack).OnComplete(delegate () {
            this.titleRoot.SetActive(false);
        });
        selectRoot.SetActive( false );
    }

    void onGameOver(GameResult result)
    {
        gameOverPanel.gameObject.SetActive(true);
        gameOverPanel.Open(result);
    }

    void onGameContinue()
    {
        gameOverPanel.gameObject.SetActive(false);
        coinLabel.text = GameRuntime.Instance.userData.CoinCount.ToString("N0");
    }

    private void RandomBackground()
    {
        this.backImg.color = Color.HSVToRGB(UnityEngine.Random.value, 0.8f, 0.5f);
    }

    public void OnNextBall()
    {
        // Wraps forward: with 4 items, index 3 goes to 0.
        currentBall = (currentBall + 1) % BallManager.Instance.items.Count;
        UpdateBall();
    }

    public void OnPreBall()
    {
        // Adding Count before subtracting keeps the operand non-negative, because C#'s % keeps the
        // sign; with 4 items, index 0 goes to 3.
        currentBall = (currentBall + BallManager.Instance.items.Count - 1) % BallManager.Instance.items.Count;
        UpdateBall();
    }

    public void OnPlay()
    {
        GameRuntime.Instance.userData.CurrentBall = currentBall;
        GameRuntime.Instance.SaveUserData();
        GameRuntime.Instance.StartGame(0);
    }

    public void OnBuyBall()
    {
        var userData = GameRuntime.Instance.userData;
        var price = BallManager.Instance.items[currentBall].price;
        // An unaffordable purchase is ignored; UpdateBall normally hides the buy button in that
        // case.
        if (userData.CoinCount < price)
        {
            return;
        }
        SoundManager.Instance.playSound("buy");
        ParticleManager.Instance.PlayEffect("buy", this.titleRoot.transform, 0f, 15f, 0f);
        userData.BuyBall(currentBall);
        GameRuntime.Instance.SaveUserData();
        buyButton.SetActive(false);
        this.priceLabel.gameObject.SetActive(false);
        playButton.SetActive(true);
        this.coinLabel.text = GameRuntime.Instance.userData.CoinCount.ToString("N0");
    }

    public void UpdateBall()
    {
        this.ballView.SetBallImage(currentBall);
        var  userData = GameRuntime.Instance.userData;
        if (userData.HasBall(currentBall))
        {
            buyButton.SetActive(false);
            this.priceLabel.gameObject.SetActive(false);
            playButton.SetActive(true);
        }
        else
        {
            var price = BallManager.Instance.items[currentBall].price;
            // The price always shows for an unowned ball, but buy appears only when the coin count
            // covers it.
            buyButton.SetActive(userData.CoinCount >= price);
            this.priceLabel.gameObject.SetActive(true);
            priceLabel.text = price.ToString();
            playButton.SetActive(false);
        }
    }
    
}
