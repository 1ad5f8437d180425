using System.Linq;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>The town's data: its assets and what its boot requests bring from the server stand-in.</summary>
public class TownDataTests
{
	// The town's NPC manager, its NPCs spawned from their data and the camera the bonus balloons are placed by.
	static CityNpcManager TownNpcs()
	{
		new GameObject("Main Camera").AddComponent<Camera>();
		EngineLoop.CreateSceneObject<RexAssetBundle>();
		EngineLoop.CreateSceneObject<GUI_TownB_Properties>();
		CityNpcManager npcs = EngineLoop.CreateSceneObject<CityNpcManager>();
		npcs.StartCoroutine(npcs.Init(new GameObject("NpcRoot")));
		Wait(() => npcs.NpcList.Count > 0);
		return npcs;
	}

	[Fact]
	public void TownNpcsStandWhereTheirDataPutsThemAndTalkItsLines()
	{
		Device.NewStart();
		CityNpcManager npcs = TownNpcs();

		Assert.Equal(new[] { 1, 2, 3 }, npcs.NpcNos);
		Assert.Contains(npcs.NpcList[0].CheckTalkText(), NpcMessageData.GetNpcTextParams(1).Select(t => t.Text));
	}
}
