/*
 * Builds the game's UI tree in code, wiring each view's fields by hand, then drives it without a
 * player. Run and Tap step the engine frame by frame, Click invokes a named button, and Execute
 * turns one text command into those calls. Render and FloorChar read the state back as text and
 * walk only active objects through Active, so anything hidden is neither printed nor clickable.
 * Every later call reads the fields Build fills, so Build must come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's scene as the engine would load it (built inactive, fields set, then activated), and
/// the engine's part: frames, taps, button clicks and the screen printed as text. The start and the
/// tests both use it.
/// </summary>
public class Scene {
	/// <summary>
	/// Frame step in seconds; Run turns a duration into a count of these, so 0.5 s becomes 30
	/// frames.
	/// </summary>
	public const float FRAME = 1f / 60;
	public const string LEGEND = "floors: @ ball, # block, _ empty, o coin, ^ coin above, O big coin, A big coin above, x crumbling";

	public GameObject root;
	public GameRuntime runtime;
	public MapView map;
	public BallView ball;
	public GameDialog dialog;
	public GameOverPanel panel;

	public static Scene Build() {
		Scene s = new Scene ();
		s.root = new GameObject ("Canvas", typeof(RectTransform));
		// Stays inactive until the end of Build so that, as in Unity, the components added below
		// get no Awake or OnEnable before their fields are set.
		s.root.SetActive (false);
		s.runtime = s.root.AddComponent<GameRuntime> ();
		Image background = Node ("Background", s.root, typeof(Image)).GetComponent<Image> ();

		GameObject mapGo = Node ("Map", s.root);
		MapView map = s.map = mapGo.AddComponent<MapView> ();
		map.seaView1 = Node ("Sea1", mapGo).AddComponent<SeaVew> ();
		map.seaView2 = Node ("Sea2", mapGo).AddComponent<SeaVew> ();
		// Puts the second sea tile one tile width right of the first; SeaVew records this spot in
		// Start, which runs only after activation.
		map.seaView2.transform.localPosition = new Vector3 (map.seaView2.width, 0);
		map.floorRoot = Node ("Floor", mapGo);
		map.blockRoot = Node ("Blocks", map.floorRoot);
		map.fxRoot = Node ("Fx", mapGo);
		map.ballView = s.ball = Node ("Ball", map.floorRoot, typeof(Image)).AddComponent<BallView> ();
		// The block template hangs under Map, not Blocks, so FloorChar's search of blockRoot never
		// counts it as a floor.
		map.blockTemplate = Block (mapGo);
		map.tipRoot = Label ("Tip", mapGo, "tap left: 1 floor, right: 2 floors").gameObject;
		map.tipRoot.AddComponent<TweenBreath> ();
		// Hidden at start, so Render and Click skip it, because Active stops at inactive objects.
		map.tipRoot.SetActive (false);
		GameObject hud = Node ("Hud", s.root);
		map.scoreLabel = Label ("Score", hud, "0");
		map.bestScoreLabel = Label ("Best", hud, "");
		map.coinLabel = Label ("Coins", hud, "");
		map.coinLabel.transform.localPosition = new Vector3 (-120, 260);
		map.coinTarget = Node ("CoinTarget", hud);
		map.coinTarget.transform.localPosition = new Vector3 (-140, 260);

		GameObject dialogGo = Node ("Dialog", s.root);
		GameDialog dialog = s.dialog = dialogGo.AddComponent<GameDialog> ();
		dialog.backImg = background;
		dialog.ballView = s.ball;
		dialog.coinLabel = map.coinLabel;
		dialog.titleRoot = Node ("Title", dialogGo, typeof(Image));
		dialog.selectRoot = Node ("Select", dialogGo);
		Button ("Prev", dialog.selectRoot, dialog.OnPreBall, -100, -150);
		Button ("Next", dialog.selectRoot, dialog.OnNextBall, 100, -150);
		dialog.buyButton = Button ("Buy", dialog.selectRoot, dialog.OnBuyBall, 0, -150);
		dialog.playButton = Button ("Play", dialog.selectRoot, dialog.OnPlay, 0, -150);
		dialog.priceLabel = Label ("Price", dialog.selectRoot, "");
		GameObject sound = Button ("Sound", dialogGo, null, 130, 250);
		SoundButton soundButton = sound.AddComponent<SoundButton> ();
		soundButton.imgOn = Node ("On", sound, typeof(Image)).GetComponent<Image> ();
		soundButton.imgOn.sprite = Resources.Load<Sprite> ("UI/sound_on");
		soundButton.imgOff = Node ("Off", sound, typeof(Image)).GetComponent<Image> ();
		soundButton.imgOff.sprite = Resources.Load<Sprite> ("UI/sound_off");

		GameObject panelGo = Node ("GameOver", dialogGo);
		GameOverPanel panel = s.panel = dialog.gameOverPanel = panelGo.AddComponent<GameOverPanel> ();
		panel.coinLabel = map.coinLabel;
		panel.replayButton = Button ("Replay", panelGo, panel.OnReplay, -60, -60);
		panel.videoButton = Button ("Video", panelGo, panel.OnReward, 60, -60);
		panel.rewardDescLabel = Label ("VideoText", panel.videoButton, "");
		panel.coinButton = Button ("Coin", panelGo, panel.OnContinueByCoin, 60, -60);
		panel.coinPriceLabel = Label ("CoinPrice", panel.coinButton, "");
		panel.rewardRoot = Node ("Reward", panelGo);
		panel.rewardLabel = Label ("RewardCoins", panel.rewardRoot, "");
		Button ("Claim", panel.rewardRoot, panel.OnClaim, 0, -120);
		// Render prints the game-over flag only while this panel is active in the hierarchy.
		panelGo.SetActive (false);

		s.root.SetActive (true);
		return s;
	}

	static GameObject Block(GameObject parent) {
		GameObject go = Node ("Block", parent);
		BlockView block = go.AddComponent<BlockView> ();
		block.img = Node ("Image", go, typeof(Image)).GetComponent<Image> ();
		block.face = Part ("Face", block.img.gameObject);
		block.eye1 = Part ("Eye1", block.face.gameObject);
		block.eye2 = Part ("Eye2", block.face.gameObject);
		block.mouthO = Part ("MouthO", block.face.gameObject);
		block.mouthH = Part ("MouthH", block.face.gameObject);
		block.coin = Part ("Coin", go);
		block.bigCoin = Part ("BigCoin", go);
		return go;
	}

	static GameObject Node(string name, GameObject parent, params Type[] components) {
		// Every node gets a RectTransform besides the types asked for; Part relies on this when it
		// casts transform.
		GameObject go = new GameObject (name, components.Append (typeof(RectTransform)).ToArray ());
		go.transform.SetParent (parent.transform, false);
		return go;
	}

	static RectTransform Part(string name, GameObject parent) {
		return (RectTransform)Node (name, parent, typeof(Image)).transform;
	}

	static Text Label(string name, GameObject parent, string text) {
		Text label = Node (name, parent, typeof(Text)).GetComponent<Text> ();
		label.text = text;
		return label;
	}

	static GameObject Button(string name, GameObject parent, UnityAction onClick, float x, float y) {
		GameObject go = Node (name, parent, typeof(Image), typeof(Button));
		if (onClick != null)
			go.GetComponent<Button> ().onClick.AddListener (onClick);
		go.transform.localPosition = new Vector3 (x, y);
		return go;
	}

	public void Run(float seconds) {
		// Math.Round gives the frame count, so 0.01 s (0.6 frames) runs one frame, while 0.008 s
		// (0.48) or a negative time runs none.
		for (int i = (int)Math.Round (seconds / FRAME); i > 0; i--)
			Engine.Frame (FRAME);
	}

	/// <summary>A tap on the left or right half of the screen, in the next frame.</summary>
	public void Tap(bool right) {
		// Presses at three quarters of the width for right and one quarter for left, halfway up,
		// then steps one frame.
		Input.PressMouse (new Vector3 (Screen.width * (right ? 0.75f : 0.25f), Screen.height / 2));
		Engine.Frame (FRAME);
	}

	/// <summary>Clicks the active button of that name; false when there is none.</summary>
	public bool Click(string name) {
		// Only active buttons are searched, in tree order from the root, so with two of one name
		// the first found wins.
		Button button = Active<Button> (root.transform).FirstOrDefault (b => b.name == name);
		if (button == null)
			return false;
		button.onClick.Invoke ();
		return true;
	}

	/// <summary>Runs one command of the start, then half a second of frames; gives an error or null.</summary>
	public string Execute(string command) {
		// Empty entries are dropped, so extra spaces between words still give two words.
		string[] words = command.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		string error = null;
		float seconds;
		// left, right and the ads commands must match the whole string, while click and wait go by
		// the split words: "click  Play" works, "ads  on" does not.
		if (command == "left" || command == "right")
			Tap (command == "right");
		else if (words.Length == 2 && words [0] == "click")
			error = Click (words [1]) ? null : "no active button " + words [1];
		else if (words.Length == 2 && words [0] == "wait" && float.TryParse (words [1], out seconds))
			Run (seconds);
		else if (command == "ads on" || command == "ads off")
			MobileAds.NetworkReachable = command == "ads on";
		else
			return "commands: left, right, click NAME, wait SECONDS, ads on, ads off";
		// Every accepted command, a failed click included, gets half a second more; the usage case
		// returns before this.
		Run (0.5f);
		return error;
	}

	/// <summary>The components of that type on the active objects from t down.</summary>
	static IEnumerable<T> Active<T>(Transform t) where T : Component {
		// An inactive object ends the walk for its whole subtree, so checking activeSelf at each
		// level on the way down is enough; an object's own component comes before its children's.
		if (!t.gameObject.activeSelf)
			yield break;
		if (t.GetComponent<T> () != null)
			yield return t.GetComponent<T> ();
		foreach (Transform child in t)
			foreach (T found in Active<T> (child))
				yield return found;
	}

	/// <summary>The screen as text: labels, buttons, the ball and the visible floors.</summary>
	public string Render() {
		StringBuilder sb = new StringBuilder ();
		sb.Append (dialog.titleRoot.activeInHierarchy ? "[title] " : "").Append (panel.gameObject.activeInHierarchy ? "[game over] " : "");
		sb.Append ("labels:");
		foreach (Text label in Active<Text> (root.transform))
			sb.Append (" ").Append (label.name).Append (" \"").Append (label.text).Append ("\"");
		sb.Append ("\nbuttons:");
		foreach (Button button in Active<Button> (root.transform)) {
			Sprite icon = button.GetComponent<Image> ().sprite;
			sb.Append (" ").Append (button.name).Append (icon ? "(" + icon.name + ")" : "");
		}
		Sprite image = ball.GetComponent<Image> ().sprite;
		sb.Append ("\nball: ").Append (image ? image.name : "none").Append (ball.isDead ? ", fallen" : "").Append (" on floor ").Append (ball.floorIndex);
		float halfWidth = runtime.ScreenRect.width / 2, x = ball.transform.localPosition.x;
		// The span is half the screen width on either side of the ball, in block units: with half
		// a width of 3 blocks and the ball on floor 5, first is 2 and last is 8, seven floors.
		int first = (int)Mathf.Floor ((x - halfWidth) / GameDefine.BLOCK_SIZE), last = (int)Mathf.Ceil ((x + halfWidth) / GameDefine.BLOCK_SIZE);
		sb.Append ("\nfloors ").Append (first).Append ("..").Append (last).Append (": ");
		for (int i = first; i <= last; i++)
			sb.Append (i == ball.floorIndex && !ball.isDead ? '@' : FloorChar (i));
		return sb.ToString ();
	}

	/// <summary>The floor as the screen shows it, by the legend.</summary>
	public char FloorChar(int index) {
		// Only active blocks under blockRoot count; with none for this index the floor prints as
		// empty.
		BlockView block = Active<BlockView> (map.blockRoot.transform).FirstOrDefault (b => b.FloorIndex == index);
		if (block == null)
			return '_';
		// Checks run in priority: crumbling hides any coin, and a coin on the floor is tested
		// before one above it.
		if (block.fallState != BlockView.FallState.NONE)
			return 'x';
		if (block.Floor.Coin == Floor.CoinState.DOWN)
			return block.Floor.BigCoin ? 'O' : 'o';
		if (block.Floor.Coin == Floor.CoinState.UP)
			return block.Floor.BigCoin ? 'A' : '^';
		return '#';
	}
}
