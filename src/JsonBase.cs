/*
 * Reads loosely typed values from SimpleJson trees. The As* converters turn any scalar into a
 * typed value or a given default, and the member, count and for-each helpers return null, zero or
 * nothing when the node is not the expected container. This lets lookups be chained without type
 * checks. Subclasses override LoadFromJsonObject to fill themselves from a parsed object.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

public class JsonBase
{
	public delegate void ObjectCallback(string key, object value);
	public delegate void ArrayCallback(object value);

	public JsonBase() {

	}
	public virtual bool LoadFromJsonObject(JsonObject json) {
		// The base class loads nothing and reports success.
		return true;
	}
	public static int AsInt(object x, int defaultValue) {
		// A nested array or object is not a scalar. Debug.DebugBreak pauses the editor, and the
		// default is returned.
		if (x is JsonArray || x is JsonObject) {
			Debug.DebugBreak();
			return defaultValue;
		}
		if (x == null)
			return defaultValue;
		// Non-strings are parsed through ToString. For example, "12" gives 12, while "abc" or
		// "3.5" gives the default.
		string s = (x is string) ? (string)x : x.ToString ();
		int value = defaultValue;
		if (int.TryParse (s, out value))
			return value;
		return defaultValue;
	}

	public static bool AsBool(object x, bool defaultValue) {
		if (x is JsonArray || x is JsonObject) {
			Debug.DebugBreak();
			return defaultValue;
		}
		if (x == null)
			return defaultValue;
		if (x is bool)
			return (bool)x;
		// Only an int is read as a number. Any other numeric type goes through ToString, so a
		// boxed long 1 becomes "1", fails bool.TryParse and returns the default. Strings match
		// "true" and "false" in any case.
		if (x is int)
			return ((int)x != 0);
		string s = (x is string) ? (string)x : x.ToString ();
		bool value = defaultValue;
		if (bool.TryParse (s, out value))
			return value;
		return defaultValue;
	}

	public static int AsInt(object x) {
		return AsInt (x, 0);
	}
		
	public static double AsDouble(object x, double defaultValue) {
		if (x is JsonArray || x is JsonObject) {
			Debug.DebugBreak();
			return defaultValue;
		}
		if (x == null)
			return defaultValue;
		string s = (x is string) ? (string)x : x.ToString ();
		double value = defaultValue;
		if (double.TryParse (s, out value))
			return value;
		return defaultValue;
	}

	public static double AsDouble(object x) {
		return AsDouble (x, 0f);
	}

	public static string AsString(object x, string defaultValue) {
		if (x is JsonArray || x is JsonObject) {
			Debug.DebugBreak();
			return defaultValue;
		}
		if (x == null)
			return defaultValue;
		return (x is string) ? (string)x : x.ToString ();
	}

	public static string AsString(object x) {
		return AsString (x, string.Empty);
	}

	public static float AsFloat(object x, float defaultValue) {
		// Parses as a double, then narrows to float.
		return (float)AsDouble (x, defaultValue);
	}

	public static float AsFloat(object x) {
		return AsFloat (x, 0f);
	}

	public static DateTime AsDateTime(object x, DateTime defaultValue) {
		DateTime result;
		// A null or container input becomes an empty string through AsString, which fails to
		// parse, so the default is returned.
		if (DateTime.TryParse (AsString(x), out result))
			return result;
		return defaultValue;
	}

	public static object ObjMember(object x, string key) {
		if (x is JsonObject) {
			JsonObject obj = x as JsonObject;
			// A missing key or a non-object gives null. The next ObjMember or As* call accepts
			// that null, so chains stay null-tolerant.
			return (obj.ContainsKey (key) ? obj[key] : null);
		}
		return null;
	}

	public static void ObjForEach(object x, ObjectCallback callback) {
		if (x is JsonObject) {
			JsonObject obj = x as JsonObject;
			foreach (KeyValuePair<string, object> kp in obj) {
				callback(kp.Key, kp.Value);
			}
		}
	}

	public static int ArrayCount(object x) {
		if (x is JsonArray) {
			JsonArray array = x as JsonArray;
			return array.Count;
		}
		return 0;
	}

	public static object ArrayMember(object x, int index) {
		if (x is JsonArray) {
			JsonArray array = x as JsonArray;
			// An index out of range gives null rather than throwing.
			return (index >= 0 && index < array.Count) ? array[index] : null;
		}
		return null;
	}

	public static void ArrayForEach(object x, ArrayCallback callback) {
		if (x is JsonArray) {
			JsonArray array = x as JsonArray;
			foreach (object o in array) {
				callback(o);
			}
		}
	}
}
