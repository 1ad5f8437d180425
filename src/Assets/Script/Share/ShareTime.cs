/*
 * Stores either a date or a duration as raw ticks in one serializable field, and keeps a shared
 * offset between the server clock and the device clock. A received server time is only held in
 * receivedSvTimeSpan, and Now shifts to it only once UpdateSvTimeSpan is called.
 */
using System;
using UnityEngine;

namespace Share
{
	/// <summary>
	/// 保存できる日時・期間（ゲーム内の時刻はサーバ時刻に合わせる）
	/// </summary>
	[Serializable]
	public class ShareTime
	{
		/// <summary>
		/// 日時の基準（未設定の日時）
		/// </summary>
		public static readonly DateTime UTC_BASE = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();

		private static TimeSpan svTimeSpan = TimeSpan.Zero;		// サーバ時刻 - 端末時刻
		private static TimeSpan receivedSvTimeSpan = TimeSpan.Zero;	// 受信したが未反映のずれ

		[SerializeField]
		private long ticks;

		public ShareTime()
		{
			ticks = UTC_BASE.Ticks;
		}

		public ShareTime(TimeSpan span)
		{
			setTimeSpan(span);
		}

		public ShareTime(DateTime date)
		{
			setDateTime(date);
		}

		/// <summary>
		/// 現在時刻（サーバ時刻）
		/// </summary>
		public static DateTime Now
		{
			get { return DateTime.Now + svTimeSpan; }
		}

		/// <summary>
		/// 受信したサーバ時刻を記録する（UpdateSvTimeSpanで反映）
		/// </summary>
		public static void SetSvTimeSpan(DateTime serverNow)
		{
			// Example: a server time of 12:00:05 against a device time of 12:00:00 records +5 s,
			// which Now adds after the update.
			receivedSvTimeSpan = serverNow - DateTime.Now;
		}

		/// <summary>
		/// 記録したサーバ時刻に時計を合わせる
		/// </summary>
		public static void UpdateSvTimeSpan()
		{
			svTimeSpan = receivedSvTimeSpan;
		}

		public DateTime ToDateTime()
		{
			return new DateTime(ticks, DateTimeKind.Local);
		}

		public TimeSpan ToTimeSpan()
		{
			return new TimeSpan(ticks);
		}

		public void setDateTime(DateTime date)
		{
			// UTC input is turned into local time to match the Local kind that ToDateTime
			// rebuilds; other kinds are stored unchanged.
			ticks = (date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date).Ticks;
		}

		public void setTimeSpan(TimeSpan span)
		{
			ticks = span.Ticks;
		}

		public void copy(ShareTime src)
		{
			ticks = src.ticks;
		}
	}
}
