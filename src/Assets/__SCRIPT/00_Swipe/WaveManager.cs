/*
 * Runs the waves for one rampart. Init collects the child spawn points. Update starts wave 1 once
 * the battle is in its Battle state and later counts down the wait before each further wave.
 * DestructionEndCheck, called from outside, ends a wave once its spawn points have finished and no
 * enemy soldier or boss is alive. A spawn point belongs to wave n when any of its parameters has
 * SpawnTiming n, and Update acts only while the battle reports this manager as the enabled one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ウェーブ管理.
/// 配下のスポーンポイントを生成タイミング(=ウェーブ番号)ごとに起動し、敵が全滅したら次のウェーブへ進める.
/// </summary>
public class WaveManager : MonoBehaviour
{
	[System.Serializable]
	public class WaveParameter
	{
		public float StartWaitTime;	// 前のウェーブ終了から開始までの待ち時間
	}

	public int RampartNo;					// 担当する城壁番号
	/// <summary>
	/// The wait before wave n, for n of 2 or more, is read from entry n-1, and the wave numbered
	/// Length is the last.
	/// </summary>
	public WaveParameter[] WaveParameters;

	private SwipeBattle _battle;
	private List<SwipeSpawnPoint> _spawnPointList = new List<SwipeSpawnPoint>();
	private int _waveNo;					// 現在のウェーブ(0:未開始)
	/// <summary>
	/// Positive only while waiting; during that time _waveNo already holds the number of the coming
	/// wave.
	/// </summary>
	private float _waitTimer;
	/// <summary>
	/// Set once the last wave is cleared, and from then on both Update and DestructionEndCheck do
	/// nothing.
	/// </summary>
	private bool _isWaveEnd;

	//=========================================================================
	// システム.
	//=========================================================================

	// 初期化(配下のスポーンポイントを登録する).
	public IEnumerator Init()
	{
		_battle = GameObject.Find("SwipeBattle").GetComponent<SwipeBattle>();
		foreach (SwipeSpawnPoint spawnPoint in GetComponentsInChildren<SwipeSpawnPoint>())
		{
			// The Contains check lets Init run again without adding a spawn point twice.
			if (!_spawnPointList.Contains(spawnPoint))
			{
				AddSpawnPointList(spawnPoint);
			}
		}
		// Resets the wave state, so Init must finish before the battle starts.
		_waveNo = 0;
		_isWaveEnd = false;
		yield break;
	}

	// 更新.
	void Update()
	{
		if (_battle == null || _isWaveEnd || _battle.GetEnableWaveManager() != this)
			return;

		if (_waveNo == 0)
		{
			// バトル開始で最初のウェーブ.
			if (_battle.GetGameStat() == SwipeBattle.GameStat.Battle)
				WaveStart(1);
		}
		else if (_waitTimer > 0.0f && _battle.IsTimeProgress())
		{
			// Counts down only while the battle reports time as running, so a pause stretches the
			// wait.
			_waitTimer -= Time.deltaTime;
			if (_waitTimer <= 0.0f)
				WaveStart(_waveNo);
		}
	}

	//=========================================================================
	// スポーンポイント.
	//=========================================================================

	// スポーンポイントを追加し、リスト上の番号を返す.
	public int AddSpawnPointList(SwipeSpawnPoint spawnPoint)
	{
		// Each registered point is tagged with this manager's rampart number.
		spawnPoint.rampartNo = RampartNo;
		_spawnPointList.Add(spawnPoint);
		return _spawnPointList.Count - 1;
	}

	// 指定ウェーブで生成するスポーンポイント.
	public List<SwipeSpawnPoint> GetSpawnPointList(int waveNo)
	{
		// A point with parameters for several timings is returned for each of those waves.
		return _spawnPointList.FindAll(
			spawnPoint => System.Array.Exists(spawnPoint.SpawnParameters, parameter => parameter.SpawnTiming == waveNo));
	}

	// 全てのスポーンで使用されるアセット名.
	public string[] GetAllSpawnUnitPreloadAssetName()
	{
		List<string> assetNames = new List<string>();
		foreach (SwipeSpawnPoint spawnPoint in _spawnPointList)
		{
			assetNames.AddRange(spawnPoint.GetAllSpawnUnitPreloadAssetName());
		}
		return assetNames.ToArray();
	}

	//=========================================================================
	// ウェーブ.
	//=========================================================================

	// ウェーブ開始.
	private void WaveStart(int waveNo)
	{
		_waveNo = waveNo;
		// Clearing the timer ends Update's countdown and lets DestructionEndCheck run for this
		// wave.
		_waitTimer = 0.0f;
		foreach (SwipeSpawnPoint spawnPoint in GetSpawnPointList(waveNo))
		{
			spawnPoint.SpawnStart(waveNo);
		}
	}

	// ウェーブ終了判定(ユニットが倒されるたびに呼ばれる).
	public void DestructionEndCheck()
	{
		// No check runs before the first wave, after the last one, or during a wait.
		if (_waveNo == 0 || _isWaveEnd || _waitTimer > 0.0f)
			return;

		// 生成し終わっていないスポーンポイントがあれば継続.
		foreach (SwipeSpawnPoint spawnPoint in GetSpawnPointList(_waveNo))
		{
			if (!spawnPoint.IsSpawnAllUnit())
				return;
		}

		// 生き残っている敵がいれば継続.
		List<UnitBase> enemyList = _battle.GetUnitList(
			unit => unit.IsAliveEnemy(SwipeBattle.PLAYER_TEAM) && (unit.IsSoldier() || unit.IsBoss()));
		if (enemyList.Count > 0)
			return;

		foreach (SwipeSpawnPoint spawnPoint in GetSpawnPointList(_waveNo))
		{
			spawnPoint.SpawnEnd();
		}

		// Null parameters make wave 1 the last.
		if (WaveParameters == null || _waveNo >= WaveParameters.Length)
		{
			_isWaveEnd = true;
			return;
		}

		// 次のウェーブは待ち時間の後.
		_waveNo++;
		// With 3 entries, the end of wave 1 sets _waveNo to 2 and reads the wait from entry 1.
		_waitTimer = WaveParameters[_waveNo - 1].StartWaitTime;
		// A wait of 0 or less starts the next wave at once, inside this call.
		if (_waitTimer <= 0.0f)
			WaveStart(_waveNo);
	}

	// 全ウェーブが終了したか.
	public bool IsWaveEnd()
	{
		return _isWaveEnd;
	}
}
