/*
 * Runs login and account requests against WebAPI as Unity coroutines and keeps the results in
 * static fields that are read through static accessors. Each public method starts a coroutine on
 * the given MonoBehaviour. That coroutine issues WebAPI requests, polls WebAPI.isDone once per
 * frame, and then passes the response to PreCoroutine, NextCoroutine or PostCoroutine from
 * ManagerBase. Login sets WebAPI._UUID, SharedSecurityKey and _AccessToken, and reports its
 * outcome through mDone, mError and mErrorCode. m_strTransferUrl holds the URL from the latest
 * bridge or transfer call and is read through getResponse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RS.SelvaTec;


namespace RS {
	public class User : ManagerBase<User> {

		//##########################################################################
		//							を引き継ぐ際のurl
		static string	m_strTransferUrl;
		/// <summary>
		/// Login resets this flag to false. Only the returning-user branch of LoginCoroutine fills
		/// it and the fields below from the access-token response.
		/// </summary>
		static bool 	m_isBRIDGEReg	= false;
		static bool 	m_isSetUserName	= false;
		static bool		m_isTurnGacha	= false;
		static bool 	m_isSetHomeTownAre = false;
		static bool 	m_isSetLivingArea = false;
		static bool 	m_isMakeUserInit = false;
		static string	m_userName		= null;
		static int		m_gachaTroopsNo	= 0;
		static int		m_homeTownAreaNo= 0;
		static int		m_livingAreaNo	= 0;


		public static bool isBRIDGEReg() {
			return m_isBRIDGEReg;
		}

		public static bool isSetUserName() {
			return m_isSetUserName;
		}

		public static bool isTurnGacha() {
			return m_isTurnGacha;
		}

		public static bool isSetHomeTownAre() {
			return m_isSetHomeTownAre;
		}

		public static bool isSetLivingArea() {
			return m_isSetLivingArea;
		}

		public static bool isMakeUserInit() {
			return m_isMakeUserInit;
		}

		public static string UserName() {
			return m_userName;
		}

		public static int GachaTroopsNo() {
			return m_gachaTroopsNo;
		}

		public static int HomeTownAreaNo() {
			return m_homeTownAreaNo;
		}

		public static int LivingTownAreaNo() {
			return m_livingAreaNo;
		}

 
		/// <summary>
		/// Returns at once. The results appear in the static fields after the coroutine sets mDone.
		/// </summary>
		public static void Login(MonoBehaviour org) {
			org.StartCoroutine(LoginCoroutine(org));
		}

		public static void getBridgeRegsterUrl(MonoBehaviour org) {
			org.StartCoroutine(BridgeRegsterCoroutine(org));
		}

		public static void getUserTransferUrl(MonoBehaviour org) {
			org.StartCoroutine(UserTransferCoroutine(org));
		}

		public static void setName(MonoBehaviour org, string strUserName) {
			// The type code is 1 for the name, 2 for the home town, 3 for the living area and 4
			// for all three. Unused arguments are sent as an empty string or 0.
			org.StartCoroutine(SetProfileCoroutine(org, 1, strUserName, 0, 0));
		}

		public static void setHomeTown(MonoBehaviour org, int iHomeTownAreaNo) {
			org.StartCoroutine(SetProfileCoroutine(org, 2, string.Empty, iHomeTownAreaNo ,0));
		}

		public static void setlivingArea(MonoBehaviour org, int iLivingAreaNo) {
			org.StartCoroutine(SetProfileCoroutine(org, 3, string.Empty, 0, iLivingAreaNo));
		}

		public static void setProfile(MonoBehaviour org, string strUserName, int iHomeTownAreno, int iLivingAreaNo) {
			org.StartCoroutine(SetProfileCoroutine(org, 4, strUserName, iHomeTownAreno, iLivingAreaNo));
		}

		public static void setTutorialStep(MonoBehaviour org, int step) {
			org.StartCoroutine(SetTutorialStepCoroutine(org, step));
		}

		public static void makeUserInit(MonoBehaviour org) {
			org.StartCoroutine(MakeUserInitCoroutine(org));
		}

		static IEnumerator LoginCoroutine(MonoBehaviour org) {
			string strUUID			= Save.getUUID();
			string strNativeToken	= string.Empty;
			string strNativeSessionId	= string.Empty;
			string strSharedSecurityKey = string.Empty;

			// These are reset first so an error left by an earlier call is not reported for this
			// login.
			mDone		= false;
			mError		= false;
			mErrorCode	= 0;

			m_strTransferUrl = string.Empty;
			m_isBRIDGEReg = false;

			PreCoroutine();

			// An empty saved UUID marks a first launch. This check starts the UUID request, and
			// the check below waits for it.
			if (strUUID == string.Empty) {
				//初回起動時
				WebAPI.getUUID(org);
			}
			if (strUUID == string.Empty) {
				while (WebAPI.isDone() == false) yield return null;
				NextCoroutine(()=> {
						strUUID = WebAPI.getResponseKeyString("uuid"); 
						strNativeToken = WebAPI.getResponseKeyString("nativeToken");

						WebAPI._UUID = strUUID;
						Debug.Log("getUUID:ok");
						},
						()=> {
						Debug.Log("getUUID:error" + getErrorCode());
						Debug.Log(WebAPI.Message);
						Debug.Log(WebAPI.ResponseData);

						});				
				// After NextCoroutine, the coroutine checks for an error itself and stops early.
				// mDone is set so the caller still sees the login finish.
				if (WebAPI.isError() == true) {
					mError = true;
					mErrorCode = WebAPI.getErrorCode();
					mDone = true;
					yield break;
				}

				WebAPI.getNativeSessionID(org, strUUID, strNativeToken);
				while (WebAPI.isDone() == false) yield return null;

				if (WebAPI.isError() == true) {
					Debug.Log("getNativeSessionID:error");
					mError = true;
					// A fixed code 5 is reported here instead of WebAPI's own error code.
					mErrorCode = 5;
					mDone = true;
					yield break;
				}
				strNativeSessionId	= WebAPI.getResponseKeyString("nativeSessionId");
				strSharedSecurityKey	=WebAPI.getResponseKeyString("sharedSecurityKey");
				WebAPI.SharedSecurityKey = strSharedSecurityKey;

				Debug.Log("getNativeSessionID:ok");
				string strNotificationSts = Notification.RegistrationId;
				WebAPI.makeUserAcnt(org, strNativeSessionId, strNotificationSts);
				while (WebAPI.isDone() == false) yield return null;

				NextCoroutine(()=> {
						WebAPI._AccessToken = WebAPI.getResponseKeyString("accessToken"); 
						Debug.Log("makeUserAcnt:ok");
						},
						()=> {
						Debug.Log("makeUserAcnt:error" + WebAPI.getErrorCode());
						});				
				if (WebAPI.isError() == true) {
					mError = true;
					mErrorCode = WebAPI.getErrorCode();
					mDone = true;
					yield break;
				}
				// The UUID is saved only after the account is created. A first launch that fails
				// partway therefore starts over from an empty UUID next time.
				Save.setUUID(strUUID);
			} else {
				// Returning user: a native token is requested for the saved UUID, then a session,
				// then an access token.
				WebAPI._UUID = strUUID;
				WebAPI.getNativeToken(org);
				while (WebAPI.isDone() == false) yield return null;
				NextCoroutine(()=> {
						strNativeToken = WebAPI.getResponseKeyString("nativeToken"); 
						}, 
						()=> {
							Debug.Log("getNativeToken");
							}
						);
				if (WebAPI.isError() == true) {
					mError = true;
					mErrorCode = WebAPI.getErrorCode();
					mDone = true;
					yield break;
				}
				WebAPI.getNativeSessionID(org, strUUID, strNativeToken);
				while (WebAPI.isDone() == false) yield return null;

				if (WebAPI.isError() == true) {
					mError = true;
					mErrorCode = WebAPI.getErrorCode();
					Debug.Log("getNativeSessionID:error");
					mDone = true;
					yield break;
				}
				strNativeSessionId	= WebAPI.getResponseKeyString("nativeSessionId");
				strSharedSecurityKey	=WebAPI.getResponseKeyString("sharedSecurityKey");
				WebAPI.SharedSecurityKey = strSharedSecurityKey;

				Debug.Log("getNativeSessionID:ok");
				string strNotificationSts = Notification.RegistrationId;
				WebAPI.getAccessToken(org, strNativeSessionId , strNotificationSts);
				while (WebAPI.isDone() == false) yield return null;

				// The access-token response also carries the account state flags and profile
				// values that the accessors above expose.
				NextCoroutine(()=> {
						WebAPI._AccessToken	= WebAPI.getResponseKeyString("accessToken"); 
						m_isBRIDGEReg 	= WebAPI.getResponseKeyBool("isBRIDGEReg");
						m_isSetUserName = WebAPI.getResponseKeyBool("isSetUserName");
						m_isTurnGacha	= WebAPI.getResponseKeyBool("isTurnGacha");
						m_isSetHomeTownAre = WebAPI.getResponseKeyBool("isSetHomeTownArea"); 
						m_isSetLivingArea	= WebAPI.getResponseKeyBool("isSetLivingArea");
						m_isMakeUserInit = WebAPI.getResponseKeyBool("isMakeUserInit");
						m_userName		= WebAPI.getResponseKeyString("userName");
						m_gachaTroopsNo = WebAPI.getResponseKeyInt("gachaTroopsNo");
						m_homeTownAreaNo = WebAPI.getResponseKeyInt("homeTownAreaNo");
						m_livingAreaNo	= WebAPI.getResponseKeyInt("livingAreaNo");
						},
						()=> {	
						// On error code 110502, both the saved and the in-memory UUID are cleared,
						// so the next Login takes the first-launch branch.
						if (WebAPI.getErrorCode() == 110502) {
							Save.clrUUID();//次回はUUIDを送らずに新規登録
							WebAPI._UUID = string.Empty;
						}
						mError = true;
						mErrorCode = WebAPI.getErrorCode();
						});
			}

			// Reached after success in either branch and also after the error lambda above. In the
			// error case, mError and mErrorCode keep the values that lambda set.
			mDone = true;
		}
		
		static IEnumerator BridgeRegsterCoroutine(MonoBehaviour org) {

			PreCoroutine();
			WebAPI.getBridgeRegInfo(org);
			while (WebAPI.isDone() == false) yield return null;

			PostCoroutine(()=> {
					string strUrl = WebAPI.getResponseKeyString("bridgeRegUrl");
					// The {UUID} placeholder in the returned URL is replaced with the current
					// WebAPI._UUID.
					strUrl = strUrl.Replace("{UUID}", WebAPI._UUID);
					m_strTransferUrl = strUrl;
			}, null
			);
		}
		
		static IEnumerator UserTransferCoroutine(MonoBehaviour org) {
			PreCoroutine();
			WebAPI.getTransferInfo(org);
			while (WebAPI.isDone() == false) yield return null;
			PostCoroutine (()=> {			
				string	strUuId = WebAPI.getResponseKeyString("uuid");
				string	strUrl = WebAPI.getResponseKeyString("bridgeTransferUrl");
				// The UUID from the transfer response replaces both the saved and the in-memory
				// UUID, so the next Login continues as that account.
				Save.setUUID(strUuId);
				WebAPI._UUID = strUuId;
				m_strTransferUrl = strUrl;
			});
		}

		//-------------------------------------------------------

		//--------------------------------------------------------
		static IEnumerator SetProfileCoroutine(MonoBehaviour org, int type, string strUserName, int iHomeTownAreaNo, int iLivingAreaNo) 
		{
			PreCoroutine();
			// The type code and all three values are forwarded to WebAPI unchanged.
			WebAPI.setUserProfile(org, type, strUserName, iHomeTownAreaNo, iLivingAreaNo);
			while (WebAPI.isDone() == false) yield return null;
			PostCoroutine();
		}

		static IEnumerator SetTutorialStepCoroutine(MonoBehaviour org, int step) 
		{
			PreCoroutine();
			WebAPI.setTutorialStep(org, step);
			while (WebAPI.isDone() == false) yield return null;
			PostCoroutine();
		}
		//--------------------------------------------------------
		static IEnumerator MakeUserInitCoroutine(MonoBehaviour org) 
		{
			PreCoroutine();
			WebAPI.makeUserInit(org);
			while (WebAPI.isDone() == false) yield return null;
			PostCoroutine();
		}


		//-------------------------------------
		public static string getResponse() {
			// Returns an empty string after Login until a bridge or transfer call stores a URL.
			return m_strTransferUrl;
		}

	}
	
}
