/*
 * Holds the state and behaviour shared by every battle unit on either side: HP, target, hate
 * count, action count, element matchups and hit checks on the XZ plane. Awake finds the scene
 * object named "SwipeBattle", caches its game data and this transform, then calls ChildAwake;
 * Start reads the game data again and calls StartAfter, so subclasses hook in through these
 * virtuals. An attack runs through TargetAddDamage, which builds a DamageData, hands it to the
 * target's AddDamage override and then spends one action. When the action count reaches zero the
 * unit is zeroed and CheckActionCountDestroy counts down a delay before SwipeBattle.DestroyTeam
 * removes it. HP gauges, damage pops and battle-mode queries all go through SwipeBattle and its
 * GUI_Battle, so that object must exist before most members are used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Share;
using Ionic.Zlib;

/// <summary>
/// 敵味方共通の処理をここにまとめる.
/// 他スクリプトから取得する場合は, Awake()など, 他スクリプトのStartの前に取得しておく.
/// </summary>
public class UnitBase : MonoBehaviour
{
	/// <summary>
	/// 属性相性ありでの攻撃時のダメージポップアップの大きさ
	/// </summary>
	private const float ELEMENT_REVISION_DAMAGE_POP_SIZE_MAX = 1.0f;

	/// <summary>
	/// 属性相性ありで攻撃を受けた時のダメージポップアップの大きさ
	/// </summary>
	private const float DAMAGE_POP_SIZE_MAX = 0.78f;

	/// <summary>
	/// 通常のダメージポップアップの大きさ
	/// </summary>
	private const float DAMAGE_POP_SIZE_NORMAL = 0.78f;

	public enum RANGE_TYPE
	{
		NEAR,
		FAR,
	}
	
	public ELEMENT_TYPE ElementType;			// 属性
	public int PlayerNumber;					// プレイヤー番号
	
	/// <summary>
	/// Current HP. InitVitality sets it, RepairVitality clamps it to 0..GetMaxVitality(), and
	/// ReductionActionCount forces it to 0 when the last action is spent.
	/// </summary>
	protected float vitality;					// 体力
	/// <summary>
	/// The range checks read AttackRadiusSqr, not this field, and nothing here derives one from the
	/// other, so both values have to be set.
	/// </summary>
	public float AttackRadius = 3.2f;			// 攻撃半径
	public float MaxVitality;					// 最大体力
	public float UnitRadius;					// ユニットの半径サイズ

	private BoxCollider boxCollider = null;		// ボックスコライダー

	protected Vector3 posTarget = Vector3.zero;	// ターゲットの位置
	public UnitBase TargetScript;				// ターゲットユニット

	/// <summary>
	/// Raised by this unit's own TargetAddDamage calls, whether or not a target exists, and cleared
	/// only by ClrHate.
	/// </summary>
	private int hate = 0;						// 敵の標的になっている数
	public float MoveSpeedPenalty;				// 移動速度ペナルティ
	public int ActionCount;						// 行動回数
	/// <summary>
	/// Added as is, not squared, to sums of squared radii in IsInAttackRadius and
	/// CheckRangeAttackArea, so it widens those squared thresholds directly.
	/// </summary>
	public float MoveInertiaDist = 4.0f;		// 移動慣性距離
	public float MoveInertiaDistSqr;			// 移動慣性距離の2乗
	/// <summary>
	/// IsActiveRampartNo compares this number with the active rampart, but only for Player.Two
	/// units during invasion battles.
	/// </summary>
	public int RampartNo;						// 城壁No
	public int spawnParameterNo;				// 出現タイミング(スポーンパラメータ)

	public bool isEditorOnly;					// エディター限定か

	/// <summary>
	/// Seconds left before removal; any value above zero means removal is pending, and
	/// CheckActionCountDestroy counts it down.
	/// </summary>
	private float waitForDestroy = 0;			// 消去するまでの待ち時間
	public Vector3 initPosition;				// 初期位置

	// ///////////////////////////////////////////////////////////////////////////////////

	public SwipeBattle psbSwipeBattle									// SwipeBattle クラスのインスタンス
	{
		get { return swipeBattle; }
		private set { swipeBattle = value; }
	}
	private SwipeBattle swipeBattle;
	
	public GameData GameDataCache{
		get { return gameData; }
		protected set{ gameData = value; }
	}
	/// <summary>
	/// GetElementRevision reads its revision values, so element matchups need Awake or Start to
	/// have filled this.
	/// </summary>
	private GameData gameData;		// ScriptableObjectのゲームデータを持ったオブジェクトをキャッシュしておく

	public UNIT_TYPE UnitType {
		get { return this.unitType; }
		set { this.unitType = value; }
	}
	private UNIT_TYPE unitType;

	public bool IsMiddleBossFlag {
		get { return this.isMiddleBossFlag; }
		set { this.isMiddleBossFlag = value; }
	}
	private bool isMiddleBossFlag;

	// 攻撃半径の2乗
	public float AttackRadiusSqr {
		get { return this.attackRadiusSqr; }
		set { this.attackRadiusSqr = value; }
	}
	private float attackRadiusSqr;

	// ユニットの半径サイズの2乗
	public float UnitRadiusSqr {
		get { return this.unitRadiusSqr; }
		set { this.unitRadiusSqr = value; }
	}
	private float unitRadiusSqr;

	/// <summary>
	/// Cached once in Awake; other units read this unit's position through it, as SetNewTarget and
	/// AddDamagePop do.
	/// </summary>
	public Transform baseTransform{
		get{ return baseTransformCache; }
		protected set{ baseTransformCache = value; }
	}
	private Transform baseTransformCache;
	
	/// <summary>
	/// ResetForContinue moves Player.Two units back to this position. The setter is protected, so
	/// only a subclass can fill it.
	/// </summary>
	public Vector3 cacheTransformPosition{
		get { return cacheTransformPositionVar; }
		protected set { cacheTransformPositionVar = value; }
	}
	private Vector3 cacheTransformPositionVar;

	public GUI_BattleB_HPGauge HPGauge{
		get { return hpGauge; }
		protected set { hpGauge = value; }
	}
	// HPゲージ
	private GUI_BattleB_HPGauge hpGauge = null;

	public int SortingOrder {
		get { return this.sortingOrder; }
		set {  this.sortingOrder = value; }
	}
	// ソートのオーダー用の数値
	private int sortingOrder = 0;

	public DropItemData ItemData {
		get { return this.itemData; }
		set { this.itemData = value; }
	}
	// ドロップアイテムデータ
	private DropItemData itemData = null;

	/// <summary>
	/// Sent along with the damage amount to SwipeBattle.SetUnitDamage in PvP, which identifies this
	/// unit to the other side.
	/// </summary>
	public int UnitIndex {
		get { return this.unitIndex; }
		set { this.unitIndex = value; }
	}
	// ユニットのインデックス
	private int unitIndex = 0;

	
	protected void Awake()
	{
		// Looked up by object name on every Awake; if nothing is found, swipeBattle and
		// GameDataCache stay null, and the many members that go through psbSwipeBattle depend on
		// them.
		GameObject gameObjectCache = GameObject.Find("SwipeBattle");
		if(gameObjectCache != null)
		{
			// SwipeBattleクラスを生成
			this.swipeBattle = gameObjectCache.GetComponent<SwipeBattle>();

			// ゲームデータ取得
			this.GameDataCache = this.swipeBattle.gameData;
		}
		
		this.baseTransform = this.transform;
		// GetComponent gives null when there is no BoxCollider; the box hit checks then return
		// false and IsBoxCollider reports false.
		this.boxCollider = this.GetComponent<BoxCollider>();

		// Reset before ChildAwake runs, so a subclass can set the flag to true there without it
		// being overwritten.
		this.IsMiddleBossFlag = false;

		// Called last, so overrides already see swipeBattle, baseTransform and boxCollider in
		// place.
		this.ChildAwake();
	}
	protected virtual void ChildAwake(){}

	private void Start()
	{
		// ゲームデータ取得
		this.GameDataCache = this.swipeBattle.gameData;

		this.StartAfter();
	}
	protected virtual void StartAfter(){}

	/// <summary>
	/// 最大HPの取得を追加.
	/// </summary>
	/// <returns></returns>
	public virtual float GetMaxVitality()
	{
		return this.MaxVitality;
	}

	/// <summary>
	/// 攻撃力を返す.
	/// </summary>
	/// <returns></returns>
	public virtual float GetAttackPower()
	{
		// The base class has no attack of its own; attack power, range power and duration are all
		// 0 until a subclass overrides them.
		return 0.0f;
	}

	/// <summary>
	/// 範囲攻撃の攻撃力を返す.
	/// </summary>
	/// <param name="unitBase"></param>
	/// <returns></returns>
	public virtual float GetRangeAttackPower(UnitBase unitBase)
	{
		return 0.0f;
	}

	/// <summary>
	/// 攻撃速度を返す.
	/// </summary>
	/// <returns></returns>
	public virtual float GetAttackDuration()
	{
		return 0.0f;
	}

	/// <summary>
	/// ダメージを受ける処理.
	/// </summary>
	/// <param name="damageData"></param>
	/// <returns></returns>
	public virtual float AddDamage(DamageData damageData)
	{
		// The base version ignores the data and returns 0, so HP only changes in subclass
		// overrides.
		return 0.0f;
	}

	/// <summary>
	/// ダメージを与える処理.
	/// </summary>
	/// <param name="damage">与えるダメージ</param>
	/// <param name="isAttackActionCountReduction">倒せなかったら攻撃回数を減らすかどうか</param>
	/// <param name="isSpecialAttack">特殊攻撃で倒せなかったら攻撃回数を減らさないかどうか</param>
	/// <returns></returns>
	public float TargetAddDamage(float damage, bool isAttackActionCountReduction=true, bool isSpecialAttack=false)
	{
		this.hate++;		// ヘイトを稼ぐ
		float hpdif = 0.0f;

		// Uses Unity's object truth test, which is false for a null target and also for a
		// destroyed one, so no damage is sent to either.
		if(this.TargetScript)
		{
			// timeOut and addCenter are left at zero. The element comes from
			// GetAttackElement(target), so overrides can vary it per target. The caller's
			// reduction flag travels as isAcceptDamage, and the target decides through its own
			// IsShowDamagePop whether a pop appears, which is false for Player.One targets.
			var damageData=new UnitBase.DamageData
			(
				damage,0.0f,
				Vector3.zero,
				this,
				GetAttackElement(this.TargetScript),
				_isAcceptDamage:isAttackActionCountReduction,
				_isSpecialAttack:isSpecialAttack,
				_isShowDamagePop:TargetScript.IsShowDamagePop()
			);
			// ダメージを通知
			TargetScript.AddDamage(damageData);
			
			// プレイヤーからのダメージなら, VIA対戦にダメージを送る
			if(this.PlayerNumber == (int)Player.One && this.psbSwipeBattle.IsPvP())
			{
				// DamageData is a struct passed to AddDamage by value, so this still sends the
				// damage given here, cut toward zero by the int cast: 12.9 is sent as 12.
				this.psbSwipeBattle.SetUnitDamage(this.UnitIndex, (int)damageData.addDamage);
			}
		}

		// 攻撃後の処理
		if(isSpecialAttack == false){ this.ReductionActionCount(); }

		return hpdif;
	}

	/// <summary>
	/// 残りの攻撃回数を消費する.
	/// </summary>
	/// <returns></returns>
	protected int ReductionActionCount()
	{
		// At zero or below nothing changes and no removal starts, so a unit whose count is already
		// 0 is never removed through this path.
		if(this.ActionCount > 0)
		{
			// 攻撃回数を減らす
			this.ActionCount--;

			// 玩具襲来中は, 玩具を攻撃してる時は減らさない
			if(this.psbSwipeBattle.ToyEventManagerScript != null && 
				this.psbSwipeBattle.ToyEventManagerScript.PlayingToy != null &&
				this.psbSwipeBattle.ToyEventManagerScript.PlayingToy.IsInvade){
				// During a toy invasion the decrement is undone, for example 1 → 0 → 1, so the
				// check below sees the original count and no removal starts.
				this.ActionCount++;
			}

			// ここで撃破なら, 死亡した時と同様の処理をする
			if(this.ActionCount <= 0)
			{
				// Treated like a death: HP goes to 0, the gauge and bullet icon are removed, and
				// SetActionCountDestroy(true) starts a 0.7 second countdown that
				// CheckActionCountDestroy later finishes.
				this.vitality = 0;
				this.DestroyHPGauge();
				this.DestroyBulletIcon();
				this.SetActionCountDestroy(true);
			}
		}

		return this.ActionCount;
	}

	/// <summary>
	/// 移動ペナルティを計算する.
	/// </summary>
	/// <param name="dist">距離</param>
	public virtual void CalcMoveSpeedPenalty(float dist){}

	/// <summary>
	/// ダメージポップアップ（被ダメージの表示）を表示するかどうか.
	/// </summary>
	/// <returns></returns>
	public bool IsShowDamagePop()
	{
		// The answer describes this unit as the receiver: units owned by Player.One never get
		// damage pops, and every other player number does.
		if(this.PlayerNumber == (int)Player.One) 
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// スタンさせる開始処理.
	/// </summary>
	/// <param name="duration"></param>
	public virtual void StartStun(float duration){}

	/// <summary>
	/// 吹き飛ばしを開始する.
	/// </summary>
	/// <param name="attackPower"></param>
	/// <param name="duration"></param>
	public virtual void StartBlow(float attackPower, float duration){}

	#region バトル外に吹っ飛ぶかどうかを判定する位置を返す
	/// <summary>
	/// バトル外に吹っ飛ぶかどうかを判定する位置を返す.
	/// </summary>
	/// <returns></returns>
	public float GetBlowLimitPos()
	{
		// 貫通を無くすために, 防衛ラインを取得
		float limitPos = 0;
		// In invasion battles the limit is the far Z face of the first rampart, its centre plus
		// half its depth; a centre at 50 with depth 4 gives 52. With no ramparts left the limit
		// stays 0.
		if(this.psbSwipeBattle.IsInvasionBattle() == true)
		{
			// 侵略時は防衛ラインが城壁の位置
			// 全開放してたら, 吹っ飛ばない(limitPosのまま0を返す)
			List<SwipeRampart> rampartList = this.psbSwipeBattle.GetRampartList();
			if(rampartList.Count > 0)
			{
				Collider collider = rampartList[0].collider;
				limitPos = collider.bounds.center.z;
				limitPos += collider.bounds.size.z * 0.5f;
			}
		}
		else if(this.psbSwipeBattle.IsTeamBattle() == true)
		{
			// タイムアタックは防衛ライン(デフォルトのウェーブ)
			WaveManager wm = this.psbSwipeBattle.GetEnableWaveManager();
			// Team battles use the enabled wave manager's Z position with no offset.
			limitPos = wm.transform.position.z;
		}
		else
		{
			// 通常時は防衛ライン( デフォルトのウェーブ + 10(10はキング周辺の感じ） )
			WaveManager wm = this.psbSwipeBattle.GetEnableWaveManager();
			limitPos = wm.transform.position.z + 10;
		}
		return limitPos;
	}
	#endregion

	/// <summary>
	/// 敵の標的になっている数を返す.
	/// </summary>
	/// <returns></returns>
	public int GetHate()
	{
		return this.hate;
	}
	
	/// <summary>
	/// 敵の標的になっている数をクリアする.
	/// </summary>
	public void ClrHate()
	{
		this.hate = 0;
	}

	/// <summary>
	/// 部品を収集する.
	/// </summary>
	/// <returns>true:部品を収集できた、false:出来なかった</returns>
	public virtual bool PartsCollect(int partsType)
	{
		return false;
	}

	/// <summary>
	/// 部品を収集するための位置を取る.
	/// </summary>
	/// <param name="partsType">部品タイプ</param>
	public virtual Transform[] GetPartsCollectPosition(int partsType)
	{
		return null;
	}

	/// <summary>
	/// 攻撃対象がいなくなったかどうかの判定
	/// </summary>
	/// <param name="unitBase"></param>
	public virtual void CheckRemoveTarget(UnitBase unitBase){}

	protected virtual void TargetDead(){}

	/// <summary>
	/// 死んでいるかどうかを返す.
	/// </summary>
	/// <returns></returns>
	public virtual bool IsDead()
	{
		return false;
	}

	/// <summary>
	/// 生きている敵かどうか返す.
	/// </summary>
	/// <param name="playerNumber"></param>
	/// <returns></returns>
	public bool IsAliveEnemy(int playerNumber)
	{
		// プレイヤー番号が引数と違い、解放されていて、生きていたら
		if(this.PlayerNumber != playerNumber &&
		   this.IsDead() == false && this.enabled == true)
		{
			// Any player number other than the given one counts as the opposing side, and the
			// component must still be enabled and not dead.
			return true;
		}

		return false;
	}

	/// <summary>
	/// ターゲットとなるUnitを登録する.
	/// </summary>
	/// <param name="unit"></param>
	protected void SetNewTarget(UnitBase unit)
	{
		// Returning on the same target keeps the earlier posTarget. posTarget is a snapshot taken
		// at assignment and does not follow the target afterwards.
		if(this.TargetScript == unit) return;

		this.TargetScript = unit;
		if(this.TargetScript)
		{
			this.posTarget = this.TargetScript.baseTransform.position;
		}
		else
		{
			this.posTarget = Vector3.zero;
		}
	}

	/// <summary>
	/// Enemyが湧き出す時に敵（味方）がターゲットになるかをチェックする.
	/// </summary>
	/// <param name="spawnEnemy"></param>
	public virtual void SpawnEnemyTargetCheck(UnitBase spawnEnemy){}

	/// <summary>
	/// ターゲットユニットかどうかを返す.
	/// </summary>
	/// <returns></returns>
	public UnitBase GetTarget()
	{
		return this.TargetScript;
	}

	/// <summary>
	/// ターゲットユニットのサイズを返す.
	/// </summary>
	/// <returns></returns>
	public float GetTargetUnitRadius()
	{
		// Returns 0 when there is no target or the target has been destroyed, so callers can add
		// it to distances without a null check.
		if(this.TargetScript) return this.TargetScript.UnitRadius;
		return 0.0f;
	}

	/// <summary>
	/// ターゲットユニットのサイズ2乗を返す.
	/// </summary>
	/// <returns></returns>
	public float GetTargetUnitRadiusSqr()
	{
		if(this.TargetScript) return this.TargetScript.UnitRadiusSqr;
		return 0.0f;
	}

	/// <summary>
	/// HPへのダメージを表示する.
	/// </summary>
	/// <param name="damageData"></param>
	protected void AddDamagePop(DamageData damageData)
	{
		// A damage of zero or less shows nothing.
		if(damageData.addDamage > 0)
		{
			Vector3 popPosition = this.baseTransform.position;
			// With a living attacker, the pop moves from this unit's centre toward the attacker by
			// 0.7 of UnitRadius and rises by 2. With the attacker 10 units along +X and UnitRadius
			// 2, the pop sits 1.4 along X and 2 up. Otherwise it stays at this unit's position.
			if(damageData.attaker && damageData.attaker.IsDead() == false)
			{
				// 被ダメ表示を攻撃してきた相手の方に表示する
				popPosition = (damageData.attaker.baseTransform.position - this.baseTransform.position).normalized;
				popPosition = popPosition * this.UnitRadius * 0.7f + this.baseTransform.position;
				popPosition.y += 2.0f;
			}

			// 色や大きさを属性相性から決める.
			float reviewTextSize = DAMAGE_POP_SIZE_NORMAL;
			Color col = Color.white;
			float subDmg = 1.0f;

			// The multiplier for this unit's element against the attacker's element; only its side
			// of 1.0 matters below, so the game data values decide the colour.
			subDmg = this.GetElementRevision(damageData.attakerElementType, this.ElementType);		// 相性補正からダメージ修正

			// The checks run in priority order: king barrier (green, large, raised 4 more), then
			// an attacker owned by Player.Two (red), then a favourable matchup (yellow, large). A
			// multiplier of exactly 1 keeps the white normal default.
			if(damageData.isKingBarrier == true)
			{
				// キングのバリア系攻撃は大きめにする
				reviewTextSize = ELEMENT_REVISION_DAMAGE_POP_SIZE_MAX;
				col = Color.green;
				popPosition.y += 4.0f;
			}
			else
				if(damageData.attaker && damageData.attaker.PlayerNumber == (int)Player.Two)
			{
				// 玩具襲来への攻撃は赤にする
				reviewTextSize = DAMAGE_POP_SIZE_NORMAL;
				col = Color.red;
			}
			else
				if(subDmg > 1.0f)
			{
				// 相性が良いと文字を大きく表示し、黄色にする
				reviewTextSize = ELEMENT_REVISION_DAMAGE_POP_SIZE_MAX;
				col = Color.yellow;
			}
			else if(subDmg < 1.0f)
			{
				// 相性が悪いと通常の大きさで白色にする
				reviewTextSize = DAMAGE_POP_SIZE_NORMAL;
				col = Color.white;
			}
			
			// The number shown is rounded up, so 12.1 damage appears as 13.
			this.psbSwipeBattle.GUI_Battle.AddDamagePop	// 被ダメ表示
			(
				Mathf.CeilToInt(damageData.addDamage),		// 被ダメージ
				popPosition,								// 被ダメ表示位置
				reviewTextSize,								// 相性大きさによるフォント倍率
				col											// ダメージフォントの色
			);
		}
	}

	/// <summary>
	/// キャラクターの被ダメージの表示位置のオフセットを返す.
	/// </summary>
	/// <returns></returns>
	protected virtual float GetDamagePopOffset()
	{
		return 2.0f;
	}

	/// <summary>
	/// キャラクターの被ダメージの表示の最大数を返す.
	/// </summary>
	/// <returns></returns>
	protected virtual int GetDamagePopShowMax()
	{
		// The base limit comes from SwipeBattle; subclasses can override it per character.
		return this.psbSwipeBattle.DamagePosShowMax;
	}

	/// <summary>
	/// キャラクターの攻撃表示を行う表示位置のオフセットを返す.
	/// </summary>
	/// <returns></returns>
	public virtual float GetHitEffectOffset()
	{
		return 2.0f;
	}

	/// <summary>
	/// ボックスコライダーかどうか調べる.
	/// </summary>
	/// <returns></returns>
	public bool IsBoxCollider()
	{
		if(this.boxCollider)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// ボックスコライダー判定.
	/// </summary>
	/// <param name="checkPos"></param>
	/// <param name="checkRadiusSqr"></param>
	/// <returns></returns>
	public bool BoxHitCheck(Vector3 checkPos, float checkRadiusSqr)
	{
		if(this.boxCollider)
		{
			// The collider's centre offset is added without rotation, while the test point is
			// rotated below.
			Vector3 center = this.baseTransform.position + this.boxCollider.center;
			float halfw = this.boxCollider.size.x * 0.5f;
			float halfh = this.boxCollider.size.z * 0.5f;
			
			// The check point's offset from the centre is rotated by the unit's Y angle into the
			// box's frame; Y height is ignored throughout.
			float angle = this.baseTransform.rotation.eulerAngles.y * Mathf.Deg2Rad;
			float cosA = Mathf.Cos(angle);
			float sinA = Mathf.Sin(angle);
			float rotateX = cosA * (checkPos.x - center.x) - sinA * (checkPos.z - center.z) + center.x;
			float rotateZ = sinA * (checkPos.x - center.x) + cosA * (checkPos.z - center.z) + center.z;

			// Clamping to the half extents gives the nearest point of the box. For a box 4 wide at
			// the origin with no rotation, the point (3, 0, 0) clamps to X 2, so the distance is 1
			// and the squared distance is 1.
			float px = Mathf.Clamp(rotateX, center.x - halfw, center.x + halfw);
			float pz = Mathf.Clamp(rotateZ, center.z - halfh, center.z + halfh);

			float distanceX = Mathf.Abs(rotateX - px);
			float distanceZ = Mathf.Abs(rotateZ - pz);
			
			// The comparison includes equality, so a radius of 0 tests whether the point lies
			// inside or on the box; LineSegmentAndBoxHitCheck relies on this.
			if(checkRadiusSqr >= (distanceX * distanceX + distanceZ * distanceZ))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// ボックスコライダーと線分の交差判定.
	/// </summary>
	/// <param name="start">線分開始点</param>
	/// <param name="end">線分終了点</param>
	/// <returns>交差したかどうか</returns>
	public bool LineSegmentAndBoxHitCheck(Vector3 start, Vector3 end)
	{
		if(this.boxCollider)
		{
			// The corners are the collider centre plus half extents on X and Z rotated by the Y
			// angle, listed in order around the box so that each pair below forms one edge.
			float halfw = this.boxCollider.size.x * 0.5f;
			float halfh = this.boxCollider.size.z * 0.5f;

			// ボックスを回転した時の頂点群
			Quaternion rot = Quaternion.Euler(0, this.transform.rotation.eulerAngles.y, 0);
			Vector3 point0 = this.transform.position + this.boxCollider.center + rot * new Vector3(-halfw,0,halfh);
			Vector3 point1 = this.transform.position + this.boxCollider.center + rot * new Vector3(halfw,0,halfh);
			Vector3 point2 = this.transform.position + this.boxCollider.center + rot * new Vector3(halfw,0,-halfh);
			Vector3 point3 = this.transform.position + this.boxCollider.center + rot * new Vector3(-halfw,0,-halfh);

			// 入口と出口の交差判定
			if(this.LineSegmentCrossCheck(start, end, point0, point1))	return true;
			if(this.LineSegmentCrossCheck(start, end, point1, point2))	return true;
			if(this.LineSegmentCrossCheck(start, end, point2, point3))	return true;
			if(this.LineSegmentCrossCheck(start, end, point3, point0))	return true;

			// 内包判定
			if(this.BoxHitCheck(start, 0))	return true;
		}

		return false;
	}

	/// <summary>
	/// 線分の交差判定.
	/// </summary>
	/// <param name="line0start"></param>
	/// <param name="line0end"></param>
	/// <param name="line1start"></param>
	/// <param name="line1end"></param>
	/// <returns></returns>
	private bool LineSegmentCrossCheck(Vector3 line0start, Vector3 line0end, Vector3 line1start, Vector3 line1end)
	{
		// Works only on X and Z; Y is ignored.
		const float EPSILON = 0.00001f;

		Vector3 startToEnd0 = line0end - line0start;
		Vector3 startToEnd1 = line1end - line1start;
		
		// The 2D cross product of the two directions; zero means parallel or zero-length segments,
		// which are reported as not crossing even when they overlap.
		float det = startToEnd0.x * startToEnd1.z - startToEnd0.z * startToEnd1.x;
		if(det == 0)  return false;
		
		Vector3 line0startToLine1start = line1start - line0start;
		float cross0 = line0startToLine1start.x * startToEnd0.z - line0startToLine1start.z * startToEnd0.x;
		float cross1 = line0startToLine1start.x * startToEnd1.z - line0startToLine1start.z * startToEnd1.x;
		float delta0 = cross1 / det;
		float delta1 = cross0 / det;
		
		// Both positions must lie within 0..1, widened by EPSILON, so segments that only touch at
		// an end still count as crossing.
		if(delta0 + EPSILON < 0 || delta0 - EPSILON > 1 || delta1 + EPSILON < 0 || delta1 - EPSILON > 1)  return false;
		
		return true;
	}

	/// <summary>
	/// 攻撃範囲内にいるかどうか返す.
	/// </summary>
	/// <param name="distSqr"></param>
	/// <param name="otherRadiusSqr"></param>
	/// <returns></returns>
	protected bool IsInAttackRadius(float distSqr, float otherRadiusSqr)
	{
		// The squares are summed rather than the radii. With AttackRadiusSqr 10.24 (3.2²), other 1
		// and inertia 4, anything with distSqr up to 15.24, about 3.9 units, is in range.
		if(distSqr <= this.AttackRadiusSqr + otherRadiusSqr + this.MoveInertiaDist)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 対象地点にいるかどうかを返す.(範囲攻撃)
	/// </summary>
	/// <param name="center">範囲攻撃の中心地</param>
	/// <param name="centerRadiusSqr">範囲攻撃の半径</param>
	/// <returns></returns>
	public bool CheckRangeAttackArea(Vector3 center, float centerRadiusSqr, UnitBase unitBase)
	{
		// The unit being tested is the argument, not this one; its height is flattened, and this
		// unit's MoveInertiaDist widens the threshold in the same squared-sum way as
		// IsInAttackRadius.
		Vector3 dist = unitBase.baseTransform.position - center;
		dist.y = 0;

		if(dist.sqrMagnitude <= centerRadiusSqr + unitBase.UnitRadiusSqr + this.MoveInertiaDist){
			return true;
		}
		return false;
	}

	/// <summary>
	/// 城の城壁に攻撃で触ったかどうか.
	/// </summary>
	/// <param name="hitCastle"></param>
	public virtual void HitTeamTriggerEnter(SwipeTeam hitCastle){}

	/// <summary>
	/// 城の城壁に攻撃で触って抜けたかどうか.
	/// </summary>
	/// <param name="hitCastle"></param>
	public virtual void HitTeamTriggerExit(SwipeTeam hitCastle){}

	/// <summary>
	/// 移動しないかどうか.
	/// </summary>
	/// <returns></returns>
	public virtual bool IsFixPosition()
	{
		return false;
	}

	/// <summary>
	/// 特殊攻撃時の効果開始.
	/// </summary>
	/// <param name="param"></param>
	public virtual void StartSpecialAttackEffect(GameData.SpecialAttackEffectParameter param){}

	/// <summary>
	/// 特殊攻撃時の効果終了.
	/// </summary>
	/// <param name="param"></param>
	public virtual void EndSpecialAttackEffect(GameData.SpecialAttackEffectParameter param){}

	/// <summary>
	/// 特殊攻撃の効果を受ける対象ユニットかどうか.
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	public bool IsSpecialAttackTargetUnit(GameData.SpecialAttackEffectParameter param)
	{
		// 死亡しているものは対象にしない
		if(this.IsDead() == true)
		{
			// The filters run in this order, and any one of them can reject the unit: dead, effect
			// unit, outside the active rampart, no target kind, wrong side, wrong unit type.
			return false;
		}

		// エフェクト関連のユニットは攻撃対象にしない
		if(this.IsEffectUnit() == true)
		{
			return false;
		}

		// 迎撃戦の場合は, 解放中の城壁のユニットだけを対象にする
		if(this.IsActiveRampartNo(this.psbSwipeBattle.ActiveRampartNo) == false)
		{
			// IsActiveRampartNo only rejects Player.Two units during invasion battles.
			return false;
		}

		// ターゲットがいないなら対象にしない
		if(param.Target == GameData.SPECIAL_ATTACK_TARGET.NONE)
		{
			return false;
		}

		// プレイヤーユニットを対象にする
		if(param.Target == GameData.SPECIAL_ATTACK_TARGET.PLAYER_ALL || 
			param.Target == GameData.SPECIAL_ATTACK_TARGET.PLAYER_NEAR_KING)
		{
			// PLAYER targets need Player.One and ENEMY targets need Player.Two; any other Target
			// value skips the side check entirely.
			if(this.PlayerNumber != (int)Player.One)
			{
				return false;
			}
		}
		// 敵ユニットを対象にする
		else if(param.Target == GameData.SPECIAL_ATTACK_TARGET.ENEMY_ALL || 
				param.Target == GameData.SPECIAL_ATTACK_TARGET.ENEMY_NEAR_KING)
		{
			if(this.PlayerNumber != (int)Player.Two)
			{
				return false;
			}
		}

		// キャラクターのタイプが同じかどうか確認
		if(param.TargetUnitType == GameData.TARGET_UNIT_TYPE.ALL_UNIT)
		{
			// 全ユニットなら効果を与える
			return true;
		}
		else if(param.TargetUnitType == GameData.TARGET_UNIT_TYPE.SOLDIER)
		{
			// ソルジャーなら効果を与える
			if(this.IsSoldier() == true)
			{
				return true;
			}
		}
		else if(param.TargetUnitType == GameData.TARGET_UNIT_TYPE.BATTERY)
		{
			// バッテリーなら効果を与える
			if(this.IsBattery() == true)
			{
				return true;
			}
		}
		else if(param.TargetUnitType == GameData.TARGET_UNIT_TYPE.BOSS)
		{
			// ボスなら効果を与える
			if(this.IsBoss() == true || this.IsMiddleBoss() == true)
			{
				return true;
			}
		}
		else if(param.TargetUnitType == GameData.TARGET_UNIT_TYPE.RAMPART)
		{
			// 城壁なら効果を与える
			if(this.IsRampart() == true)
			{
				return true;
			}
		}
		else if(param.TargetUnitType == GameData.TARGET_UNIT_TYPE.OBSTACLE)
		{
			// 障害物なら効果を与える
			if(this.IsObstacle() == true)
			{
				return true;
			}
		}
		else if(param.TargetUnitType == GameData.TARGET_UNIT_TYPE.KING)
		{
			// キングなら効果を与える
			if(this.IsKing() == true)
			{
				return true;
			}
		}
		else if(param.TargetUnitType == GameData.TARGET_UNIT_TYPE.SOLDIER_BOSS)
		{
			// ソルジャーかボスなら効果を与える
			if(this.IsSoldier() == true || 
				this.IsBoss() == true || this.IsMiddleBoss() == true)
			{
				return true;
			}
		}
		else if(param.TargetUnitType == GameData.TARGET_UNIT_TYPE.SOLDIER_BOSS_BATTERY)
		{
			// ソルジャーかボスかバッテリーなら効果を与える
			if(this.IsSoldier() == true || 
				this.IsBoss() == true || this.IsMiddleBoss() == true || this.IsBattery() == true)
			{
				return true;
			}
		}

		// Reached when the unit type does not match, or when TargetUnitType is a value not handled
		// above.
		return false;
	}

	/// <summary>
	/// 再挑戦する時にリセットするメソッド.
	/// </summary>
	public virtual void ResetForContinue()
	{
		// 死んでいてトラップでなければ破棄する
		if(this.IsDead() == true && this.IsTrap() == false)
		{
			// Dead units are removed unless they are traps, which stay in place; the coroutine is
			// started by its name, so the name must match DelayDestroyTeam.
			this.StartCoroutine("DelayDestroyTeam");
		}
		else
		{
			// 敵なら初期位置に戻す
			if(this.PlayerNumber == (int)Player.Two)
			{
				// Only Player.Two units that are alive, or are traps, go back to the cached
				// position; HP, rotation and Player.One units are left untouched here.
				this.baseTransform.position = this.cacheTransformPosition;
			}
		}
	}
	protected IEnumerator DelayDestroyTeam()
	{
		// Waiting 0.01 seconds means DestroyTeam runs in a later frame rather than inside
		// ResetForContinue.
		yield return new WaitForSeconds(0.01f);
		this.psbSwipeBattle.DestroyTeam(this, false);
	}

	/// <summary>
	/// 兵士かどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsSoldier()
	{
		// Eight types count as soldiers; dragon, king, battery, rampart, obstacle and the trap
		// types do not.
		switch(this.UnitType){
		case UNIT_TYPE.KNIGHT:		// ナイト
		case UNIT_TYPE.ARCHER:		// アーチャー
		case UNIT_TYPE.CAVALRY:		// カバリー
		case UNIT_TYPE.TANK:		// キャノン砲
		case UNIT_TYPE.HEAVY_TANK:	// 大型キャノン砲
		case UNIT_TYPE.BOMBER:		// ドラム缶
		case UNIT_TYPE.WIZARD:		// ウィザード
		case UNIT_TYPE.GUNNER:		// アサシン
			return true;
		}
		return false;
	}

	/// <summary>
	/// ドラゴンかどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsDragon()
	{
		return this.UnitType == UNIT_TYPE.DRAGON;
	}

	/// <summary>
	/// ボスかどうかを返す（大ボス）.
	/// </summary>
	/// <returns></returns>
	public bool IsBoss()
	{
		// Uses the same test as IsDragon: only DRAGON counts as a large boss, and middle bosses
		// are tracked through the flag instead.
		return this.UnitType == UNIT_TYPE.DRAGON;
	}

	/// <summary>
	/// 中ボスかどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsMiddleBoss()
	{
		return this.IsMiddleBossFlag;
	}

	/// <summary>
	/// キングかどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsKing()
	{
		return this.UnitType == UNIT_TYPE.KING;
	}

	/// <summary>
	/// 障害物かどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsObstacle()
	{
		return this.UnitType == UNIT_TYPE.OBSTACLE;
	}

	/// <summary>
	/// バッテリーかどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsBattery()
	{
		return this.UnitType == UNIT_TYPE.BATTERY;
	}

	/// <summary>
	/// 城壁かどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsRampart()
	{
		return this.UnitType == UNIT_TYPE.RAMPART;
	}

	/// <summary>
	/// 沼かどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsMarshy()
	{
		return this.UnitType == UNIT_TYPE.MARSHY;
	}

	/// <summary>
	/// 毒沼かどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsPoisonMarshy()
	{
		return this.UnitType == UNIT_TYPE.POISON_MARSHY;
	}

	/// <summary>
	/// 地雷かどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsMine()
	{
		return this.UnitType == UNIT_TYPE.MINE;
	}

	/// <summary>
	/// 足枷かどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsCapture()
	{
		return this.UnitType == UNIT_TYPE.CAPTURE;
	}

	/// <summary>
	///  伏兵かどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsAmbush()
	{
		return this.UnitType == UNIT_TYPE.AMBUSH;
	}

	/// <summary>
	/// 防御設備かどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsDefenseEquipment()
	{
		// Uses the same test as IsBattery.
		return this.UnitType == UNIT_TYPE.BATTERY;
	}

	/// <summary>
	/// トラップのユニットタイプかどうかを返す.
	/// </summary>
	/// <returns></returns>
	public bool IsTrap()
	{
		// Five trap types; ResetForContinue keeps these even when they are dead.
		switch(this.UnitType)
		{
		case UNIT_TYPE.MARSHY:			// 沼
		case UNIT_TYPE.POISON_MARSHY:	// 毒沼
		case UNIT_TYPE.MINE:			// 地雷
		case UNIT_TYPE.CAPTURE:			// 足枷
		case UNIT_TYPE.AMBUSH:			// 伏兵床
			return true;
		}
		return false;
	}

	/// <summary>
	/// ゲームバランス調整用のユニットかどうか
	/// </summary>
	/// <returns></returns>
	public virtual bool IsEffectUnit()
	{
		return false;
	}

	/// <summary>
	/// 迎撃戦の番号レベルを返す.
	/// </summary>
	/// <param name="activeRampartNo"></param>
	/// <returns></returns>
	public bool IsActiveRampartNo(int activeRampartNo)
	{
		// 迎撃戦の場合、今解放しているものだけ判定する
		if(this.psbSwipeBattle.IsInvasionBattle() == true && 
			this.PlayerNumber == (int)Player.Two &&
			this.RampartNo != activeRampartNo)
		{
			// False only when all three conditions hold; outside invasion battles, or for units
			// not owned by Player.Two, the result is always true.
			return false;
		}

		return true;
	}

	/// <summary>
	/// HPゲージを設定する.
	/// </summary>
	public virtual void SetHPGauge()
	{
		// A middle boss never gets its own gauge; it asks SwipeBattle for the shared boss gauge
		// and fills it in the callback. Other units create a gauge only once, while hpGauge is
		// null, starting at vitality ÷ max, so 30 of 120 gives 0.25.
		if(this.IsMiddleBossFlag == true)
		{
			// マネージャーにゲージを依頼する
			this.psbSwipeBattle.ShowBossLifeGauge(true, this.HPGaugeCallBack);
		}
		else if(this.hpGauge == null)
		{
			// HPゲージを生成する
			this.hpGauge = this.psbSwipeBattle.GUI_Battle.AddHPGauge
			(
				GetVitality() / GetMaxVitality(),
				this.baseTransform.position,
				this.ElementType,
				this.psbSwipeBattle.GetHPGaugeColor(this.PlayerNumber, this.ElementType)
			);
			// Player.Two gauges are switched on right away except in the title battle; other
			// gauges keep the state AddHPGauge gave them.
			if(this.PlayerNumber == (int)Player.Two && this.psbSwipeBattle.isTitleBattle == false)
			{
				this.hpGauge.SetActive(true);
			}
		}
	}

	/// <summary>
	/// ボスHPゲージ表示用コールバック.
	/// </summary>
	private void HPGaugeCallBack()
	{
		// The gauge is filled only when this unit is a SwipeTeam, and its name comes from that
		// team's parameters.
		SwipeTeam team = this as SwipeTeam;
		if(team)
		{
			// LifeGaugeを表示する
			this.psbSwipeBattle.GUI_Battle.lifeProgress = GetVitality() / MaxVitality;
			this.psbSwipeBattle.GUI_Battle.lifeGaugeType = GUI_BattleB_Properties.LifeGaugeType.BOSS;
			this.psbSwipeBattle.GUI_Battle.lifeGaugeUnitName = team.Param.GeneralName;
			this.psbSwipeBattle.GUI_Battle.lifeGaugeElementType = this.ElementType;
			// The empty callback means nothing runs after the gauge appears.
			this.psbSwipeBattle.GUI_Battle.ShowLifeGauge(true, () => {});
		}
	}

	/// <summary>
	/// HPゲージの表示位置のオフセットを返す.
	/// </summary>
	/// <returns></returns>
	public virtual Vector3 GetHPGaugeOffset()
	{
		return new Vector3(0.0f, 1.0f, 0.0f);
	}

	/// <summary>
	/// HPゲージを更新する.
	/// </summary>
	public virtual void UpdateHPGauge()
	{
		// A middle boss writes to the shared lifeProgress. In invasion battles a value of 0 or
		// less is not written, so the last positive value stays shown. For other units the gauge
		// fraction is updated every call, but its screen position only moves while the gauge is
		// visible.
		if(this.IsMiddleBossFlag == true)
		{
			// ミドルボスの場合、LifeGaugeを表示する
			float lifeValue = GetVitality() / MaxVitality;
			// 負けた時の最後の1発ゲージ消えないようにする
			if(this.psbSwipeBattle.IsInvasionBattle() == false || lifeValue > 0){
				this.psbSwipeBattle.GUI_Battle.lifeProgress = lifeValue;
			}
		}
		else if(this.hpGauge != null)
		{
			// HPゲージを更新する
			this.hpGauge.lifeValue = GetVitality() / GetMaxVitality();
			// 表示中の場合のみ
			if(this.hpGauge.visible)
			{
				// 位置を更新する
				Vector3 threeDPos = this.baseTransform.position + this.GetHPGaugeOffset();
				this.psbSwipeBattle.GUI_Battle.UpdateHPGauge(this.hpGauge, threeDPos);
			}
		}
	}

	/// <summary>
	/// HPゲージを破棄する.
	/// </summary>
	public virtual void DestroyHPGauge()
	{
		// Removing the gauge and then clearing the reference makes later UpdateHPGauge calls skip
		// it and lets SetHPGauge build a new one.
		if(this.hpGauge != null){
			this.hpGauge.Remove();
			this.hpGauge = null;
		}
	}

	/// <summary>
	/// 残体力.
	/// </summary>
	/// <returns></returns>
	public float GetVitality()
	{
		return this.vitality;
	}

	/// <summary>
	/// 初期体力をHPに設定.
	/// </summary>
	/// <param name="initVitality"></param>
	public void InitVitality(float initVitality)
	{
		// Both values are set, so the unit starts at full HP.
		this.MaxVitality = initVitality;
		this.vitality = initVitality;
	}

	/// <summary>
	/// val分回復する.
	/// </summary>
	/// <param name="val"></param>
	public virtual void RepairVitality(float val)
	{
		// A negative val deals damage but cannot go below 0; 90 + 50 with a maximum of 100 gives
		// 100.
		this.vitality = Mathf.Clamp(vitality + val, 0.0f, GetMaxVitality());
	}

	/// <summary>
	/// バレットアイコンを生成する.
	/// </summary>
	/// <param name="threeDPos"></param>
	protected virtual void SetBulletIcon(Vector3 threeDPos){}

	/// <summary>
	/// バレットアイコンを更新する.
	/// </summary>
	/// <param name="threeDPos"></param>
	protected virtual void UpdateBulletIcon(Vector3 threeDPos){}

	/// <summary>
	/// バレットアイコンを破棄する.
	/// </summary>
	public virtual void DestroyBulletIcon(){}

	/// <summary>
	/// バレットアイコン表示位置のオフセットを返す.
	/// </summary>
	/// <returns></returns>
	protected virtual Vector2 GetBulletIconOffset()
	{
		// The Vector3 converts implicitly to a Vector2, dropping Z, which gives (0, 30).
		return new Vector3(0, 30);
	}

	/// <summary>
	/// 対戦相手のプレイヤーナンバーを取得する.
	/// </summary>
	/// <returns></returns>
	public int GetEnemyPlayerNumber()
	{
		switch(this.PlayerNumber){
		case (int)Player.One:	return (int)Player.Two;
		case (int)Player.Two:	return (int)Player.One;
		}
		// Any player number other than One or Two gives 0.
		return 0;
	}

	/// <summary>
	/// 攻撃属性を返す.
	/// </summary>
	/// <returns></returns>
	public virtual ELEMENT_TYPE GetAttackElement(UnitBase unitBase = null)
	{
		return this.ElementType;
	}

	/// <summary>
	/// 攻撃属性１と防御属性２の属性修正値を取得する.
	/// </summary>
	/// <param name="attakerElement"></param>
	/// <param name="reciverElement"></param>
	/// <returns></returns>
	public float GetElementRevision(ELEMENT_TYPE attakerElement, ELEMENT_TYPE reciverElement)
	{
		// An attacker element of NONE always gets the normal value. A receiver with no entry in
		// the tables, such as NONE, also gets the normal value, because the lookup returns NONE
		// and cannot equal an attacker element that is not NONE.
		if(attakerElement != ELEMENT_TYPE.NONE)
		{
			// The attacker is checked against the element that is strong against the receiver: a
			// FIRE receiver hit by WATER gets ElementRevisionGood, and hit by LEAF gets
			// ElementRevisionBad.
			if(attakerElement == this.GetGoodElement(reciverElement)){
				return this.GameDataCache.ElementRevisionGood;
			}
			else if(attakerElement == this.GetBadElement(reciverElement))
			{
				return this.GameDataCache.ElementRevisionBad;
			}
		}
		return this.GameDataCache.ElementRevisionNormal;
	}

	/// <summary>
	/// 相性の良い属性取得する.
	/// </summary>
	/// <param name="type"></param>
	public ELEMENT_TYPE GetGoodElement(ELEMENT_TYPE type)
	{
		// For each receiver, returns the attacker element that beats it: water beats fire, fire
		// beats leaf, leaf beats water, and bright and dark each beat the other.
		switch(type){
		case ELEMENT_TYPE.FIRE:		return ELEMENT_TYPE.WATER;
		case ELEMENT_TYPE.LEAF:		return ELEMENT_TYPE.FIRE;
		case ELEMENT_TYPE.WATER:	return ELEMENT_TYPE.LEAF;
		case ELEMENT_TYPE.BRIGHT:	return ELEMENT_TYPE.DARK;
		case ELEMENT_TYPE.DARK:		return ELEMENT_TYPE.BRIGHT;
		}
		return ELEMENT_TYPE.NONE;
	}
	
	/// <summary>
	/// 相性の悪い属性取得する.
	/// </summary>
	/// <param name="type"></param>
	public ELEMENT_TYPE GetBadElement(ELEMENT_TYPE type)
	{
		// For each receiver, returns the attacker element it resists; only the fire, leaf and
		// water cycle has entries, so bright and dark never get the bad value.
		switch(type){
		case ELEMENT_TYPE.FIRE:		return ELEMENT_TYPE.LEAF;
		case ELEMENT_TYPE.LEAF:		return ELEMENT_TYPE.WATER;
		case ELEMENT_TYPE.WATER:	return ELEMENT_TYPE.FIRE;
		}
		return ELEMENT_TYPE.NONE;
	}

	/// <summary>
	/// 特攻の属性修正値取得する.
	/// </summary>
	/// <param name="spElmRevision">修正対象の属性修正値</param>
	/// <param name="PlusVal">足す値( ゲームデータから受け取るようにすればなしでもＯＫ）</param>
	/// <param name="DivVal">割る値( ゲームデータから受け取るようにすればなしでもＯＫ）</param>
	/// <returns></returns>
	public float CalcSPElementRevision(float spElmRevision, float PlusVal, float DivVal)
	{
		// Above 1 the value gets PlusVal added and is then multiplied by DivVal; below 1 it gets
		// PlusVal subtracted and is then divided by DivVal; exactly 1 is returned unchanged. So
		// 1.5, 0.5, 2 gives 4.0, and 0.8, 0.2, 2 gives 0.3. A DivVal of 0 skips the scaling step.
		if(spElmRevision > 1.0f){
			spElmRevision += PlusVal;	// 足す値
			if(DivVal != 0) spElmRevision *= DivVal;	// 掛ける値
		}else if(spElmRevision < 1.0f){
			spElmRevision -= PlusVal;	// 引く値
			if(DivVal != 0) spElmRevision /= DivVal;	// 割る値
		}
		return spElmRevision;
	}

	/// <summary>
	/// オブジェクトを読み込む.
	/// </summary>
	/// <param name="isEnable"></param>
	public void SetEnable(bool isEnable)
	{
		// Both the component and the whole GameObject follow the flag, and the BoneSet scale is
		// reset on every call, whether enabling or disabling.
		this.enabled = isEnable;
		this.gameObject.SetActive(isEnable);
		
		// ミドルボスのゲームオブジェクトを初期化する
		this.ResetMiddleBossTransforms();
	}

	/// <summary>
	/// ミドルボスのゲームオブジェクトを初期化する.
	/// </summary>
	public void ResetMiddleBossTransforms()
	{
		// Looks up a child transform named "BoneSet" and resets its local scale to one; a unit
		// without that child is left unchanged.
		Transform child = this.transform.Find("BoneSet");
		if(child != null){
			child.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// 行動回数が0になって、消えた時に、撃破扱いにするかどうかの設定.
	/// </summary>
	/// <param name="flg"></param>
	public virtual void SetActionCountDestroy(bool flg)
	{
		if(flg == true)
		{
			// 0.7 seconds of delay before removal; passing false cancels a pending removal.
			this.waitForDestroy = 0.7f;
		}
		else
		{
			this.waitForDestroy = 0.0f;
		}
	}

	/// <summary>
	/// 待ち時間を設定する.
	/// </summary>
	/// <param name="time"></param>
	public void SetWaitForDestroyTime(float time)
	{
		this.waitForDestroy = time;
	}

	/// <summary>
	/// 待ち時間を過ぎたかどうかのチェック.
	/// </summary>
	/// <returns></returns>
	public bool CheckActionCountDestroy()
	{
		// The owner must call this every frame for the countdown to advance; it returns true while
		// waiting, including on the frame removal fires, and false once the timer is at or below
		// 0.
		if(this.waitForDestroy > 0)
		{
			// At 60 frames per second a 0.7 second wait runs out after about 42 calls. The timer
			// then stays at or below zero, so DestroyTeam is called only once.
			if((this.waitForDestroy -= Time.deltaTime) <= 0.0f){
				this.psbSwipeBattle.DestroyTeam(this, false);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// オブジェクト侵略地点になった時の処理.
	/// </summary>
	public virtual void StartObstacleInvalid(){}

	/// <summary>
	/// ダメージデータを格納する.
	/// </summary>
	public struct DamageData
	{
		/// <summary>
		/// DamageData is a struct, so each receiver works on its own copy and changes it makes are
		/// not seen by the sender.
		/// </summary>
		public float addDamage;					// 与ダメージ
		public float timeOut;					// かかる時間

		public Vector3 addCenter;				// 与ダメージの中心点

		public UnitBase attaker;				// 攻撃してきたキャラ

		/// <summary>
		/// 攻撃属性.
		/// HP属性ではない
		/// </summary>
		public ELEMENT_TYPE attakerElementType;

		/// <summary>
		/// TargetAddDamage fills this from the attacker's "reduce action count" flag.
		/// </summary>
		public bool isAcceptDamage;				// ダメージを受けるかどうか
		public bool isSpecialAttack;			// 特殊攻撃かどうか
		public bool isShowDamagePop;			// ダメージポップを表示するかどうか
		/// <summary>
		/// When set, AddDamagePop shows the number large, green and raised higher, ahead of any
		/// element colouring.
		/// </summary>
		public bool isKingBarrier;				// キングのバリア系攻撃かどうか

		/// <summary>
		/// Only damage, time, centre, attacker and element are required; the four flags default to
		/// accepting damage, not special, showing the pop, and not a king barrier.
		/// </summary>
		public DamageData
		(
			float _addDamage, float _timeOut,
			Vector3 _addCenter,
			UnitBase _attaker,
			ELEMENT_TYPE _attackerElement,
			bool _isAcceptDamage = true,
			bool _isSpecialAttack = false,
			bool _isShowDamagePop = true,
			bool _isKingBarrier = false
		)
		{
			this.addDamage          = _addDamage;
			this.timeOut            = _timeOut;
			this.addCenter          = _addCenter;
			this.attaker            = _attaker;
			this.attakerElementType = _attackerElement;
			this.isAcceptDamage     = _isAcceptDamage;
			this.isSpecialAttack    = _isSpecialAttack;
			this.isShowDamagePop    = _isShowDamagePop;
			this.isKingBarrier      = _isKingBarrier;
		}
	}
}
