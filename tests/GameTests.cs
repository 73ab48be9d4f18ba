/*
 * The tests write save data as JSON, launch the game's scene, press its buttons by name and run
 * frames of game time, then check which objects are shown, label texts, the ball's floor and the
 * map's positions, the saved JSON, and the text Heard returns, where sounds appear as "sound: …"
 * lines and ads as "ad: …" lines. Hop(false) moves the ball one floor and Hop(true) two, and
 * FloorChar gives one character per floor: '#' for a block, '_' for an empty floor, 'x' for a
 * block that is gone, and coin marks.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each thing the game does, through the start's own scene.</summary>
public class GameTests : SceneTest {
	[Fact]
	public void LaunchShowsTitleWithSavedDataAndMap() {
		Save ("{\"best\":7,\"coins\":3}");
		Launch ();
		Assert.True (Shown ("Title") && Shown ("Play"));
		Assert.Equal ("Best: 7", Text ("Best"));
		Assert.Equal ("3", Text ("Coins"));
		Assert.Equal (0, scene.ball.floorIndex);
		// All eleven floors from -5 to 5 around the starting floor are blocks at launch.
		Assert.All (Enumerable.Range (-5, 11), i => Assert.Equal ('#', scene.FloorChar (i)));
		Assert.NotEqual (new Color (1, 1, 1), scene.dialog.backImg.color);
		Assert.Contains ("sound: music", Heard ());
	}

	[Fact]
	public void ChoosingBallsWrapsAroundAndShowsPrice() {
		Save ("{\"coins\":15}");
		Launch ();
		scene.Click ("Next");
		// Next goes from ball 0 to ball 1, which costs 10, so with 15 coins Buy is shown in place
		// of Play.
		Assert.Equal ("10", Text ("Price"));
		Assert.True (Shown ("Buy") && !Shown ("Play"));
		scene.Click ("Prev");
		scene.Click ("Prev");
		// Two Prevs go 1 → 0 → the last ball, whose price of 100 is above the 15 coins, so Buy
		// stays hidden; one Next then wraps back to the owned ball 0.
		Assert.Equal ("100", Text ("Price"));
		Assert.False (Shown ("Buy"));
		Assert.Equal ("ball5", scene.ball.GetComponent<Image> ().sprite.name);
		scene.Click ("Next");
		Assert.True (Shown ("Play") && !Shown ("Price"));
	}

	[Fact]
	public void BuyingTakesCoinsOnlyWhenEnough() {
		Save ("{\"coins\":15}");
		Launch ();
		scene.Click ("Next");
		scene.Click ("Buy");
		Assert.Equal ("5", Text ("Coins"));
		Assert.True (Shown ("Play") && !Shown ("Buy"));
		// 15 − 10 leaves 5 coins, and the saved "balls" list now holds 0 and 1.
		Assert.Equal (new[] { 0, 1 }, Saved () ["balls"].Select (b => (int)b));
		scene.Click ("Next");
		// Calling OnBuyBall directly, with the Buy button not pressed, must leave the 5 coins
		// alone and ball 2 unowned.
		scene.dialog.OnBuyBall ();
		Assert.Equal (5, scene.runtime.userData.CoinCount);
		Assert.False (scene.runtime.userData.HasBall (2));
	}

	[Fact]
	public void PlayStartsRoundWithChosenBall() {
		Save ("{\"balls\":[0,1]}");
		Launch ();
		scene.Click ("Next");
		scene.Click ("Play");
		scene.Run (1f);
		Assert.Equal (1, (int)Saved () ["ball"]);
		Assert.False (Shown ("Title") || Shown ("Select"));
		Assert.Equal ("0", Text ("Score"));
		Assert.True (Shown ("Score"));
		Assert.Equal (0, scene.map.transform.localPosition.y);
		Assert.Equal (0, scene.ball.transform.localPosition.y);
	}

	[Fact]
	public void TapsHopOneOrTwoFloorsAndScroll() {
		Play ();
		Hop (false);
		Assert.Equal ("1", Text ("Score"));
		Hop (true);
		Assert.Equal (3, scene.ball.floorIndex);
		Assert.Equal ("3", Text ("Score"));
		// One hop of one floor and one of two give floor and score 3, and the floor row has
		// shifted left by three block widths.
		Assert.Equal (-3 * GameDefine.BLOCK_SIZE, scene.map.floorRoot.transform.localPosition.x);
		scene.Run (3f);
		// Three seconds later the floor the ball started on reads 'x'.
		Assert.Equal ('x', scene.FloorChar (0));
	}

	[Fact]
	public void CoinsOnAndAboveBlocksAreTaken() {
		Play ();
		int expected = 0;
		string taken = "";
		while (scene.ball.floorIndex < 70) {
			int floor = scene.ball.floorIndex;
			char next = scene.FloorChar (floor + 1), after = scene.FloorChar (floor + 2);
			// Over an empty, '^' or 'A' floor the ball hops two floors, taking the '^'/'A' coin
			// over the skipped floor and any 'o'/'O' coin on the landing floor; for example '^'
			// then 'O' adds 1 + 5 = 6.
			bool over = "_^A".Contains (next);
			taken += over ? next.ToString () + after : next.ToString ();
			expected += over ? Value (next, "^A") + Value (after, "oO") : Value (next, "oO");
			Hop (over);
		}
		scene.Run (1f);
		Assert.True (taken.Contains ('o') && taken.Contains ('^') && (taken.Contains ('O') || taken.Contains ('A')), taken);
		Assert.Equal (expected.ToString (), Text ("Coins"));
		Assert.Equal (expected, scene.runtime.userData.CoinCount);
	}

	/// <summary>
	/// A mark outside the given set is worth 0; 'O' and 'A' are worth 5 and the rest 1, so
	/// Value('A', "^A") is 5 and Value('o', "^A") is 0.
	/// </summary>
	static int Value(char floor, string coins) => coins.IndexOf (floor) < 0 ? 0 : floor == 'O' || floor == 'A' ? 5 : 1;

	[Fact]
	public void BallFallsWhenBlockCrumblesOrFloorIsEmpty() {
		Play ();
		Hop (false);
		// Standing four seconds on the first block kills the ball, but GameOver appears only after
		// two more seconds.
		scene.Run (4f);
		Assert.True (scene.ball.isDead);
		Assert.False (Shown ("GameOver"));
		scene.Run (2f);
		Assert.True (Shown ("GameOver"));

		Play ();
		while (scene.FloorChar (scene.ball.floorIndex + 1) != '_')
			Hop (false);
		// With the next floor empty, a one-floor hop lands on nothing and the ball dies at once.
		Hop (false);
		Assert.True (scene.ball.isDead);
	}

	[Fact]
	public void GameOverSavesBestAndCoinsAndOffersChoices() {
		Save ("{\"best\":1,\"coins\":4}");
		Play ();
		Hop (true);
		Die ();
		Assert.Equal (3, (int)Saved () ["best"]);
		Assert.Equal (4, (int)Saved () ["coins"]);
		// Coin stays hidden with only 4 coins, below the 20 a coin continue costs in the next
		// test.
		Assert.True (Shown ("Replay") && Shown ("Video") && !Shown ("Coin"));
		Assert.Equal ("Continue", Text ("VideoText"));
	}

	[Fact]
	public void ReplayGoesBackToTitleWithNewMap() {
		Play ();
		Die ();
		scene.Click ("Replay");
		scene.Run (0.5f);
		Assert.True (Shown ("Title") && !Shown ("GameOver") && !Shown ("Score"));
		Assert.Equal ("Best: 1", Text ("Best"));
		Assert.Equal (0, scene.ball.floorIndex);
		Assert.False (scene.ball.isDead);
		Assert.DoesNotContain ('x', Enumerable.Range (-5, 11).Select (scene.FloorChar));
	}

	[Fact]
	public void ContinueWithCoinsAtMostThreeTimes() {
		Save ("{\"coins\":61}");
		MobileAds.NetworkReachable = false;
		Play ();
		for (int i = 1; i <= 3; i++) {
			Die ();
			int floor = scene.ball.floorIndex;
			scene.Click ("Coin");
			scene.Run (1f);
			Assert.False (scene.ball.isDead || Shown ("GameOver") || Shown ("Tip"));
			Assert.Equal (floor, scene.ball.floorIndex);
			Assert.Equal ('#', scene.FloorChar (floor));
			// Each coin continue takes 20 coins, 61 → 41 → 21 → 1, and puts the ball back on a
			// block on the same floor.
			Assert.Equal (61 - 20 * i, (int)Saved () ["coins"]);
		}
		Die ();
		Assert.True (Shown ("Replay") && !Shown ("Coin"));
		// Replay's local x is 0 once Coin is hidden.
		Assert.Equal (0, Find ("Replay").transform.localPosition.x);
	}

	[Fact]
	public void VideoContinuesThenDoublesCoinsAndFailsToReplayOnly() {
		Play ();
		for (int i = 0; i < 3; i++) {
			Die ();
			scene.Click ("Video");
			scene.Run (0.5f);
			Assert.False (Shown ("GameOver"));
		}
		Die ();
		// After three video continues, the video choice changes to doubling the round's coins.
		Assert.Equal ("x2 Coins", Text ("VideoText"));
		scene.Click ("Video");
		scene.Run (0.1f);
		Assert.True (Shown ("Claim") && !Shown ("Replay"));
		Assert.Equal ("+1", Text ("RewardCoins"));
		scene.Click ("Claim");
		scene.Run (1f);
		Assert.Equal (1, (int)Saved () ["coins"]);
		Assert.True (Shown ("Replay"));

		Play ();
		Die ();
		// With the network unreachable the video fails, and only Replay is left.
		MobileAds.NetworkReachable = false;
		scene.Click ("Video");
		scene.Run (0.1f);
		Assert.True (Shown ("Replay") && !Shown ("Video") && !Shown ("Coin"));
	}

	[Fact]
	public void SoundButtonFlipsSoundAndMusic() {
		Launch ();
		scene.Click ("Sound");
		Assert.Equal ("sound_off", Find ("Sound").GetComponent<Image> ().sprite.name);
		Assert.False ((bool)Saved ("setting.data") ["sound"]);
		Heard ();
		scene.Click ("Play");
		Hop (true);
		// With sound off, the hop prints no sound line; switching it back on starts the music
		// again.
		Assert.DoesNotContain ("sound:", Heard ());
		scene.Click ("Sound");
		Assert.Equal ("sound: music", Heard ().Trim ());
		Assert.Equal ("sound_on", Find ("Sound").GetComponent<Image> ().sprite.name);
	}

	[Fact]
	public void ProgressAndSettingsSurviveRestart() {
		Save ("{\"coins\":30}");
		Launch ();
		scene.Click ("Next");
		scene.Click ("Buy");
		scene.Click ("Sound");
		scene.Click ("Play");
		scene.Run (1f);
		Die ();
		Launch ();
		Assert.Equal ("Best: 1", Text ("Best"));
		// 30 − 10 for ball 1 leaves 20 coins, and ball 1 shows the sprite "ball2" after the
		// restart.
		Assert.Equal ("20", Text ("Coins"));
		Assert.Equal ("ball2", scene.ball.GetComponent<Image> ().sprite.name);
		Assert.True (scene.runtime.userData.HasBall (1));
		Assert.Equal ("sound_off", Find ("Sound").GetComponent<Image> ().sprite.name);
	}

	[Fact]
	public void AdsShowWhenAskedWhileReachable() {
		Play ();
		// Starting a round shows one interstitial, and dying shows another and a banner.
		Assert.Equal (1, Count (Heard (), "ad: interstitial"));
		Die ();
		string ads = Heard ();
		Assert.Equal (2, Count (ads, "ad: interstitial"));
		Assert.Contains ("ad: banner", ads);

		MobileAds.NetworkReachable = false;
		Play ();
		Die ();
		// The "AppLovin started" line is removed before the check.
		Assert.DoesNotContain ("ad:", Heard ().Replace ("ad: AppLovin started", ""));
		Assert.False (Shown ("Video"));
	}

	/// <summary>
	/// Splitting on the part gives one more piece than it has matches, so "a ad: x ad: x" gives 3 −
	/// 1 = 2.
	/// </summary>
	static int Count(string text, string part) => text.Split (part).Length - 1;

	[Fact]
	public void TipBreathesAroundItsScale() {
		Play ();
		scene.Run (0.3f);
		// The tip's scale goes between 0.9 and 1.1 once a second; it is compared to four decimal
		// places.
		Assert.Equal (1 + Mathf.Sin (Time.time * 2 * Mathf.PI) * 0.1f, Find ("Tip").transform.localScale.x, 4);
	}

	[Fact]
	public void SeaScrollsWithBallAndWraps() {
		Play ();
		for (int i = 0; i < 8; i++)
			Hop (scene.FloorChar (scene.ball.floorIndex + 2) != '_');
		float x = scene.ball.transform.localPosition.x;
		Assert.True (x > 320);
		// Each sea view sits at its start x minus the ball's x, 320 and 640 apart; at a ball x of
		// 400 they are at −80 and 240.
		Assert.Equal (320 - x, scene.map.seaView1.transform.localPosition.x, 3);
		Assert.Equal (640 - x, scene.map.seaView2.transform.localPosition.x, 3);
	}
}
