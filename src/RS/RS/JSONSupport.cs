/*
 * Reads typed values from a string-keyed dictionary of parsed MiniJSON data. When a key is missing
 * or its value is null, the getters return 0, an empty string or null. Subclasses keep their data
 * in m_dict and call the protected instance getters, which forward to the static ones. Each static
 * getter first calls chkKey, which logs and rejects a null dictionary, an absent key or a null
 * value. Static helpers also convert between JSON text, Hashtable and Dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace RS {
    public class JSONSupport { 
		//==========================================================
		protected Dictionary<string, object> m_dict;

		public JSONSupport() {

		}

		protected bool chkKey(string key) { 
			return chkKey(m_dict, key);
		}
		protected double getDouble(string key) { 
			return getDouble(m_dict, key);
		}
		protected float getFloat(string key) { 
			return getFloat(m_dict, key);
		}
		protected long getLong(string key) { 
			return getLong(m_dict, key);
		}
		protected int getInt(string key) { 
			return getInt(m_dict, key);
		}
		protected bool getBool(string key) { 
			return getBool(m_dict, key);
		}
		protected string getString(string key) { 
			return getString(m_dict, key);
		}
		protected List<object> getList(string key) { 
			return getList(m_dict, key);
		}
		protected Dictionary<string, object> getListItem(string key, int index) { 
			return getListItem(m_dict, key, index);
		}
		/// <summary>
		/// Stores positive values unchanged and stores 0 or negatives as null. chkKey then treats
		/// the key as absent, so getLong on it returns 0.
		/// </summary>
		protected void setZeroToNull(string key, long value) { 
			if (value > 0) {
				m_dict[key] = value;
			} else {
				m_dict[key] = null;
			}
		}
		public Dictionary<string, object>  getDictionary() {
			return m_dict;
		}
		/// <summary>
		/// ContainsKey is checked before indexing so a missing key logs and returns false instead
		/// of throwing KeyNotFoundException.
		/// </summary>
		public static bool chkKey(Dictionary<string, object> dict, string key) {
			if (dict == null) {
				UnityEngine.Debug.Log("dict[" + key + "] is null");
				return false;
			}
			if (dict.ContainsKey(key) == false) {
				UnityEngine.Debug.Log("key[" + key + "] not found");
				return false;
			}
			if (dict[key] == null) {
				UnityEngine.Debug.Log("key[" + key + "] is null");
				return false;
			}
			return true;
		}
		public static double getDouble(Dictionary<string, object> dict, string key) { 
			if (chkKey(dict, key) == false) {
				return 0;
			}
			return System.Convert.ToDouble(dict[key]);
		}
		public static float getFloat(Dictionary<string, object> dict, string key) { 
			return (float)getDouble(dict, key);
		}
		public static long getLong(Dictionary<string, object> dict, string key) { 
			if (chkKey (dict, key) == false) {
				return 0;
			}
			// The unboxing cast only succeeds for a boxed long. A boxed double or int throws
			// InvalidCastException, unlike getDouble.
			return (long)dict[key];
		}
		public static int getInt(Dictionary<string, object> dict, string key) { 
			// In the default unchecked context the cast keeps the low 32 bits, so 4294967297
			// becomes 1.
			return (int)getLong(dict, key);
		}
		public static bool getBool(Dictionary<string, object> dict, string key) { 
			// Any nonzero integer is true. A missing key gives 0 and so false.
			return (getInt(dict, key) !=0 ? true : false);
		}
		public static string getString(Dictionary<string, object> dict, string key) { 
			if (chkKey(dict, key) == false) {
				return "";
			}
			return (string)dict[key];
		}
		public static List<object> getList(Dictionary<string, object> dict, string key) { 
			if (chkKey(dict, key) == false) {
				return null;
			}
			return (List<object>)dict[key];
		}
		public static Dictionary<string, object> getListItem(Dictionary<string, object> dict, string key, int index) { 
			List<object> list = getList(dict, key);
			// A missing list or an index outside 0..Count-1 returns null rather than throwing.
			if (list == null || index < 0 || index >= list.Count) {
				return null;
			}
			return (Dictionary<string, object>)list[index];
		}
		public static int getDictionaryInt(Dictionary<string, object> dict, string key) { 
			return getInt(dict, key);
		}
		public static string toJson(Dictionary<string, object> dict) { 
			return Json.Serialize(dict);
		}
		public static Hashtable jsonToHash(ref string json) { 
			Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
			// Text whose root is not a JSON object, such as an array or unparsable input, yields
			// an empty Hashtable.
			return (dict == null) ? new Hashtable() : new Hashtable(dict);
		}
		public static int getHashInt(Hashtable hash, string key) { 
			if (hash == null || hash[key] == null) {
				return 0;
			}
			// The value is unboxed as long and then narrowed, so it must have been stored as a
			// boxed long.
			return (int)(long)hash[key];
		}
		public static void setDictionaryValues(ref Dictionary<string, object> dict, object values) { 
			// The caller's reference is replaced with a new dictionary. Its contents are copied
			// from values, which must be an IDictionary with string keys.
			dict = new Dictionary<string, object>();
			foreach (DictionaryEntry entry in (IDictionary)values) {
				dict[(string)entry.Key] = entry.Value;
			}
		}
		//===========================
		public override string ToString()
		{
			return Json.Serialize(m_dict);
		}

		//==========================================================
	} 
}
