/*
 * Fixed ambush tile that runs its own SwipeSpawnPoint once with the stored spawn parameter. This
 * happens when an enemy team enters the tile or when SpawnAmbush is called directly.
 */
using UnityEngine;

/// <summary>
/// 伏兵床. 敵部隊が踏むか城壁が初めて攻撃されると, 隠れていた武将が出現する.
/// 出現はプレハブに付いているスポーンポイントで行う.
/// </summary>
public class SwipeAmbush : UnitBase
{
	public int ambushNo;									// 伏兵番号
	public SwipeSpawnPoint.SpawnParameter spawnParameter;	// 出現させる武将のパラメータ
	private bool isSpawned = false;							// 出現済みか

	protected override void ChildAwake()
	{
		this.UnitType = Share.UNIT_TYPE.AMBUSH;
	}

	public override bool IsFixPosition()
	{
		return true;
	}

	public override void HitTeamTriggerEnter(SwipeTeam hitTeam)
	{
		// Teams of the tile's own player pass over it without a spawn.
		if (this.PlayerNumber != hitTeam.PlayerNumber)
		{
			this.SpawnAmbush();
		}
	}

	/// <summary>
	/// 伏兵を出現させる(一度だけ).
	/// </summary>
	public void SpawnAmbush()
	{
		if (this.isSpawned)
		{
			return;
		}
		// Set before spawning, so any later trigger returns early.
		this.isSpawned = true;

		SwipeSpawnPoint spawnPoint = this.GetComponent<SwipeSpawnPoint>();
		// The spawn point takes the tile's rampart number before it is initialised and started at
		// the parameter's own timing.
		spawnPoint.rampartNo = this.RampartNo;
		spawnPoint.StationInit(this.spawnParameter);
		spawnPoint.SpawnStart(this.spawnParameter.SpawnTiming);
	}
}
