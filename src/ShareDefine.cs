/*
 * Holds the serializable status of one player: resources, storage limits, birth registration,
 * purchase total, and battle medals with their recovery timer. Most setters clamp their input and
 * then call SharePlayerDB.instance.NotifyUpdate, which raises PlayerUpdateEvt; the storage-limit
 * setters and RegistBirth do not. Battle medals count as full at 3. Using a medal from full starts
 * the recovery timer, and each recovery that stays below full moves the due time to now plus the
 * recovery interval.
 */
using System;
using System.Text;
using UnityEngine;

namespace Share
{
	// プレイヤーステータス
	[Serializable]
	public class SharePlayerData
	{
		[SerializeField]
		private int	_userID = -1;
	
		/// <summary>
		/// Unlike its neighbours, this private field has no SerializeField, so Unity serialization
		/// skips it. It is a long so it can go beyond the int range.
		/// </summary>
		private long	_population;
	
		[SerializeField]
		private int	_gold = 0;
	
		[SerializeField]
		private int	_jewel = 0;

		[SerializeField]
		private int	_vs_medal = 0;
	
		[SerializeField]
		private int	_max_troops = 0;
	
		[SerializeField]
		private int	_max_item = 0;
	
		[SerializeField]
		private int	_max_guardian = 0;
		
		[SerializeField]
		private int	_friend_value = 0;
	
		[SerializeField]
		private bool _is_registed_birth = false;
	
		[SerializeField]
		private int _birth_year = 0;
	
		[SerializeField]
		private int	_birth_month = 0;
	
		[SerializeField]
		private int _puarchase_amount = 0;
		
		/// <summary>
		/// Length of one medal recovery. The constructor sets it to 30 minutes, and
		/// UpdateRecoverDate adds it to the current time.
		/// </summary>
		[SerializeField]
		private ShareTime _vs_medal_store_time;
	
		[SerializeField]
		private ShareTime _vs_medal_store_endtime;

		[SerializeField]
		private int _gold_sale_step = 0;

		public int fourGdgId;	// 着せ替え兵士 (対人戦の終了時に記録する)

		// 金貨の売却ステップ
		public int goldSaleStep {
			get {
				return _gold_sale_step;
			}
		}

		/// <summary>
		/// Copies every argument as given, without the clamping the setters apply and without an
		/// update notification.
		/// </summary>
		public SharePlayerData (int userID, long population, int gold, int jewel, int vs_medal, int max_troops, int max_item, int max_guardian, int friend_point, bool is_registed_birth, int birth_year, int birth_month, int purchaseAmount)
		{
			this._userID = userID;
			this._population = population;
			this._gold = gold;
			this._jewel = jewel;
			this._vs_medal = vs_medal;
			this._max_troops = max_troops;
			this._max_item = max_item;
			this._max_guardian = max_guardian;
			this._friend_value = friend_point;
			this._is_registed_birth = is_registed_birth;
			this._birth_year = birth_year;
			this._birth_month = birth_month;
			this._puarchase_amount = purchaseAmount;
			// Both timers must exist before UpdateRecoverDate runs, because it reads the interval
			// and writes the due time. As a result, a new player's first recovery is due 30
			// minutes after creation.
			_vs_medal_store_time = new Share.ShareTime (System.TimeSpan.FromMinutes (30));
			_vs_medal_store_endtime = new Share.ShareTime ();
			UpdateRecoverDate ();
		}

		// ユーザーID
		public int ID {
			get {
				return _userID;
			}
			set {
				_userID = value;
			}
		}

		// 人口
		public long population {
			get {
				return _population;
			}
		}
	
		// 所持金額
		public int gold {
			get {
				return _gold;
			}
		}
	
		/// <summary>
		/// 今もっているメダルを所持できる最大数以上所持しているかどうか
		/// </summary>
		/// <value>
		/// 所持数が所持できる最大数以上ならtrue
		/// </value>
		public bool vs_medals_over {
			get {
				// The full count is fixed at 3 here. SetVsMedal accepts larger values, and any
				// count of 3 or more reads as full.
				return this._vs_medal >= 3;
			}
		}

		// 次のバトルメダルが回復が回復するまでの時間
		public TimeSpan vs_medal_store_time {
			get {
				return _vs_medal_store_time.ToTimeSpan ();
			}
			set {
				_vs_medal_store_time.setTimeSpan (value);
			}
		}
	
		// 次のバトルメダルが回復する予定の時間
		public DateTime vs_medal_store_endtime {
			get {
				return _vs_medal_store_endtime.ToDateTime ();
			}
			set {
				_vs_medal_store_endtime.setDateTime (value);
			}
		}
	
	
		/// <summary>
		/// バトルメダル
		/// </summary>
		public int vs_medal {
			get {
				return _vs_medal;
			}
		}
	
		// ジュエル
		public int jewel {
			get {
				return _jewel;
			}
		}
	
		// 部隊保有数
		public int max_troops {
			get {
				return _max_troops;
			}
		}
	
		// 道具保有数
		public int max_item {
			get {
				return _max_item;
			}
		}
	
		// 城主保有数
		public int max_guardian {
			get {
				return _max_guardian;
			}
		}
		
		/// <summary>
		/// 友人値
		/// </summary>
		/// <value>
		/// 友人値
		/// </value>
		public int friend_value {
			get {
				return _friend_value;
			} 
		}

		// 誕生日登録済み？
		public bool is_registed_birth {
			get {
				return _is_registed_birth;
			}
		}

		//誕生年
		public int birth_year {
			get {
				return _birth_year;
			}
		}
	
		// 誕生月
		public int birth_month {
			get {
				return _birth_month;
			}
		}

		// 誕生年からの年数
		public int birth_age {
			get {
				DateTime today = DateTime.Today;
				int age = today.Year - birth_year;
				// Takes one more year off when the current month is on or before the birth month.
				// For example, twenty years after birth_year with birth_month 5, month 5 gives 19
				// and month 6 gives 20.
				age -= (today.Month <= birth_month)? 1 : 0;
				// A birth year later than the current one would give a negative age, so it is
				// clamped to 0.
				if (age < 0)
					age = 0;
				return age;
			}
		}
		
		/// <summary>
		/// 個人別のゲーム内課金合計値
		/// </summary>
		/// <value>
		/// 個人別のゲーム内課金合計値 • ゲーム内通貨1000円相当=1アカウントが課金した1,000ゲーム内通貨
		/// </value>
		public int puarchase_amount {
			get {
				return _puarchase_amount; 
			}
		}
		
		/// <summary>
		/// 個人別のゲーム内課金合計値(再設定)
		/// </summary>
		/// <value>
		/// count
		/// </value>
		public void SetPurchasedAmount(int count){
			_puarchase_amount = count;
			// Reaching SharePlayerDB.instance creates that singleton if needed, so the
			// notification works even before anything else has touched it.
			SharePlayerDB.instance.NotifyUpdate ();
		}
		
		/// <summary>
		/// 課金合計値のリセット
		/// </summary>
		public void resetPuarcasedAmount(){
			_puarchase_amount = 0;
			SharePlayerDB.instance.NotifyUpdate ();
		}

		// 金が足りているかチェック
		public bool IsLackGold (int need_battle_metal)
		{
			// Uses a strict comparison, so holding exactly the needed amount does not count as
			// lacking.
			return gold < need_battle_metal;
		}
	
		// ジュエルが足りているかチェック
		public bool IsLackJewel (int need_jewel)
		{
			return jewel < need_jewel;
		}
	
		// ジュエル設定(課金合計値も設定するバージョン)
		public void SetJewel (int num, int purchaseNum)
		{
			// This overload only clamps below at zero and applies no 999999 cap. The purchase
			// total is stored unchecked.
			if (num < 0) {
				num = 0;
			}
			this._jewel = num;
			Debug.Log ("SetJewel:" + num);
			this._puarchase_amount = purchaseNum;
			SharePlayerDB.instance.NotifyUpdate ();
		}
	
		// ジュエル設定
		public void SetJewel (int num)
		{
			if (num < 0) {
				num = 0;
			}
			
			// jewelの上限999999
			if (999999 < num) {
				num = 999999;	
			}
			
			this._jewel = num;
			Debug.Log ("SetJewel:" + num);
			SharePlayerDB.instance.NotifyUpdate ();
		}
	
		// 金設定
		public void SetGold (int num)
		{
			if (num < 0) {
				num = 0;
			}
			
			//所持金額の上限を追加
			if (999999999 < num) {
				num = 999999999;
			}
			
			this._gold = num;
			
			
			if(this._gold > 999999999) 
				this._gold	= 999999999; 
			
			SharePlayerDB.instance.NotifyUpdate ();
		}
	
		// 人口設定
		public void SetPopulation (long num)
		{
			// Only negative values are clamped. No upper limit is applied here.
			if (num < 0) {
				num = 0;
			}
			this._population = num;
	
			SharePlayerDB.instance.NotifyUpdate ();
		}
	
		/// <summary>
		/// バトルメダル数のセット
		/// </summary>
		/// <param name="val">設定するメダル数</param>
		public void SetVsMedal (int val)
		{
			// Only the lower bound is enforced. RecoverVsMedal relies on vs_medals_over to stop at
			// the full count.
			if (val < 0) {
				val = 0;
			}
			
			// バトルメダル
			this._vs_medal = val;
	
			SharePlayerDB.instance.NotifyUpdate ();
		}
	
		/// <summary>
		/// バトルメダルを1回復させる
		/// </summary>
		/// <remarks>
		/// 最大数に達していなければ回復予定日時を更新する
		/// </remarks>
		public void RecoverVsMedal ()
		{
			// バトルメダル回復事項
			if (this.vs_medals_over) {
				// 所持できる最大値まで回復した
				return;
			}
			
			// From 1 medal, the count becomes 2 and the due time moves to now plus the interval.
			// From 2, it becomes 3, which is full, so the timer is left alone. At 3, the method
			// returns before changing anything.
			bool timerNeedsSet = true;
			
			int setVal = this._vs_medal;
			// プレイヤーのバトルメダルを回復させる
			SetVsMedal (setVal + 1);
			
			// 回復しきった時はタイマーを設定しない
			if (this.vs_medals_over) {
				timerNeedsSet = false;
			}
			
			if (timerNeedsSet) {
				UpdateRecoverDate ();
			}
		}
		
		/// <summary>
		/// バトルメダルを1消費する
		/// </summary>
		/// <remarks>
		/// 最大数から減った時は回復予定日時を更新する
		/// </remarks>
		public void UseVsMedal ()
		{
			// From 3, the count drops to 2 and, because it was full, the due time restarts. From 2
			// to 1, the existing due time is kept, so a countdown already under way is not reset.
			// At 0, nothing changes.
			bool BattleMetalNeedTimerStarting = false;
			
			int setVal = this._vs_medal;
			if (setVal == 0) {
				return;
			}
			// バトルメダル回復チェック用
			if (this.vs_medals_over) {
				BattleMetalNeedTimerStarting = true;
			}
			
			SetVsMedal (setVal - 1);
			
			// 回復できる兆候が見えた時
			// 現在時刻＋回復するまでの時間で回復予定日時を書き換える
			if (BattleMetalNeedTimerStarting) {
				// バトルメダル回復時間を設定
				UpdateRecoverDate ();
			}
		}
	
		/// <summary>
		/// バトルメダルの回復日を現在タイマーの状態から更新する
		/// </summary>
		public void UpdateRecoverDate ()
		{
			// A zero or negative interval makes the due time now, so the next recovery is due at
			// once.
			DateTime UpdateRecoverDate = ShareTime.Now;
			
			if (vs_medal_store_time > TimeSpan.Zero) {
				UpdateRecoverDate = UpdateRecoverDate + vs_medal_store_time;
			}
			
			vs_medal_store_endtime = UpdateRecoverDate;		
		}
	
		// 部隊保有数設定
		public void SetMaxTroopsStoreNum (int num)
		{
			// The storage-limit setters clamp at zero but do not call NotifyUpdate.
			if (num < 0) {
				num = 0;
			}
			this._max_troops = num;
		}
	
		// 道具保有数設定
		public void SetMaxItemStoreNum (int num)
		{
			if (num < 0) {
				num = 0;
			}
			this._max_item = num;
		}
	
		// 城主保有数設定
		public void SetMaxGuardianStoreNum (int num)
		{
			if (num < 0) {
				num = 0;
			}
			this._max_guardian = num;
		}
		
		/// <summary>
		/// 友人値の設定
		/// </summary>
		/// <remarks>
		/// 友人値の値の設定。
		/// </remarks>
		/// <param name="val">
		/// int value:新しい友人値（999999999の最大値まで）
		/// </param>
		public void SetFriendPoint(int val) {
			// The value is kept within 0 to 999999999 before the update notification.
			if (val < 0) {
				val = 0;
			}
			
			this._friend_value = val;
			
			//上限を超えていたら抑制する。
			if(this._friend_value > 999999999) 
				this._friend_value	= 999999999; 
			
			SharePlayerDB.instance.NotifyUpdate ();
		}
			
		// 誕生日登録
		public void RegistBirth (int year, int month)
		{
			// Stores year and month without range checks and sends no update notification.
			_birth_year = year;
			_birth_month = month;
			_is_registed_birth = true;
		}
	
		public override string ToString ()
		{
			// Debug text covering only population, gold, jewels, the birth fields and the purchase
			// total. ID, medals and limits are left out.
			StringBuilder sb = new StringBuilder ();
			sb.AppendLine("SharePlayerDataType:");
			sb.AppendFormat ("\tPopulation:{0}\n", _population);
			sb.AppendFormat ("\tGold:{0}\n", _gold);
			sb.AppendFormat ("\tJewel:{0}\n", _jewel);
			sb.AppendFormat ("\tIsRegistedBirth:{0}\n", _is_registed_birth);
			sb.AppendFormat ("\tBirth month:{0}{1}\n", _birth_year, _birth_month);
			sb.AppendFormat ("\tPurchaseAmount:{0}\n", _puarchase_amount);
			return sb.ToString();
			
		}
	}
}
