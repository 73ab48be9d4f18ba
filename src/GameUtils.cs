/*
 * Static helpers for Unity scenes: searching the hierarchy, laying out rows of icons, timed
 * callbacks run as coroutines, ray and camera geometry, 2D direction maths, line-by-line reading
 * of Resources text, and loading textures and prefabs. Delay runs its coroutines on
 * GameRuntime.Instance unless another owner is given, and PlayAnimAndExec uses it to run a
 * callback after a clip ends.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using System.Security.Cryptography;

public class GameUtils 
{
	public delegate void ProcessCallback(string line);

	public static Transform FindChildRecursive(Transform parent, string childName) {
		Transform child = null;

		// Searches depth-first. Once something is found, no further subtrees are searched, but a
		// later direct child with the name replaces the earlier find.
		foreach (Transform t in parent) {
			if (t.name == childName)
				child = t;
			if (child == null)
				child = FindChildRecursive(t, childName);
		}
		return child;
	}

	public static T FindChildTypeRecursive<T>(Transform parent) where T : Component {
		// Depth-first pre-order search of descendants. The parent's own components are not
		// checked.
		foreach (Transform t in parent) {
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
			comp = FindChildTypeRecursive<T>(t);
			if (comp != null)
				return comp;
		}
		return null;
	}

	public static void RemoveAllChildren(Transform parent) {
		List<GameObject> childList = new List<GameObject> ();
		// Children are collected first, and Destroy only takes effect at the end of the frame, so
		// the children stay under the parent until then.
		foreach (Transform t in parent) {
			childList.Add (t.gameObject);
		}
		foreach (GameObject go in childList) {
			GameObject.Destroy (go);
		}
	}

	public static string NumWithO(int n) {
		string origin = n.ToString ();
		// For example, 105 becomes "1O5".
		return origin.Replace ('0', 'O');
	}

	private static IEnumerator DoDelay(float time, Action callback) {
		
		yield return new WaitForSeconds(time);

		if (callback != null)
			callback();
	}

	public static void Delay(float time, Action callback) {
		Delay (time, GameRuntime.Instance, callback);
	}

	public static void Delay(float time, MonoBehaviour owner, Action callback) {
		// A zero delay runs the callback at once, within this call, with no coroutine.
		if (time == 0) {
			if (callback != null)
				callback();
			return;
		}
		// The coroutine belongs to the owner, so it stops if the owner is disabled or destroyed
		// before the time passes.
		owner.StartCoroutine (DoDelay (time, callback));
	}

	public static void PlaceIcons(GameObject objTamplate, Vector3 centerPos, int nCount, float fSpace, TextAlignment align) {
		Transform parent = objTamplate.transform.parent;

		// Every child of the template's parent counts, including the template itself. Clones are
		// added only until there are nCount children.
		for (int i=parent.childCount; i<nCount; i++) {
			GameObject go = GameObject.Instantiate(objTamplate);
			go.transform.parent = parent;
			go.transform.localScale = objTamplate.transform.localScale;
		}

		float start = 0;
		switch (align) {
		case TextAlignment.Left:
			start = 0;
			break;
		case TextAlignment.Right:
			start = -(nCount - 1) * fSpace;
			break;
		case TextAlignment.Center:
			// Centres the row. With fSpace 10, a count of 4 starts at -(1.5*10) = -15, giving -15,
			// -5, 5, 15. A count of 3 uses integer 3/2 = 1, so it starts at -10, giving -10, 0,
			// 10. Right alignment puts the last icon on centerPos.x.
			start = -((nCount % 2 == 0) ? ((nCount / 2 - 0.5f) * fSpace) : (nCount / 2 * fSpace));
			break;
		}

		// Children are placed in sibling order. Those past nCount are hidden rather than
		// destroyed, so a later call with a larger count can reuse them.
		for (int i=0; i<parent.childCount;i++) {
			Transform child = parent.GetChild(i);
			if (i < nCount) {
				child.gameObject.SetActive(true);
				child.localPosition = new Vector3(centerPos.x + start + i * fSpace, centerPos.y, centerPos.z);
			} else {
				child.gameObject.SetActive(false);
			}
		}
	}

	public static void PlayAnimAndExec(Animation anim, string name, Action callback) {
		AnimationClip clip = anim.GetClip (name);
		
		if (!clip) {
			if (callback != null)
				callback ();
			return;
		}

		// Waits clip.length seconds after Play before running the callback.
		float length = clip.length;

		anim.Play(name, PlayMode.StopAll);

		GameUtils.Delay (length, callback);
	}

	public static bool RayShpereIntersection(Ray ray, Vector3 vCenter, float fRadius, ref Vector3 vInter) {
		// Solves |origin + t*dir - center|^2 = r^2 as A*t^2 + B*t + C = 0, where U is the
		// discriminant. Example: origin (0,0,-5), dir (0,0,1), centre 0, radius 1 gives A=1,
		// B=-10, C=24 and U=4. Then t = (10-2)/2 = 4, so the hit is at (0,0,-1). On a false return
		// vInter is left unchanged.
		float A = ray.direction.sqrMagnitude;
		Vector3 vSO = ray.origin - vCenter;
		float B = 2 * Vector3.Dot(vSO, ray.direction);
		float C = vSO.sqrMagnitude - fRadius * fRadius;
		float U = B*B - 4 * A * C;

		if ( U < 0 )
			return false;

		// A sphere wholly behind the origin is no hit.
		if (-B + Mathf.Sqrt(U) < 0)
			return false;

		// Takes the nearer root, which may be negative when the origin is inside the sphere.
		float t = (-B - (Mathf.Sqrt(U))) / (2*A);
		vInter = ray.origin + ray.direction * t;
		return true;
	}

	public static bool IsVisibleByCamera(Bounds aabb, Camera camera) 
	{
		Plane[] camPlanes = GeometryUtility.CalculateFrustumPlanes (camera);
		return GeometryUtility.TestPlanesAABB(camPlanes, aabb);
	}

	public static Vector3 ConvertToV3(Vector4 v) {
		return new Vector3(v.x, v.y, v.z);
	}

	public static Vector2 ConvertToV2(Vector3 v) {
		return new Vector2 (v.x, v.y);
	}

	public static Vector2 JitterDir(Vector2 dir, float range) {
		// Adds a random offset of length up to range, then rescales to unit length.
		return (dir + UnityEngine.Random.insideUnitCircle * range).normalized;
	}

	/// <summary>
	/// Uses only x and y; z is ignored.
	/// </summary>
	public static float DistSqVector2(Vector3 v1, Vector3 v2) {
		float dx = v1.x - v2.x;
		float dy = v1.y - v2.y;
		return dx * dx + dy * dy;
	}

	public static Quaternion DirToQuat(float x, float y) {
		// Rotates about Z so local +X points along (x, y). For example, (0, 1) gives 90 degrees.
		// addAngle is added in degrees.
		return Quaternion.Euler(0, 0, Mathf.Rad2Deg * Mathf.Atan2(y, x));
	}

	public static Quaternion DirToQuat(float x, float y, float addAngle) {
		return Quaternion.Euler(0, 0, Mathf.Rad2Deg * Mathf.Atan2(y, x) + addAngle);
	}

	public static void AddChildAndReset(GameObject parent, GameObject child) {
		// With worldPositionStays false, the child's local position, rotation and scale are kept
		// and now apply relative to the new parent.
		child.transform.SetParent (parent.transform, false);
	}

	public static void ProcessFileByLine(string path, ProcessCallback cb) {
		TextAsset ta = Resources.Load<TextAsset> (path);

		// Example: "a\n\nb\n" gives "a", "" and "b". A final newline adds no empty line, and empty
		// text gives no calls.
		int startPos = 0;
		while (true) {
			// Lines are split on '\n' and '\r' stays in the line; text after the last newline is the
			// last line.
			int newLinePos = ta.text.IndexOf ('\n', startPos);
			if (newLinePos == -1) {
				if (startPos < ta.text.Length)
					cb (ta.text.Substring (startPos));
				break;
			}
			
			string line = ta.text.Substring (startPos, newLinePos - startPos);

			cb (line);

			startPos = newLinePos + 1;
		}
	}

	public static T RandomElement<T>(List<T> list) {
		// The integer Range excludes its upper bound, so the index runs from 0 to Count-1. The
		// list must not be empty.
		int index = UnityEngine.Random.Range(0, list.Count);
		return list [index];
	}

	public static T RandomElement<T>(T[] list) {
		int index = UnityEngine.Random.Range(0, list.Length);
		return list [index];
	}

	public static bool IsInOrthoCamera(Vector3 pos) {
		Camera cam = Camera.main;
		float verticalSize = cam.orthographicSize;
		// orthographicSize is half the view height, so with size 5 and aspect 1.6 the half-width
		// is 8. The edges count as outside, and z and camera rotation are ignored.
		float horizonSize = verticalSize * cam.aspect;
		Vector3 camPos = cam.transform.position;
		return pos.x < camPos.x + horizonSize && pos.x > camPos.x - horizonSize
			&& pos.y < camPos.y + verticalSize && pos.y > camPos.y - verticalSize;
	}

	public static Texture2D LoadTextureFromFile(string fileName) {
		Texture2D jpgTexture2D = null;

		try {
			if (File.Exists (fileName)) {
				byte[] bytes = File.ReadAllBytes (fileName);

				// The 2x2 size is replaced by the image's own size when LoadImage decodes the
				// bytes. A missing file or an exception leaves the result null.
				jpgTexture2D = new Texture2D (2, 2);

				jpgTexture2D.LoadImage (bytes);
			}
		}
		catch(Exception ex) {
			Debug.LogError ("LoadTextureFromFile error: " + ex.Message);
		}
		return jpgTexture2D;
	}

	public static GameObject LoadPrefab(string pfbName) {
		// Returns null when nothing is found at the path or the asset is not a GameObject.
		return Resources.Load (pfbName) as GameObject;
	}

	public static Vector3 TransformSpace(Vector3 v, Transform tfrom, Transform tto) {
		// Maps a point from tfrom's local space through world space into tto's local space.
		// Passing Vector3.zero gives tfrom's origin as seen from tto.
		return tto.worldToLocalMatrix.MultiplyPoint(tfrom.localToWorldMatrix.MultiplyPoint(v));
	}
}
