/*
 * Wraps a native notification plugin for local notifications and push registration, and holds
 * static managers that drive web API calls as coroutines for plant level-ups, production and
 * protect toggles. It also holds dictionary-backed views over API responses. Notification.Init
 * must run first: it installs the plugin callbacks, initialises the plugin, then starts a
 * coroutine that waits for the callbacks to set shared static flags. Plant keeps its level and
 * production state in static fields, which its coroutines rewrite from WebAPI responses.
 * getGuardianInfo and getWeaponMaterialInfo send the crystal id that the production coroutines
 * stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using RS;

namespace RS
{
	public class Notification : ManagerBase<Notification>
	{
		/// <summary>
		/// Init resets this debug text and the coroutine appends to it, but each plugin callback
		/// overwrites it with only its latest event.
		/// </summary>
		public static string mDebugReceivedMessage = "text";
		/// <summary>
		/// Starts as the dummy id, but the service coroutine clears it to empty first. If
		/// registration times out it stays empty, because the timeout exits before the dummy
		/// fallback.
		/// </summary>
		private static string mRegistrationId = "DUMMY_GCM_REGISTRATION_ID";

		public static string RegistrationId { get { return mRegistrationId; } }

		// 初期化.
		public static void Init( MonoBehaviour mb )
		{
			mDebugReceivedMessage = "Notification init\n";
			Debug.Log("Notification init");

			// Callbacks are installed before the plugin is initialised and before the coroutine
			// waits on them, so a registration result arriving during the wait can set the flags.
			initCallback();
			UnityNotificationPlugin.Initialize();

			mb.StartCoroutine( initServiceCoroutine() );
		}
		public static string setLocalNotification( long _time, string _message, string _title, string _key )
		{
			// The four values joined by commas form the key that cancellation matches: (1000,
			// "Hi", "T", "k") gives "1000,Hi,T,k".
			String keyword = _time + "," + _message + "," + _title + "," + _key;
			UnityNotificationPlugin.SetLocalNotifications( keyword, _time, _message, _title, _key );
			Debug.Log("setLocalNotification:" + keyword );
			return keyword;
		}
		public static void cancelLocalNotification( long _time, string _message, string _title, string _key )
		{
			// Builds the same comma-joined key as setLocalNotification, so passing the same four
			// values cancels that notification.
			String keyword = _time + "," + _message + "," + _title + "," + _key;
			cancelLocalNotification( keyword );
		}
		public static void cancelLocalNotification( String _keyword )
		{
			UnityNotificationPlugin.CancelLocalNotifications( _keyword );
			Debug.Log("cancelLocalNotification" + _keyword );
		}
		public static void cancelLocalNotificationAll()
		{
			UnityNotificationPlugin.CancelLocalNotificationsAll();
		}
		/// <summary>Please call this every Update.</summary>
		public static void onUpdate()
		{
		}
		/// <summary>Please call this when pausing and canceling.</summary>
		public static void onApplicationPause( bool _flag )
		{
		}

		/// <summary>
		/// Set by the error, registered, unregistered and delete-messages callbacks, and polled by
		/// initServiceCoroutine to end its wait. The message callback leaves both flags untouched.
		/// </summary>
		private static bool mCallbackResistFlag;
		/// <summary>
		/// Read only after the wait ends: true means the callback that ended the wait was the error
		/// callback.
		/// </summary>
		private static bool mCallbackErrorFlag;
		/// <summary>Initialize callback of plug-in.</summary>
		private static void initCallback()
		{
			UnityNotificationPlugin.SetErrorCallback( delegate( string arg )
				{
					Debug.Log("Error!!! " + arg);
					mDebugReceivedMessage = "Error: "+arg;
					mCallbackResistFlag = true; mCallbackErrorFlag = true;
				});
			UnityNotificationPlugin.SetRegisteredCallback( delegate( string arg )
			{
					Debug.Log("Registered!!! " + arg);
					mDebugReceivedMessage = "Register: "+arg;
				// A successful registration stores the id here, so the later empty-id check in the
				// coroutine reports ok instead of falling back to the dummy.
				mRegistrationId = arg;
				mCallbackResistFlag = true; mCallbackErrorFlag = false;
			});
			UnityNotificationPlugin.SetMessageCallback( delegate( Dictionary<string, object> arg ) 
				{
					Debug.Log("Message!!!");
					mDebugReceivedMessage = "Message: "+Environment.NewLine;
					// Lists every key=value pair of the received payload, one per line.
					foreach(string key in arg.Keys){
						mDebugReceivedMessage += key + "=" + arg[key] + Environment.NewLine;
					}
				});
			UnityNotificationPlugin.SetUnregisteredCallback( delegate( string result )
				{
					Debug.Log("Unregistered!!! " + result);
					mDebugReceivedMessage = "Unregister: " + result;
					mCallbackResistFlag = true; mCallbackErrorFlag = false;			
				});
			UnityNotificationPlugin.SetDeleteMessagesCallback( delegate( int _count )
				{
					Debug.Log("DeleteMessages!!! " + _count );
					mDebugReceivedMessage = "DeleteMessages: " + _count;
					mCallbackResistFlag = true; mCallbackErrorFlag = false;
				});
		}
		/// <summary>Initialize plug-in(Coroutine).</summary>
		private static IEnumerator initServiceCoroutine()
		{
			PreCoroutine(null);

			mCallbackResistFlag = false; mCallbackErrorFlag = false;
			// Cleared so that any id seen after this point comes from the plugin in this run.
			mRegistrationId = string.Empty;
			// すでにIDを取得済みならば取得する.
			if( UnityNotificationPlugin.IsRegistered() )
			{
				mRegistrationId = UnityNotificationPlugin.GetRegistrationId();
			}
			else
			{
				mDebugReceivedMessage += "UnityNotificationPlugin.IsRegistered:false\n";
				Debug.Log("UnityNotificationPlugin.IsRegistered:false");

				// IDを取得する.
				mCallbackResistFlag = false;
				UnityNotificationPlugin.Register( new string[]{ "YOUR_GCM_SENDER_ID" });
				// コールバックを待つ（暫定.5秒経ったら強制で完了とする）.
				float time = Time.time;
				// Checks once per frame until a callback sets the flag or five seconds pass on
				// Time.time. A timeout still ends with mError false and mDone true, so callers see
				// it as a success.
				while( mCallbackResistFlag == false )
				{
					if( Time.time - time >= 5 ){
						mError = false; mDone = true; Debug.Log("UnityNotificationPlugin.Register:TimeOut"); yield break;
					}
					yield return null;
				}
				if( mCallbackErrorFlag )
				{
					// A registration failure ends the coroutine with mErrorCode 7 and mError set,
					// skipping the server step.
					mErrorCode = 7;
					mError = true; mDone = true;
					mDebugReceivedMessage += "UnityNotificationPlugin.Register:error["+mErrorCode+"]\n";
					Debug.Log("UnityNotificationPlugin.Register:error["+mErrorCode+"]");
					yield break;
				}
			}
			// An empty id is replaced by the dummy id so RegistrationId is not left empty after a
			// completed run.
			if(mRegistrationId == string.Empty){
				mRegistrationId = "DUMMY_GCM_REGISTRATION_ID";
				mDebugReceivedMessage += "UnityNotificationPlugin.Register:dummy["+mRegistrationId+"]\n";
				Debug.Log("UnityNotificationPlugin.Register:dummy["+mRegistrationId+"]");
			}
			else{
				mDebugReceivedMessage += "UnityNotificationPlugin.Register:ok["+mRegistrationId+"]\n";
				Debug.Log("UnityNotificationPlugin.Register:ok["+mRegistrationId+"]");
			}
			
			// サーバ登録.
			if( !UnityNotificationPlugin.IsRegisteredOnServer() )
			{
				mDebugReceivedMessage += "UnityNotificationPlugin.IsRegisteredOnServer:false\n";
				Debug.Log("UnityNotificationPlugin.IsRegisteredOnServer:false");
				// Only marks the plugin as registered on the server; no server request is made
				// here.
				UnityNotificationPlugin.SetRegisteredOnServer(true);						
			}
			UnityNotificationPlugin.SetRegisterOnServerLifespan( 345600000L );
			// Reached on the already-registered path and after a successful wait.
			mError = false; mDone = true;
		}
	}

	/// <summary>
	/// Reads the guardian fields from the dictionary passed in on each property access.
	/// skillListCnt gives how many entries skillList can be indexed over.
	/// </summary>
	public class GuardianInfo : JSONSupport
	{
		public GuardianInfo( Dictionary<string, object> _json ) { m_dict = _json; }

		public int bossNo { get { return getInt("bossNo"); } }
		public int attack { get { return getInt("attack"); } }
		public int hp { get { return getInt("hp"); } }
		public double speed { get { return getDouble("speed"); } }
		public int skillListCnt { get { return getInt("skillListCnt"); } }
		public GuardianSkill skillList( int _idx )
		{
			return new GuardianSkill( getListItem( "skillList", _idx ) );
		}
	}
	public class GuardianSkill : JSONSupport
	{
		public GuardianSkill( Dictionary<string, object> _json ) { m_dict = _json; }

		public int skillNo { get { return getInt("skillNo"); } }
	}
	/// <summary>
	/// Material list view: listCnt gives the entry count, and list(i) wraps entry i of the "list"
	/// key.
	/// </summary>
	public class WeaponMaterialInfo : JSONSupport
	{
		public WeaponMaterialInfo( Dictionary<string, object> _json ) { m_dict = _json; }

		public int listCnt { get { return getInt("listCnt"); } }
		public WeaponMaterialItem list( int i )
		{
			return new WeaponMaterialItem( getListItem( "list", i ) );
		}
	}
	public class WeaponMaterialItem : JSONSupport
	{
		public WeaponMaterialItem( Dictionary<string, object> _json ) { m_dict = _json; }

		public int weaponMaterialNo { get { return getInt("weaponMaterialNo"); } }
		public int cnt { get { return getInt("cnt"); } }
	}

	/// <summary>
	/// Holds plant level and production state in static fields. It is filled either from saved
	/// values through InitLvlup and InitProduct or from the responses of its own API coroutines.
	/// </summary>
	public class Plant : ManagerBase<Plant>
	{
		public static void InitLvlup( int _lvl, bool _isWait, long _endTime )
		{
			mLvl = _lvl; mWaitFlag = _isWait; mLvlupTime = _endTime;
		}
		public static void InitProduct( int _status, long _endTime, long _crystalId, int _type )
		{
			mProductStatus = _status; mProductTime = _endTime; mProductCrystal = _crystalId; mProductType = _type;
		}

		public static int getLevel(){ return mLvl; }
		public static long getLevelUpTime(){ return mLvlupTime; }
		public static bool isLevelUpWait(){ return mWaitFlag; }
		/// <summary>
		/// Compares the current time with the stored completion time: with mLvlupTime 1000, now 999
		/// gives false and now 1000 gives true. After skipLvlUp sets mLvlupTime to 0, any
		/// non-negative now gives true.
		/// </summary>
		public static bool isLevelUpComplete(){
			long now = Common.GetUnixTimeNow();
			if( now >= mLvlupTime ) return true;
			return false;
		}
		
		public static long getProductTime(){ return mProductTime; }
		public static long getProductCrystal(){ return mProductCrystal; }
		public static int getProductType(){ return mProductType; }
		public static int getProductStatus(){ return mProductStatus; }
		/// <summary>
		/// Same rule as isLevelUpComplete, applied to the production end time.
		/// </summary>
		public static bool isProductComplete(){
			long now = Common.GetUnixTimeNow();
			if( now >= mProductTime ) return true;
			return false;
		}

		
		/// <summary>
		/// 守護獣情報
		/// </summary>
		public static GuardianInfo getGuardianInfoResult(){ return new GuardianInfo(SelvaTec.WebAPI.ResponseData); }
		/// <summary>
		/// 武器素材情報
		/// </summary>
		public static WeaponMaterialInfo getWeaponMaterialInfoResult(){ return new WeaponMaterialInfo(SelvaTec.WebAPI.ResponseData); }
		
		/// <summary>
		/// 惑星展開：レベル進化開始
		/// </summary>
		public static void startLvlUp( MonoBehaviour _mb )
		{
			_mb.StartCoroutine( startLvlUpCoroutine(_mb) );
		}
		public static void skipLvlUp( MonoBehaviour _mb )
		{
			_mb.StartCoroutine( skipLvlUpCoroutine(_mb) );
		}
		public static void startProduct( MonoBehaviour _mb, int _idx, int _product, int _type )
		{
			_mb.StartCoroutine( startProductCoroutine(_mb, _idx, _product, _type) );
		}
		public static void skipProduct( MonoBehaviour _mb )
		{
			_mb.StartCoroutine( skipProductCoroutine(_mb) );
		}
		public static void getGuardianInfo( MonoBehaviour _mb )
		{
			_mb.StartCoroutine( getGuardianInfoCoroutine(_mb) );
		}
		public static void getWeaponMaterialInfo( MonoBehaviour _mb )
		{
			_mb.StartCoroutine( getWeaponMaterialInfoCoroutine(_mb) );
		}

		/// <summary>
		/// Static state shared by all callers. Each coroutine's PostCoroutine action rewrites part
		/// of it from the response.
		/// </summary>
		static int mLvl;
		static bool mWaitFlag;
		static long mLvlupTime = 0;
		static int mProductStatus;
		static long mProductTime;
		static long mProductCrystal;
		static int mProductType;

		/// <summary>
		/// lvlup api
		/// </summary>
		static IEnumerator startLvlUpCoroutine( MonoBehaviour _mb )
		{
			PreCoroutine(null);

			// Each coroutine sends one request, then yields one frame at a time until WebAPI
			// reports it is done, before handing its state update to PostCoroutine.
			SelvaTec.WebAPI.startLvlUpPlant(_mb);
			while( !SelvaTec.WebAPI.isDone() )	yield return null;

			PostCoroutine(() =>
			{
				// Keeps the server's completion time so isLevelUpComplete can compare against it
				// later.
				mLvlupTime = SelvaTec.WebAPI.getResponseKeyLong("compTime");
				mWaitFlag = true;
			},null);
		}	
		static IEnumerator skipLvlUpCoroutine( MonoBehaviour _mb )
		{
			PreCoroutine(null);

			SelvaTec.WebAPI.skipLvlUpPlant(_mb);
			while( !SelvaTec.WebAPI.isDone() )	yield return null;

			PostCoroutine(() =>
			{
				mLvlupTime = 0;
				// Skipping clears the wait and the completion time, and takes the new level from
				// the response.
				mLvl = SelvaTec.WebAPI.getResponseKeyInt("lvl");
				mWaitFlag = false;
			},null);
			mDone = true;
		}	
		/// <summary>
		/// product api
		/// </summary>
		static IEnumerator startProductCoroutine( MonoBehaviour _mb, int _idx, int _product, int _type )
		{
			PreCoroutine(null);

			SelvaTec.WebAPI.startProduct(_mb, _idx, _product, _type);
			while( !SelvaTec.WebAPI.isDone() )	yield return null;

			PostCoroutine(() =>
			{
				mProductTime = SelvaTec.WebAPI.getResponseKeyLong("compTime");
				mProductCrystal = SelvaTec.WebAPI.getResponseKeyLong("uCrystalIdx");
				// The type comes from the caller's argument, not from the response. A started
				// production has status 1.
				mProductType = _type;
				mProductStatus = 1;
			},null);
		}	
		static IEnumerator skipProductCoroutine( MonoBehaviour _mb )
		{
			PreCoroutine(null);

			SelvaTec.WebAPI.skipProduct(_mb);
			while( !SelvaTec.WebAPI.isDone() )	yield return null;

			PostCoroutine(() =>
			{
				mProductTime = 0;
				mProductCrystal = SelvaTec.WebAPI.getResponseKeyLong("uCrystalIdx");
				// A skipped production takes its crystal and type from the response and has status
				// 2.
				mProductType = SelvaTec.WebAPI.getResponseKeyInt("productType");
				mProductStatus = 2;
			},null);
		}	
		static IEnumerator getGuardianInfoCoroutine( MonoBehaviour _mb )
		{
			PreCoroutine(null);

			// Sends the crystal id stored by InitProduct or by a production coroutine, so one of
			// those must have run first.
			SelvaTec.WebAPI.getGuardianInfo( _mb, mProductCrystal);
			while( !SelvaTec.WebAPI.isDone() )	yield return null;

			PostCoroutine(null,null);
		}	
		static IEnumerator getWeaponMaterialInfoCoroutine( MonoBehaviour _mb )
		{
			PreCoroutine(null);

			SelvaTec.WebAPI.getWeaponMaterialInfo( _mb, mProductCrystal );
			while( !SelvaTec.WebAPI.isDone() )	yield return null;

			PostCoroutine(null,null);
		}	

	}

	public class Protect : ManagerBase<Protect>
	{
		public static void toggle( MonoBehaviour _mb, int _idx, long _pvpid )
		{
			// Starts the request and returns at once; callers find out it has finished through the
			// ManagerBase state.
			_mb.StartCoroutine( protectCoroutine( _mb, _idx, _pvpid ) );
		}
		static IEnumerator protectCoroutine( MonoBehaviour _mb, int _idx, long _pvpId )
		{
			PreCoroutine(null);

			SelvaTec.WebAPI.protect( _mb, _idx, _pvpId );
			while( !SelvaTec.WebAPI.isDone() )	yield return null;

			PostCoroutine(null,null);
		}
	}

	/// <summary>
	/// Dictionary-backed view of one PvP opponent. Each Cnt property gives the number of entries
	/// its matching indexed accessor can read.
	/// </summary>
	public class MachtPvPPlayer : JSONSupport
	{
		public MachtPvPPlayer( Dictionary<string, object> _json ) { m_dict = _json; }
		public long pvpId { get { return getLong("pvpId"); } }
		public int limitTime { get { return getInt("limitTime"); } }
		public int publicUserId { get { return getInt("publicUserId"); } }
		public string userName { get { return getString("userName"); } }
		public int rank { get { return getInt("rank"); } }
		public long lastPlayDate { get { return getLong("lastPlayDate"); } }
		public int defenseLvl { get { return getInt("defenseLvl"); } }
		public int waveListCnt { get { return getInt("waveListCnt"); } }
		public PvPWaveListItem waveList( int i )
		{
			return new PvPWaveListItem( getListItem( "waveList", i ) );
		}
		public int guardianBossNo { get { return getInt("guardianBossNo"); } }
		public int guardianAttack { get { return getInt("guardianAttack"); } }
		public int guardianHp { get { return getInt("guardianHp"); } }
		public double guardianSpeed { get { return getDouble("guardianSpeed"); } }
		public int guardianSkillListCnt { get { return getInt("guardianSkillListCnt"); } }
		public PvPGuardianSkillListItem guardianSkillList( int i )
		{
			return new PvPGuardianSkillListItem( getListItem( "guardianSkillList", i ) );
		}
		public int vsMedal { get { return getInt("vsMedal"); } }
		public int ranking { get { return getInt("ranking"); } }
		public int rankingSelf { get { return getInt("rankingSelf"); } }
		public int planProductListCnt { get { return getInt("planProductListCnt"); } }
		public PvPPlanProductListItem planProductList( int i )
		{
			return new PvPPlanProductListItem( getListItem( "planProductList", i ) );
		}
	}
}
