/*
 * Checks the game's helper rules: floor generation in the map, the end-of-run panel, loading of
 * saved data, lenient JSON conversions, file helpers, the object pool and the GameUtils scene
 * helpers. Each test gets a fresh engine, an empty temporary save folder, a fixed seed and
 * captured console output from SceneTest. Tests that need time to pass call Launch first, so that
 * a scene exists for scene.Run to advance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the game rests on: map, panel, saved data, JSON, files, helpers and the pool.</summary>
public class RuleTests : SceneTest {
	[Fact]
	public void MapFloorsKeepTheirRules() {
		bool bigCoinsLater = false;
		for (int seed = 0; seed < 20; seed++) {
			// Seeding each round makes every one of the 20 maps reproducible.
			UnityEngine.Random.InitState (seed);
			Map map = new Map ();
			// Asking for floor 60 first means the rules below are checked after a jump ahead, not
			// only after floors are requested in order.
			map.GetFloor (60);
			// Floors -3 through 9 must all be solid and hold no coin.
			for (int i = -3; i < 10; i++)
				Assert.True (!map.GetFloor (i).Empty && map.GetFloor (i).Coin == Floor.CoinState.NONE);
			for (int i = 11; i <= 200; i++) {
				Floor last = map.GetFloor (i - 1), floor = map.GetFloor (i);
				// After an empty floor or an UP coin, the next floor must be solid and must not
				// hold an UP coin.
				if (last.Empty || last.Coin == Floor.CoinState.UP)
					Assert.True (!floor.Empty && floor.Coin != Floor.CoinState.UP);
				Assert.False (i < 30 && floor.BigCoin);
				bigCoinsLater |= floor.BigCoin;
			}
			// Repeated requests return the same Floor object until Reset, which makes a new one.
			Assert.Same (map.GetFloor (50), map.GetFloor (50));
			Floor before = map.GetFloor (50);
			map.Reset ();
			Assert.NotSame (before, map.GetFloor (50));
		}
		// Across all 20 seeds, at least one big coin must appear between floors 30 and 200.
		Assert.True (bigCoinsLater);
	}

	[Fact]
	public void PanelWithoutVideoOrEnoughCoinsOffersOnlyReplay() {
		// With 19 coins saved and no network, Replay alone is shown, and it is centred at x 0.
		Save ("{\"coins\":19}");
		GoogleMobileAds.Api.MobileAds.NetworkReachable = false;
		Play ();
		Die ();
		Assert.True (Shown ("Replay") && !Shown ("Coin") && !Shown ("Video"));
		Assert.Equal (0, Find ("Replay").transform.localPosition.x);
	}

	[Fact]
	public void SavedDataMissingEmptyOrBadLeavesDefaults() {
		// A null entry writes no file at all; the others write empty text, text that is not JSON,
		// and an array in place of an object.
		foreach (string text in new[] { null, "", "not json", "[1]" }) {
			if (text != null)
				Save (text);
			UserData data = new UserData ();
			data.LoadFile ("user.data");
			Assert.True (data.BestScore == 0 && data.CoinCount == 0 && data.HasBall (0) && !data.HasBall (1));
		}
	}

	[Fact]
	public void JsonConversionsFallBackOnArraysObjectsNullsAndBadText() {
		// An array, an object, null and unparseable text each give back the fallback that was
		// passed in.
		foreach (object bad in new object[] { new JsonArray (), new JsonObject (), null, "x" }) {
			Assert.Equal (5, JsonBase.AsInt (bad, 5));
			Assert.Equal (2.5, JsonBase.AsDouble (bad, 2.5));
			Assert.True (JsonBase.AsBool (bad, true));
			Assert.Equal (new DateTime (1, 1, 2), JsonBase.AsDateTime (bad, new DateTime (1, 1, 2)));
		}
		Assert.Equal ("d", JsonBase.AsString (new JsonArray (), "d"));
		Assert.Equal ("", JsonBase.AsString (null));
		Assert.Equal (12, JsonBase.AsInt ("12", 5));
		// A nonzero number counts as true.
		Assert.True (JsonBase.AsBool (3, false));
		Assert.True (JsonBase.AsBool ("true", false));
		Assert.Equal (new DateTime (2020, 1, 2), JsonBase.AsDateTime ("2020-01-02", DateTime.MinValue));

		object json;
		Assert.True (SimpleJson.SimpleJson.TryDeserializeObject ("{\"a\":[1,2],\"b\":null}", out json));
		object array = JsonBase.ObjMember (json, "a");
		Assert.Equal (2, JsonBase.ArrayCount (array));
		Assert.Equal (2, JsonBase.AsInt (JsonBase.ArrayMember (array, 1)));
		// An index past either end gives null rather than throwing.
		Assert.Null (JsonBase.ArrayMember (array, 2));
		Assert.Null (JsonBase.ArrayMember (array, -1));
		Assert.Null (JsonBase.ObjMember (json, "z"));
		// Asking the wrong kind of container gives null or a count of 0.
		Assert.Null (JsonBase.ObjMember (array, "a"));
		Assert.Equal (0, JsonBase.ArrayCount (json));
		List<string> keys = new List<string> ();
		JsonBase.ObjForEach (json, (key, value) => keys.Add (key));
		// Keys come out in the order they appear in the text.
		Assert.Equal (new[] { "a", "b" }, keys);
	}

	[Fact]
	public void FileErrorsGiveEmptyTextFalseOrReachTheCaller() {
		string dir = Application.persistentDataPath;
		Assert.Equal ("", FileUtils.ReadTextFile (Path.Combine (dir, "none")));
		// A bare name is resolved under the persistent data path, as SavePath shows on the next
		// lines.
		FileUtils.WriteTextFile ("a.txt", "hi");
		Assert.Equal ("hi", FileUtils.ReadWritableTextFile ("a.txt"));
		Assert.True (FileUtils.DeleteFile (SavePath ("a.txt")));
		Assert.False (File.Exists (SavePath ("a.txt")));
		// A path inside a missing folder gives false, but deleting a folder path throws.
		Assert.False (FileUtils.DeleteFile (Path.Combine (dir, "none", "a.txt")));
		Assert.Throws<UnauthorizedAccessException> (() => FileUtils.DeleteFile (dir));
		Assert.Throws<DirectoryNotFoundException> (() => FileUtils.WriteTextFile ("none/a.txt", "hi"));
	}

	[Fact]
	public void PoolReusesLastPutWithoutReactivating() {
		Image template = new GameObject ("Icon", typeof(Image)).GetComponent<Image> ();
		GameObjectPool<Image> pool = new GameObjectPool<Image> (template);
		// Clones keep the template's name, with no suffix added.
		Image a = pool.GetFree (), b = pool.GetFree ();
		Assert.True (a != b && a != template && a.name == "Icon");
		pool.Put (a);
		pool.Put (b);
		// Items come back last-in first-out, and a reused item stays inactive.
		Assert.Same (b, pool.GetFree ());
		Assert.Same (a, pool.GetFree ());
		Assert.False (a.gameObject.activeSelf);
	}

	[Fact]
	public void FindChildrenPlaceIconsAndRemoveThem() {
		Transform root = new GameObject ("root").transform, first = Child ("x", root), last = Child ("x", root);
		Child ("y", first).gameObject.AddComponent<SeaVew> ();
		// When two children share a name, the later one is returned.
		Assert.Same (last, GameUtils.FindChildRecursive (root, "x"));
		Assert.Equal ("y", GameUtils.FindChildTypeRecursive<SeaVew> (root).name);
		Assert.Null (GameUtils.FindChildRecursive (root, "z"));

		Transform row = new GameObject ("row").transform, icon = Child ("icon", row);
		GameUtils.PlaceIcons (icon.gameObject, Vector3.zero, 4, 10, TextAlignment.Center);
		// Four icons 10 apart and centred span 30, so they start at -15.
		Assert.Equal (new float[] { -15, -5, 5, 15 }, Enumerable.Range (0, 4).Select (i => row.GetChild (i).localPosition.x));
		// The second call reuses the existing icons, hides the extra two, and right alignment puts
		// the first icon at -10.
		GameUtils.PlaceIcons (icon.gameObject, Vector3.zero, 2, 10, TextAlignment.Right);
		Assert.Equal (new[] { true, true, false, false }, Enumerable.Range (0, 4).Select (i => row.GetChild (i).gameObject.activeSelf));
		Assert.Equal (-10, row.GetChild (0).localPosition.x);

		GameUtils.RemoveAllChildren (root);
		Assert.Equal (0, root.childCount);
		// Unity's overloaded == makes a destroyed object compare equal to null.
		Assert.True (first == null);
	}

	static Transform Child(string name, Transform parent) {
		Transform t = new GameObject (name).transform;
		// Passing false keeps the local values exactly as set.
		t.SetParent (parent, false);
		return t;
	}

	[Fact]
	public void ResourceFileGivesEachLineWithTheLastUnterminated() {
		string path = Path.Combine (AppContext.BaseDirectory, "Resources", "lines.txt");
		// The text "a\r\n\nb" splits on \n only, so the \r is kept and the unterminated "b" is
		// still delivered.
		File.WriteAllText (path, "a\r\n\nb");
		List<string> lines = new List<string> ();
		GameUtils.ProcessFileByLine ("lines", lines.Add);
		// The file is deleted before the assert, so a failure leaves nothing behind.
		File.Delete (path);
		Assert.Equal (new[] { "a\r", "", "b" }, lines);
	}

	[Fact]
	public void DelayAndAnimationCallBackAfterTheirTime() {
		Launch ();
		int calls = 0;
		// A zero delay calls back at once.
		GameUtils.Delay (0, () => calls++);
		Assert.Equal (1, calls);
		Animation anim = scene.root.AddComponent<Animation> ();
		anim.AddClip (new AnimationClip { length = 1 }, "hop");
		GameUtils.PlayAnimAndExec (anim, "hop", () => calls++);
		// An unknown clip calls back at once, while the 1-second "hop" waits until more than 1
		// second has passed.
		GameUtils.PlayAnimAndExec (anim, "none", () => calls++);
		Assert.Equal (2, calls);
		scene.Run (0.9f);
		Assert.Equal (2, calls);
		scene.Run (0.2f);
		Assert.Equal (3, calls);
	}

	[Fact]
	public void SpaceAndCameraHelpers() {
		Transform world = new GameObject ("w").transform, parent = Child ("p", world), child = Child ("c", parent);
		parent.localPosition = new Vector3 (10, 0);
		parent.localScale = new Vector3 (2, 2, 1);
		child.localPosition = new Vector3 (1, 1);
		// The child at (1,1) under a parent at (10,0) with scale 2 maps to (10+2, 0+2) = (12, 2),
		// and back again to (0, 0).
		Vector3 p = GameUtils.TransformSpace (Vector3.zero, child, world), back = GameUtils.TransformSpace (p, world, child);
		Assert.Equal ((12f, 2f, 0f, 0f), (p.x, p.y, back.x, back.y));

		Vector3 hit = Vector3.zero;
		// A ray from z -10 hits a sphere of radius 2 on its near side, at z -2. A ray offset by 3
		// misses it.
		Assert.True (GameUtils.RayShpereIntersection (new Ray (new Vector3 (0, 0, -10), Vector3.forward), Vector3.zero, 2, ref hit));
		Assert.Equal (-2, hit.z, 4);
		Assert.False (GameUtils.RayShpereIntersection (new Ray (new Vector3 (0, 3, -10), Vector3.forward), Vector3.zero, 2, ref hit));

		Camera cam = new GameObject ("cam", typeof(Camera)).GetComponent<Camera> ();
		cam.transform.localPosition = new Vector3 (0, 0, -10);
		cam.aspect = 1;
		// A box centred at 5.4 has its near edge at 4.9 and counts as visible; a box centred at 6,
		// with its edge at 5.5, does not.
		Assert.True (GameUtils.IsVisibleByCamera (new Bounds (new Vector3 (5.4f, 0), Vector3.one), cam));
		Assert.False (GameUtils.IsVisibleByCamera (new Bounds (new Vector3 (6, 0), Vector3.one), cam));
		Assert.True (GameUtils.IsInOrthoCamera (new Vector3 (4, -4)));
		Assert.False (GameUtils.IsInOrthoCamera (new Vector3 (0, 5.1f)));
		// The 0 digit in 105 becomes the letter O.
		Assert.Equal ("1O5", GameUtils.NumWithO (105));
	}
}
