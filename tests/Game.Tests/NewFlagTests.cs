/*
 * Checks that new-item marks for weapon numbers and troop ids survive a restart through Save and
 * Load, and that Remove clears them so Load yields null again.
 */
using System.Collections.Generic;
using Xunit;

public class NewFlagTests
{
	[Fact]
	public void NewMarksSavedAreReadBackAfterARestartAndGoneOnceRemoved()
	{
		Device.NewStart();
		Assert.Null(NewFlag.Load());

		NewFlag flag = new NewFlag();
		flag.SetNewWeaponNo(new List<int> { 3, 7 });
		flag.SetNewTroopsUidx(new List<long> { 10000000001L });
		flag.Save();
		Device.Restart();

		NewFlag loaded = NewFlag.Load();
		Assert.Equal(new[] { 3, 7 }, loaded.GetNewWeaponNo());
		Assert.Equal(new[] { 10000000001L }, loaded.GetNewTroopsUidx());
		NewFlag.Remove();
		Assert.Null(NewFlag.Load());
	}
}
