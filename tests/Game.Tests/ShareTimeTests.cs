/*
 * Checks that a server time handed to ShareTime moves its clock only once UpdateSvTimeSpan applies
 * it, and that a ShareTime built from a UTC or local date reads back as the same instant.
 */
using System;
using Share;
using Xunit;

public class ShareTimeTests
{
	[Fact]
	public void ServerTimeSetsTheClockOnlyOnceApplied()
	{
		try
		{
			ShareTime.SetSvTimeSpan(DateTime.Now.AddHours(2));
			Assert.True((ShareTime.Now - DateTime.Now).Duration() < TimeSpan.FromMinutes(1));

			ShareTime.UpdateSvTimeSpan();

			Assert.True((ShareTime.Now - DateTime.Now.AddHours(2)).Duration() < TimeSpan.FromMinutes(1));
		}
		finally
		{
			// Setting and applying the current time again leaves no two-hour offset for later
			// tests, even when an assert above fails.
			ShareTime.SetSvTimeSpan(DateTime.Now);
			ShareTime.UpdateSvTimeSpan();
		}
	}

	[Fact]
	public void UtcDateReadsBackAsTheSameInstant()
	{
		DateTime utc = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
		Assert.Equal(utc, new ShareTime(utc).ToDateTime().ToUniversalTime());
		Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 0), new ShareTime(new DateTime(2024, 5, 1, 12, 0, 0)).ToDateTime());
	}
}
