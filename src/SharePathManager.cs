using UnityEngine;
using Ionic.Zlib;

public class SharePathManager
{
    private static SharePathManager _instance;
    private bool _isDebug;

    private SharePathManager ()
    {
        this.Awake ();
    }

    // プロパティ
    /**_proc_doc_
	 * @brief   実体を返す
	 * @date    2012/09/15
	 * @return  static
	 * @note
	 */
    public static SharePathManager instance {
        get {
            
            // 空だったら新規作成
            if (_instance == null) {
                _instance = new SharePathManager ();
            }
            
            return _instance;
        }
    }

    /**_proc_doc_
	 * @fn Awake
	 * @brief   初期化
	 * @date    2012/09/12
	 * @return  なし
	 * @note
	 */
    private void Awake ()
    {
    }
	
    // プロパティ.
    // デバックモードフラグ
    public bool SetDebugMode {
        set {
            this._isDebug = value;
        }

        get {
            return _isDebug;
        }
    }

    /**_proc_doc_
	 * @fn BasePath
	 * @brief   ルートデータパスを返す
	 * @date    2012/10/2
	 * @return  ルートデータパス
	 * @note    サーバーと合わせるため必要になるディレクトリ
	 */
    public string BasePath {
        get {
            return Application.persistentDataPath;
        }
    }
		
    // アセットバンドルルートパス取得
    public string AssetBundleRootPath {
        get {
        
            string path;
        
            if (SetDebugMode) {
                path = string.Empty;

            } else {
                path = "file://";
            }
        
            if (SetDebugMode) { 
                // デバッグモード
                path += Application.streamingAssetsPath + "/AssetBundle/";
            } else { 
                // 通常
                path += BasePath + "/AssetBundle/";
            }

            #if UNITY_IPHONE
			path += "iPhone/";
			#elif UNITY_ANDROID
            path += "android/";
            #endif
            return path;
        }
    }
		
    // 指定パスを返す
    public string GetTroopsIconPath ()
    {
        return AssetBundleRootPath + "TroopsIcon/";
    }
		
    // 指定パスを返す
    public string GetTroopsImgPath ()
    {
        return AssetBundleRootPath + "TroopsImages/";
    }
		
    // 指定パスを返す
    public string GetGachaBannerPath ()
    {
        return AssetBundleRootPath + "GachaBannerImages/";
    }
    
    // 指定パスを返す
    public string GetPvpBannerPath ()
    {
        return AssetBundleRootPath + "VsBannerImages/";
    }
    
    // ゲームデータパス取得
    public string GetGameDataPath ()
    {
        return AssetBundleRootPath + "GameData/";
    }
		
    // HTMLデータパス取得
    public string GetHTMLAssetPath ()
    {
        return AssetBundleRootPath + "HTML/";
    }
		
    // HTMLデータパス取得
    public string GetHTMLFilePath ()
    {
        return BasePath + "/HTML/";
    }
		
    // 一時キャッシュパス取得
    public string GetMBoxPath ()
    {
        return Application.temporaryCachePath + "/";
    }
}
