/*
 * Runs the play screen. It scrolls the floor and effect roots opposite to the ball's x, and keeps
 * a contiguous, sorted window of pooled BlockViews covering the screen. A timer that speeds up
 * over time makes blocks fall, and the ball checks each falling floor. The view also collects
 * coins, keeps the score and reports game over. onGamePrepare must run before onGameStart or
 * onGameContinue, since it resets the map, the ball and the block window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class MapView : MonoBehaviour {

	public GameObject blockTemplate;
	public BallView ballView;
	public SeaVew seaView1;
	public SeaVew seaView2;
	public Text scoreLabel;
	public Text bestScoreLabel;
	public Text coinLabel;
	public GameObject floorRoot;
	public GameObject blockRoot;
	public GameObject coinTarget;
	public GameObject tipRoot;
	public GameObject fxRoot;

	Map _map = new Map ();
	List<BlockView> _blockViews = new List<BlockView>();
	List<BlockView> _freeBlockViews = new List<BlockView> ();
	float _currentX;
	int _startHue;
	int _score;
	int _coins;
	float _fallBlockTimer;

	Color GetFloorColor(int index) {
		// Each floor shifts the hue by 13 degrees from a random start. Adding 360 keeps the modulo
		// non-negative for small negative indices. Example: start 100 and index 2 give 126/360.
		float hue = ((index * 13 + _startHue + 360) % 360) / 360f; 
		return Color.HSVToRGB(hue, 0.5f, 0.9f);
	}

	void Awake() {
		// Hidden so that clones are created inactive until CreateBlockView activates them.
		blockTemplate.SetActive (false);
	}

	void Update() {
		if (GameRuntime.Instance.state != GameRuntime.State.PLAYING)
			return;
		
		if (Input.GetMouseButtonDown (0)) {
			bool started = ballView.isStarted;
			// A tap on the right half of the screen makes a long jump, and a tap on the left half
			// a short one.
			if (Input.mousePosition.x > Screen.width/2) {
				ballView.LongJump ();
			} else {
				ballView.ShortJump ();
			}
			if (!started && ballView.isStarted) {
				// On the first jump, the fall timer starts at the time of the leftmost block on
				// screen rather than at zero.
				_fallBlockTimer = _blockViews [0].FloorIndex * GameDefine.FALL_INTERVAL;
			}
		}
	}

	void LateUpdate() {
		// Runs after the ball moves in Update. Shifting the roots by -x keeps the ball fixed on
		// screen while the floors scroll.
		_currentX = ballView.transform.localPosition.x;
		Vector3 localPos = new Vector3(-_currentX, 0, 0);
		floorRoot.transform.localPosition = localPos;
		fxRoot.transform.localPosition = localPos;
		seaView1.extraOffset = _currentX;
		seaView2.extraOffset = _currentX;
		UpdateBlocks ();

		if (ballView.isStarted && !ballView.isDead) {
			// The timer runs faster the higher it gets. For example, at 20 it gains 1.3 per
			// second, and above 60 it gains 1.7.
			if (_fallBlockTimer > 60) {
				_fallBlockTimer += Time.deltaTime * 1.7f;
			} else if (_fallBlockTimer > 33) {
				_fallBlockTimer += Time.deltaTime * 1.6f;
			} else if (_fallBlockTimer > 15) {
				_fallBlockTimer += Time.deltaTime * 1.3f;
			} else if (_fallBlockTimer > 5) {
				_fallBlockTimer += Time.deltaTime * 1.2f;
			} else {
				_fallBlockTimer += Time.deltaTime;
			}
			UpdateFallBlocks ();
		}
	}

	void UpdateFallBlocks() {
		for (int i = 0; i < _blockViews.Count; i ++) {
			BlockView blockView = _blockViews [i];
			blockView.UpdateFall (_fallBlockTimer);
			if (blockView.fallState == BlockView.FallState.FALL) {
				ballView.CheckFall (blockView.FloorIndex);
			}
		}
	}

	void onGamePrepare() {
		// Every view is sent back to the free list before the active list is cleared, so none are
		// lost.
		for (int i = 0; i < _blockViews.Count; i ++) {
			_freeBlockViews.Add (_blockViews [i]);
			_blockViews [i].gameObject.SetActive (false);
		}
		_map.Reset ();
		_startHue = UnityEngine.Random.Range (0, 360);
		_blockViews.Clear ();
		scoreLabel.text = "0";
		// The ball must be given the freshly reset map before the layout below runs.
		ballView.Init (_map, this);
		_currentX = 0;
		_score = 0;
		_coins = 0;
		_fallBlockTimer = 0;
		bestScoreLabel.text = "Best: " + GameRuntime.Instance.userData.BestScore;

		scoreLabel.gameObject.SetActive (false);

		// Called directly so the blocks for the new map are placed before the first frame.
		LateUpdate ();

		// Raises the ball and lowers the map by 90 each, ready for StartAnim to bring both back to
		// zero.
		PrepareAnim ();
	}

	void onGameStart() {
		StartAnim ();
	}

	void onGameContinue() {
		// reset time based on first invisible block
		Rect screenRect = GameRuntime.Instance.ScreenRect;
		float halfWidth = screenRect.width / 2;
		// Pulls the timer back to the floor at the left screen edge, if that time is earlier. For
		// example, with half-width 400 and a block size of 100, x = 1000 gives index 6. The timer
		// is then capped at 6 * FALL_INTERVAL.
		int startIndex = (int)Mathf.Floor((_currentX - halfWidth) / GameDefine.BLOCK_SIZE);
		float newStartTime = startIndex * GameDefine.FALL_INTERVAL;
		_fallBlockTimer = Math.Min (newStartTime, _fallBlockTimer);

		// reset ball
		ballView.Reset ();
		// Makes the ball's floor solid so it has something to land on after the drop.
		_map.GetFloor (ballView.floorIndex).Empty = false;

		// reset blocks
		foreach (BlockView block in _blockViews) {
			block.Reset ();
		}

		ballView.transform.localPosition = new Vector3 (ballView.transform.localPosition.x, 90, 0);

		StartAnim ();
	}

	void UpdateBlocks() {
		Rect screenRect = GameRuntime.Instance.ScreenRect;
		float halfWidth = screenRect.width / 2;
		// The visible floor range is rounded outward, so partly visible blocks are included at
		// both ends.
		int startIndex = (int)Mathf.Floor((_currentX - halfWidth) / GameDefine.BLOCK_SIZE);
		int endIndex = (int)Mathf.Ceil ((_currentX + halfWidth) / GameDefine.BLOCK_SIZE);
		// remove old blocks
		while (_blockViews.Count > 0 && _blockViews [0].FloorIndex < startIndex) {
			RemoveBlockView (_blockViews [0]);
			_blockViews.RemoveAt (0);
		}
		// add new block
		int spawnIndex;
		if (_blockViews.Count == 0) {
			spawnIndex = startIndex;
		} else {
			// New blocks continue from the last index in the list. This keeps the window
			// contiguous with no repeats.
			spawnIndex = _blockViews [_blockViews.Count - 1].FloorIndex + 1;
		}
		for (int i = spawnIndex; i <= endIndex; i++) {
			_blockViews.Add (CreateBlockView (i));
		}
	}

	BlockView CreateBlockView(int index) {
		BlockView block;
		if (_freeBlockViews.Count > 0) {
			block = _freeBlockViews [_freeBlockViews.Count - 1];
			_freeBlockViews.RemoveAt (_freeBlockViews.Count - 1);
		} else {
			GameObject go = UnityEngine.Object.Instantiate (blockTemplate);
			block = go.GetComponent<BlockView> ();
		}
		block.gameObject.SetActive (true);
		// worldPositionStays false keeps the reused block's local scale under blockRoot.
		block.transform.SetParent (blockRoot.transform, false);
		block.transform.localPosition = new Vector3 (index * GameDefine.BLOCK_SIZE, -GameDefine.BLOCK_SIZE, 0);
		block.Init (index, _map.GetFloor (index), GetFloorColor (index));
		return block;
	}

	void RemoveBlockView(BlockView blockView) {
		_freeBlockViews.Add (blockView);
		blockView.gameObject.SetActive (false);
	}

	public void OnHitFloor(int index) {
		// The tip is hidden once the ball lands anywhere past floor 0.
		if (index > 0)
			tipRoot.SetActive (false);
		
		for (int i = 0; i < _blockViews.Count; i ++) {
			BlockView blockView = _blockViews [i];
			if (blockView.FloorIndex == index) {
				blockView.OnHit ();
				// A down coin is collected on landing, and an up coin is collected in the air by
				// OnOverFloor.
				if (blockView.Floor.Coin == Floor.CoinState.DOWN) {
					GainCoin (blockView);
				}
			}
			blockView.UpdateFace (ballView.floorIndex);

			// The score becomes the landed floor index. Because the assignment is inside the loop,
			// it happens only when at least one block view exists.
			_score = index;
		}
	}

	public void OnOverFloor(int index) {
		for (int i = 0; i < _blockViews.Count; i ++) {
			BlockView blockView = _blockViews [i];
			if (blockView.FloorIndex == index && blockView.Floor.Coin == Floor.CoinState.UP) {
				GainCoin (blockView);
			}
			blockView.UpdateFace (ballView.floorIndex);
		}
	}

	void GainCoin(BlockView block) {
		// Adds the gained coins to this run's total and to the saved user total.
		int gainCount = block.OnGainCoin ();
		_coins += gainCount;
		GameRuntime.Instance.userData.CoinCount += gainCount;

		// Gets the coin's origin in fxRoot space so the effect appears where the coin was.
		Vector3 pos = GameUtils.TransformSpace (Vector3.zero, block.curCoinView.transform, fxRoot.transform);
		SoundManager.Instance.playSound ("gain");
		ParticleManager.Instance.PlayEffect ("coin", fxRoot.transform, pos.x, pos.y, 0);

		for (int i = 0; i < gainCount; i ++) {
			// Coins fly out staggered by 0.03 s. For example, 3 coins leave at 0, 0.03 and 0.06.
			// Only the last one refreshes the label.
			FlyOneCoin (block, i * 0.03f, (i == gainCount - 1));
		}
	}

	void FlyOneCoin(BlockView block, float delay, bool isLast) {
		Transform parent = coinTarget.transform.parent;
		Vector3 startPos = GameUtils.TransformSpace (Vector3.zero, block.curCoinView.transform, parent);
		Vector3 endPos = coinTarget.transform.localPosition;
		// Copies the block's coin under the counter's parent, so the start and end points share
		// one space.
		GameObject coinObj = UnityEngine.Object.Instantiate (block.coin.gameObject, parent);
		SoundManager.Instance.playSound ("gain");
		coinObj.SetActive (false);
		coinObj.transform.localPosition = startPos;
		Sequence seq = DOTween.Sequence ();
		seq.AppendInterval (.1f + delay);
		seq.AppendCallback (() => { coinObj.SetActive(true); } );
		seq.Append (coinObj.transform.DOLocalMoveX (endPos.x, .3f));
		// X moves linearly and Y eases in, so the flight curves toward the counter over 0.3 s.
		seq.Join (coinObj.transform.DOLocalMoveY (endPos.y, .3f).SetEase(Ease.InQuad));
		seq.OnComplete (() => { 
			UnityEngine.Object.Destroy(coinObj);
			if (isLast) {
				// Shows the saved total with digit grouping once the final coin lands.
				coinLabel.text = GameRuntime.Instance.userData.CoinCount.ToString("N0");
			}
		});
	}

	public void UpdateScore(int score) {
		// Sets only the label. The score used for the game result is _score.
		scoreLabel.text = score.ToString();
	}

	public void OnPlayerFall() {
		SoundManager.Instance.stopMusic ();
		SoundManager.Instance.playSound ("die");
		ParticleManager.Instance.PlayEffect ("dead", this.transform, 0, -50, 0);

		for (int i = 0; i < _blockViews.Count; i ++) {
			BlockView blockView = _blockViews [i];
			blockView.OnPlayerFall ();
		}

		GameUtils.Delay (2f, () => {
			// Built after the 2 s delay, so score and coins are read at that moment. The old best
			// is read before GameOver receives the result.
			GameResult result = new GameResult();
			result.score = _score;
			result.oldBest = GameRuntime.Instance.userData.BestScore;
			result.coins = _coins;
			GameRuntime.Instance.GameOver(result);
		});
	}

	public void PrepareAnim() {
		transform.localPosition = new Vector3 (0, -90, 0);
		ballView.transform.localPosition = new Vector3 (0, 90, 0);
	}

	public void StartAnim() {
		// The map and the ball ease back to zero together over 0.5 s.
		transform.DOLocalMoveY (0, .5f).SetEase(Ease.InBack);
		tipRoot.SetActive (true);
		SoundManager.Instance.playSound ("jump1");
		ballView.transform.DOLocalMoveY (0, .5f).SetEase(Ease.InBack).OnComplete (() => {
			scoreLabel.gameObject.SetActive (true);
			RectTransform rt = scoreLabel.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(0, 50);
			// The score label drops from 50 to -50 after a 0.2 s pause.
			rt.DOAnchorPosY(-50, .4f).SetEase(Ease.OutBack).SetDelay(.2f);
			ballView.StandAnim();
			// Landing on the ball's floor at the end of the drop sets score and block faces as if
			// the player had hopped there.
			OnHitFloor(ballView.floorIndex);
		});
	}
}
