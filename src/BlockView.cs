/*
 * Drives the look of one block on a floor: its face expression, its coin marker and a
 * shake-then-drop fall, all animated with DOTween. Init binds a Floor and an index, calls Reset to
 * restore the resting pose, then shows the coin sprite that matches the floor's coin state, or
 * neither. The caller passes an elapsed timer to UpdateFall, which makes blocks fall in index
 * order, and the player's floor index to UpdateFace; OnHit, OnPlayerFall and OnGainCoin react to
 * game events. faceState and fallState record the current animation phase and stop the same
 * trigger from firing twice.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlockView : MonoBehaviour {
    private int _floorIndex = 0;

    public int FloorIndex {
        get { return _floorIndex; }
        set {
            _floorIndex = value;
        }
    }

    public Floor Floor { get; set; }

    public RectTransform eye1;

    public RectTransform eye2;

    public RectTransform mouthO;

    public RectTransform mouthH;

    public RectTransform face;

    public RectTransform coin;
    public RectTransform bigCoin;

    public Image img;

    /// <summary>
    /// Picks the sprite by the bound floor's BigCoin flag, so Floor must be set through Init before
    /// this is read.
    /// </summary>
    public RectTransform curCoinView {
        get {
            return Floor.BigCoin ? this.bigCoin : this.coin;
        }
    }

    /// <summary>
    /// Tween instance for fall.
    /// </summary>
    private Sequence fallTween;

    public FaceState faceState { set; get; }

    public FallState fallState { set; get; }

    /// <summary>
    /// Kills the tweens on img first, so a running shake or fall cannot overwrite the zeroed
    /// position on a later frame.
    /// </summary>
    public void Reset() {
        img.transform.DOKill();
        if (fallTween != null) {
            fallTween.Kill();
        }
        fallTween = null;
        img.transform.localPosition = Vector3.zero;
        faceState = FaceState.NORMAL;
        fallState = FallState.NONE;
        face.anchoredPosition = Vector2.zero;
        eye1.localRotation = Quaternion.identity;
        eye2.localRotation = Quaternion.identity;
        eye1.localScale = new Vector3(2, 1, 1);
        eye2.localScale = new Vector3(2, 1, 1);
        mouthO.gameObject.SetActive(false);
        mouthH.gameObject.SetActive(true);
        // Hides the whole block when its floor is empty; Floor must already be assigned.
        gameObject.SetActive(!Floor.Empty);
    }

    /// <summary>
    /// Floor is assigned before Reset because Reset reads Floor.Empty.
    /// </summary>
    public void Init(int index, Floor floor, Color color) {
        img.color = color;
        FloorIndex = index;
        Floor = floor;
        Reset();

        // Both sprites are hidden first, so after a re-Init at most the one chosen below is
        // visible.
        coin.gameObject.SetActive(false);
        bigCoin.gameObject.SetActive(false);

        var coinRectTf = floor.BigCoin ? bigCoin : coin;

        switch (floor.Coin) {
            case Floor.CoinState.NONE:
                coinRectTf.gameObject.SetActive(false);
                break;
            case Floor.CoinState.UP:
                coinRectTf.gameObject.SetActive(true);
                // UP puts the coin at y 100 above the anchor and DOWN puts it at y 40.
                coinRectTf.anchoredPosition = new Vector2(0, 100f);
                break;
            case Floor.CoinState.DOWN:
                coinRectTf.gameObject.SetActive(true);
                coinRectTf.anchoredPosition = new Vector2(0, 40);
                break;
        }
    }

    /// <summary>
    /// Only a face raised by OnHit turns right, and only once the player's floor index is past this
    /// block's. After the turn faceState is RIGHT, so later calls do nothing.
    /// </summary>
    public void UpdateFace(int playerFloorIndex) {
        if (Floor.Empty) {
            return;
        }
        if (faceState == FaceState.UP && playerFloorIndex > FloorIndex) {
            FaceToRight(0.25f);
        }
    }

    /// <summary>
    /// Blocks fall in a staggered wave: with FALL_INTERVAL 0.5, block 3 starts once timer reaches
    /// 1.5. Any fallState other than NONE blocks a second start.
    /// </summary>
    public void UpdateFall(float timer) {
        if (fallState != FallState.NONE) {
            return;
        }
        if (timer < FloorIndex * GameDefine.FALL_INTERVAL) {
            return;
        }
        FallingAnim();
    }

    /// <summary>
    /// Squashes to 0.9 in height and springs back over 0.2 s in total, then raises the face.
    /// </summary>
    public void OnHit() {
        Sequence s = DOTween.Sequence();
        s.Append(img.transform.DOScaleY(0.9f, 0.05f));
        s.Append(img.transform.DOScaleY(1f, 0.15f));
        FaceToUp(0.1f);
    }

    private void FaceToUp( float duration ){
        faceState = FaceState.UP;
        face.DOAnchorPos( new Vector2(0, 4.5f), duration );
        MouthToO( duration );
        EyeToV( duration );
    }
 
    private void FaceToRight( float duration ){
        faceState = FaceState.RIGHT;
        face.DOAnchorPos( new Vector2(3, 2), duration );
        MouthToH( duration );
        EyeToS( duration );
    }

    private void FaceToDown( float duration ){
        faceState = FaceState.DOWN;
        face.DOAnchorPos( new Vector2(0, -3), duration);
        MouthToO( duration );
        EyeToV( duration );
    }

    /// <summary>
    /// Mouth changes are instant swaps between the O and H sprites.
    /// </summary>
    private void MouthToO( float duration ){
        mouthO.gameObject.SetActive(true);
        mouthH.gameObject.SetActive(false);
    }

    private void MouthToH( float duration ){
        mouthO.gameObject.SetActive(false);
        mouthH.gameObject.SetActive(true);
    }

    /// <summary>
    /// Flat eyes: scale 3 wide by 1 high, with rotation zeroed.
    /// </summary>
    private void EyeToH( float duration ){
        eye1.DOLocalRotate(new Vector3(0f, 0, 0.00f), duration);
        eye2.DOLocalRotate(new Vector3(0f, 0, 0.00f), duration);
        eye1.DOScale(new Vector3(3, 1, 1), duration);
        eye2.DOScale(new Vector3(3, 1, 1), duration);
    }

    /// <summary>
    /// Tall eyes: scale 1 wide by 3 high, with rotation zeroed.
    /// </summary>
    private void EyeToV( float duration ){
        eye1.DOLocalRotate(new Vector3(0f, 0, 0.00f), duration);
        eye2.DOLocalRotate(new Vector3(0f, 0, 0.00f), duration);
        eye1.DOScale(new Vector3(1, 3, 1), duration);
        eye2.DOScale(new Vector3(1, 3, 1), duration);
    }

    /// <summary>
    /// Changes only the scale and leaves rotation as it is.
    /// </summary>
    private void EyeToS( float duration ){
        eye1.DOScale(new Vector3(1, 2.5f, 1), duration);
        eye2.DOScale(new Vector3(1, 2.5f, 1), duration);
    }

    public void OnPlayerFall() {
        FaceToDown(0.2f);
    }

    /// <summary>
    /// Clears the coin from both the view and the Floor data, so it cannot be collected twice, and
    /// returns its value: 5 for a big coin, 1 otherwise.
    /// </summary>
    public int OnGainCoin()
    {
        coin.gameObject.SetActive(false);
        bigCoin.gameObject.SetActive(false);
        Floor.Coin = Floor.CoinState.NONE;
        return Floor.BigCoin ? 5 : 1;
    }

    public enum FaceState {
        NORMAL,
        UP,
        RIGHT,
        DOWN,
    }

    /// <summary>
    /// NONE until triggered, FALLING during the shake, FALL once the drop begins.
    /// </summary>
    public enum FallState {
        NONE,
        FALLING,
        FALL,
    }

    /// <summary>
    /// Four alternating moves of ±2 units and a recenter take 0.27 s, then state becomes FALL and
    /// the block drops 80 units with ease-in over 0.3 s. The sequence is stored so Reset can kill
    /// it, and the last callback clears the reference.
    /// </summary>
    public void FallingAnim()
    {
        fallState = FallState.FALLING;
        Sequence s = DOTween.Sequence();
        s.Append(img.transform.DOLocalMoveX(2, 0.05f));
        s.Append(img.transform.DOLocalMoveX(-2, 0.05f));
        s.Append(img.transform.DOLocalMoveX(2, 0.07f));
        s.Append(img.transform.DOLocalMoveX(-2, 0.07f));
        s.Append(img.transform.DOLocalMoveX(0, 0.03f));
        s.AppendCallback(delegate() {
            fallState = FallState.FALL;
        });
        s.Append(img.transform.DOLocalMoveY(-80, 0.3f).SetEase(Ease.InSine));
        s.AppendCallback(delegate () {
            this.fallTween = null;
        });
        this.fallTween = s;
    }

    void Update() {
    }
}
