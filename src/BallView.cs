using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ball the player moves: it hops one or two floors along the map, lands on the standing line
/// y 0, and falls on an empty floor or when the block under it crumbles.
/// </summary>
public class BallView : MonoBehaviour {
	public int floorIndex;
	public bool isStarted;
	public bool isDead;

	Map _map;
	MapView _mapView;
	bool _jumping;

	public void Init(Map map, MapView mapView) {
		_map = map;
		_mapView = mapView;
		floorIndex = 0;
		isStarted = false;
		Reset ();
	}

	/// <summary>
	/// Stands the ball alive on its floor again; isStarted stays as it is.
	/// </summary>
	public void Reset() {
		transform.DOKill ();
		isDead = false;
		_jumping = false;
		transform.localPosition = new Vector3 (floorIndex * GameDefine.BLOCK_SIZE, 0, 0);
		transform.localScale = Vector3.one;
	}

	public void ShortJump() {
		Jump (1, 40, 0.3f);
	}

	public void LongJump() {
		Jump (2, 70, 0.4f);
	}

	void Jump(int steps, float height, float duration) {
		if (_jumping || isDead)
			return;
		isStarted = true;
		_jumping = true;
		int target = floorIndex + steps;
		SoundManager.Instance.playSound ("jump1");
		transform.DOLocalMoveX (target * GameDefine.BLOCK_SIZE, duration).SetEase (Ease.Linear);
		Sequence seq = DOTween.Sequence ();
		seq.Append (transform.DOLocalMoveY (height, duration / 2));
		if (steps == 2) {
			// Half way up a long jump the ball is over the floor it skips.
			seq.AppendCallback (() => { _mapView.OnOverFloor (floorIndex + 1); });
		}
		seq.Append (transform.DOLocalMoveY (0, duration / 2).SetEase (Ease.InQuad));
		seq.OnComplete (() => { Land (target); });
	}

	void Land(int target) {
		_jumping = false;
		floorIndex = target;
		transform.localPosition = new Vector3 (target * GameDefine.BLOCK_SIZE, 0, 0);
		if (_map.GetFloor (target).Empty) {
			Fall ();
			return;
		}
		_mapView.OnHitFloor (target);
		_mapView.UpdateScore (target);
	}

	public void CheckFall(int index) {
		if (!_jumping && !isDead && floorIndex == index)
			Fall ();
	}

	void Fall() {
		isDead = true;
		transform.DOKill ();
		transform.DOLocalMoveY (-400, 0.6f).SetEase (Ease.InQuad);
		_mapView.OnPlayerFall ();
	}

	public void StandAnim() {
		Sequence seq = DOTween.Sequence ();
		seq.Append (transform.DOScaleY (0.8f, 0.08f));
		seq.Append (transform.DOScaleY (1f, 0.12f));
	}

	public void SetBallImage(int index) {
		GetComponent<Image> ().sprite = BallManager.Instance.items [index].image;
	}
}
