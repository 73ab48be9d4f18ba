/*
 * Button that switches sound and music together. It shows the current sound state by copying the
 * sprite of one of two hidden images onto its own Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour {

	public Image imgOn;
	public Image imgOff;

	void Start() {
		// These images only supply sprites, so they stay hidden.
		imgOn.gameObject.SetActive (false);
		imgOff.gameObject.SetActive (false);
		GetComponent<Button> ().onClick.AddListener (OnClick);
		UpdateImage ();
	}

	void UpdateImage() {
		bool turnOn = Setting.Instance.SoundEnabled;
		if (turnOn) {
			GetComponent<Image> ().sprite = imgOn.sprite;
		} else {
			GetComponent<Image> ().sprite = imgOff.sprite;
		}
	}

	void OnClick() {
		// Each flag is flipped on its own, so if sound and music differ before a click, they still
		// differ after it.
		Setting.Instance.SoundEnabled = !Setting.Instance.SoundEnabled;
		Setting.Instance.MusicEnabled = !Setting.Instance.MusicEnabled;
		UpdateImage ();
	}
}
