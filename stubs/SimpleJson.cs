// Stand-in for SimpleJson: JsonObject, JsonArray and the parse and write calls the game's save
// files need, handing the work on to Newtonsoft.Json. Numbers come back as long or double.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJson {
	public class JsonObject : Dictionary<string, object> { }

	public class JsonArray : List<object> { }

	public static class SimpleJson {
		public static string SerializeObject(object json) => JsonConvert.SerializeObject(json);

		/// <summary>False for text that is not JSON; empty text gives true and null.</summary>
		public static bool TryDeserializeObject(string json, out object obj) {
			try {
				obj = Convert(JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }));
				return true;
			} catch (JsonException) {
				obj = null;
				return false;
			}
		}

		static object Convert(JToken token) {
			switch (token) {
				case JObject o:
					var obj = new JsonObject();
					foreach (JProperty p in o.Properties())
						obj[p.Name] = Convert(p.Value);
					return obj;
				case JArray a:
					var array = new JsonArray();
					array.AddRange(a.Select(Convert));
					return array;
				default:
					return (token as JValue)?.Value;
			}
		}
	}
}
