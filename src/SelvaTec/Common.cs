/*
 * Static app-wide values and helpers: user agent, locale, session and update strings, debug flag,
 * the local asset bundle folder, Unix time, opening an external page and returning to the title
 * scene.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace RS
{
	public static class Common
	{
		public static string USERAGENT = "RS/1.0.0 (Android)";

		/// <summary>
		/// Read once when the class initializes, so a later culture change is not picked up.
		/// </summary>
		public static string _Locale = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

		public static string _PSession = string.Empty;

		public static bool _DEBUG = false;

		public static string UPDATE_URL = string.Empty;

		private static readonly DateTime _UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static string AppContentsPathSandbox
		{
			get
			{
				return Application.persistentDataPath + "/AssetBundle";
			}
		}

		public static long GetUnixTimeMSecNow()
		{
			return (long)(DateTime.UtcNow - _UnixEpoch).TotalMilliseconds;
		}

		public static long GetUnixTimeNow()
		{
			return (long)(DateTime.UtcNow - _UnixEpoch).TotalSeconds;
		}

		public static void openBRIDGE(bool bReset)
		{
			if (bReset)
			{
				// A reset calls Save.clrUUID before the page from User.getResponse is opened.
				Save.clrUUID();
			}
			Application.OpenURL(User.getResponse());
		}

		public static void RebootApp()
		{
			Application.LoadLevel("Title");
		}
	}
}
