using UnityEngine;

/// <summary>
/// One tile of the sea: it shifts left by the map's scroll, wrapping every width, so that tiles side
/// by side scroll with the ball without end.
/// </summary>
public class SeaVew : MonoBehaviour {
	public float extraOffset;

	public float width = 320;

	private Vector3 initPos;

	void Start() {
		initPos = transform.localPosition;
	}

	void Update() {
		transform.localPosition = initPos - new Vector3 (Mathf.Repeat (extraOffset, width), 0, 0);
	}
}
