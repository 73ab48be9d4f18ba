/*
 * Game-over popup that offers replay, a continue paid in coins, or a reward video. Open slides the
 * panel down from y 260 and records three things: the coin reward (at least 1), whether continues
 * remain under MAX_CONTINUE, and whether a video is ready. Reset then lays out the buttons from
 * those flags. A successful video continues the game when allowed; otherwise it shows a coin
 * reward that OnClaim flies to the coin label and adds to the saved total.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameOverPanel : MonoBehaviour {

    public GameObject replayButton;

    public GameObject videoButton;

    public GameObject coinButton;

    public GameObject rewardRoot;

    public Text coinLabel;

    public Text rewardLabel;

    public Text coinPriceLabel;

    public Text rewardDescLabel;

    private int rewardCoin = 0;

    private bool canContinue = false;

    private bool canReward = false;

    public void Open(GameResult result)
    {
        SoundManager.Instance.playSound("lose");
        transform.localPosition = new Vector3(0, 260);
        transform.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack);
        // A result of 0 coins or fewer still gives a reward of 1.
        rewardCoin = Mathf.Max(1, result.coins);
        canContinue = GameRuntime.Instance.ContinueTimes < GameDefine.MAX_CONTINUE;
        canReward = AdManager.Instance.IsRewardVideoReady();
        Reset();
    }

    private void Reset()
    {
        rewardRoot.SetActive(false);
        var y = replayButton.transform.localPosition.y;
        replayButton.transform.localPosition = new Vector3(-60, y);
        coinButton.transform.localPosition = new Vector3(60, y);
        videoButton.transform.localPosition = new Vector3(60, y);
        coinPriceLabel.text = String.Format("-{0}", GameDefine.CONTINUE_COIN);
        replayButton.SetActive(true);
        if (!canReward)
        {
            videoButton.SetActive(false);
            // Without a video, continuing also needs CONTINUE_COIN coins, and that check is folded
            // into canContinue.
            canContinue = canContinue && GameRuntime.Instance.userData.CoinCount >= GameDefine.CONTINUE_COIN;
            if (canContinue)
            {
                coinButton.SetActive(true);
            }
            else
            {
                // When only replay is left, it is centered at x 0 instead of -60.
                replayButton.transform.localPosition = new Vector3(0, y);
                coinButton.SetActive(false);
            }
        }
        else
        {
            videoButton.SetActive(true);
            coinButton.SetActive(false);
            // With a video ready, the coin button is hidden and the video button's label reads
            // Continue or x2 Coins, depending on canContinue.
            if (canContinue)
            {
                rewardDescLabel.text = "Continue";
            }
            else
            {
                rewardDescLabel.text = "x2 Coins";
            }
        }
    }

    public void OnReplay()
    {
        GameRuntime.Instance.PrepareGame();
        gameObject.SetActive(false);
    }

    public void OnReward()
    {
        AdManager.Instance.ShowRewardVideo(succ =>
        {
            // A failed video clears both flags, so Reset leaves only the centered replay button.
            if (!succ)
            {
                canContinue = false;
                canReward = false;
                Reset();
                return;
            }
            if (canContinue)
            {
                GameRuntime.Instance.ContinueGame();
                gameObject.SetActive(false);
            }
            else
            {
                // The flags are cleared so Reset hides the video and coin buttons; then RewardCoin
                // hides replay and shows the reward panel.
                canContinue = false;
                canReward = false;
                Reset();
                RewardCoin();
            }
        });
    }

    public void OnContinueByCoin()
    {
        // Relies on Reset having shown this button only when the balance covered CONTINUE_COIN.
        GameRuntime.Instance.userData.CoinCount -= GameDefine.CONTINUE_COIN;
        GameRuntime.Instance.ContinueGame();
        gameObject.SetActive(false);
        GameRuntime.Instance.SaveUserData();
    }

    private void RewardCoin()
    {
        rewardLabel.text = "+" + rewardCoin.ToString("N0");
        replayButton.gameObject.SetActive(false);
        rewardRoot.SetActive(true);
    }

    public void OnClaim()
    {
        rewardRoot.SetActive(false);
        // The target is a point 20 units below the coin label, converted into this panel's space
        // for the flying copy.
        var destPos = GameUtils.TransformSpace(new Vector3(0, -20, 0), coinLabel.transform, transform);
        var rewardGo = Instantiate(rewardLabel.gameObject, transform);
        SoundManager.Instance.playSound("gain");
        rewardGo.SetActive(true);
        rewardGo.transform.position = rewardLabel.transform.position;
        rewardGo.transform.DOLocalMoveX(destPos.x, 0.7f).SetEase(Ease.OutQuad);
        // Coins are credited and saved only when the flight ends, and replay reappears at the same
        // moment.
        rewardGo.transform.DOLocalMoveY(destPos.y, 0.7f).SetEase(Ease.InOutQuad).OnComplete(delegate ()
        {
            replayButton.gameObject.SetActive(true);
            Destroy(rewardGo);
            GameRuntime.Instance.userData.CoinCount += this.rewardCoin;
            this.coinLabel.text = GameRuntime.Instance.userData.CoinCount.ToString("N0");
            GameRuntime.Instance.SaveUserData();
        });
    }
}
