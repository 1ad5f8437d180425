/*
 * Test driver for the town screen. It caps the frame rate at 30, starts city sound, and fills the
 * town GUI with sample user and quest text. It turns a short single-finger tap that starts off the
 * GUI layer into a click on the 3D building whose object name it hits, and its button handlers
 * only log.
 */
using UnityEngine;
using Share;

public class GUI_TownB_SampleScript : MonoBehaviour
{
	#region Variable
	[SerializeField]
	private bool isGetEvent = false;

	[SerializeField]
	private Camera buildCamera;

	[SerializeField]
	private GUI_TownB_Properties guiTown;

	[SerializeField]
	private bool isConsolLog;


	private float tapTime;
	private bool isBuildHit;
    
    #endregion


    #region UnityStart
    void Awake()
	{
        Application.targetFrameRate = 30;
        if (SoundPlayer.Instance != null)
        {
            SoundPlayer.Instance.Init(SoundPlayer.VOLUME_TYPE.CITY);
        }
    }
	void Start()
	{
		guiTown.topInfo_userName = "テストユーザー";
		guiTown.questInfo_questType = Share.QUEST_TYPE.NORMAL;
		guiTown.questInfo_questID = 0;
		guiTown.questInfo_questName = 
			new string[] 
			{
				"新クラス[FF0000]「侍」[-]のヒーロー「土方歳三」が登場",
				"ヒーロー「[00FF00]カグツチ[-]」などが手に入るイベントを実施",
				"飛び加藤の異名を持つ忍者「加藤段蔵」現る",
				"服部半蔵が出現するイベントを4月27日まで開催",
				"レア度★5のドラゴン5体が本日登場",
			};
	}
	#endregion

	#region Update
	void Update()
	{
			TapUpdate();
	}

	//タップ時の呼び出し処理
	void TapUpdate()
    {
        // Frames with more than one touch are ignored entirely, including their Began and Ended
        // phases.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];
            
            if(touch.phase == TouchPhase.Began)
            {
                OnBeganTouch(touch.position);
            }
            if(touch.phase == TouchPhase.Moved)
            {
                OnMoveTouch(touch.position);
            }
            if(touch.phase == TouchPhase.Ended)
            {
                OnEndTouch(touch.position);
            }
        }
    }
    //タップし始めたとき
    void OnBeganTouch(Vector2 tapPos)
    {
		// isBuildHit is true only when a ray from the build camera finds no GUI-layer collider
		// within 100 units.
		tapTime = 0;
		//Raycast to CollisionCheck
		//ヒットしなかったとき
		isBuildHit = !Physics.Raycast (buildCamera.ScreenPointToRay(tapPos), 100, 
			1 << LayerMask.NameToLayer ("GUI")); //GUI Layerにhitしなかったとのみtrue
    }
    //スワイプしているとき
    void OnMoveTouch(Vector2 tapPos)
    {
		// Time accumulates only on frames where the finger moves, so a tap held still keeps
		// tapTime at 0 and always counts as short.
		tapTime += Time.deltaTime;

		//何かに接触しているか確認
		if (!isBuildHit)
			return;
    }
    //タップし終わったとき
    void OnEndTouch(Vector2 tapPos)
    {
		//ここで処理するとこ全部抜けるとタップで変な動作になる
		if (!SingletonMonoBehaviour <GUI_TownB_Properties>.Instance.isProcess)
			return;

		// When isProcess is false the method returns before this point, so isBuildHit keeps its
		// value until the next Began touch overwrites it.
		if(isBuildHit && tapTime < 0.2f)
        {
			RaycastHit hit;
			// This second ray uses the main camera with unlimited range, and hits on objects with
			// names other than the four listed do nothing.
			if(Physics.Raycast(Camera.main.ScreenPointToRay(tapPos), out hit, Mathf.Infinity))
            {               
                var hitName = hit.collider.gameObject.name;
                switch (hitName)
                {
                     case "Castle3D": {guiTown.OnClickBackground3D(FACTORY_TYPE.KING_CASTLE); }; break;
                 case "Barracks3D": {guiTown.OnClickBackground3D(FACTORY_TYPE.BARRACKS  ); }; break;
                     case "Factory3D": {guiTown.OnClickBackground3D(FACTORY_TYPE.PLANT ); }; break;
                 case "Defense3D": {guiTown.OnClickBackground3D(FACTORY_TYPE.DEFENSE   ); }; break;
                }
            }
		}
        isBuildHit = false;
    }
	#endregion

	#region button UI event
	/// <summary>
	/// クエストボタン
	/// </summary>
	public void OnClickQuestButton()
	{
		Debug.Log ("クエストボタン押下");
	}
	/// <summary>
	/// クエストバトル開始確認ボタ	ン
	/// </summary>
	public void OnClickQuestBattleStartConfirmButton()
	{
		Debug.Log ("クエストバトル開始確認ボタン押下");
	}
	/// <summary>
	/// 対人バトル開始確認ボタ	ン
	/// </summary>
	public void OnClickVersusBattleStartConfirmButton()
	{
		Debug.Log ("対人バトル開始確認ボタン押下");
	}
	#endregion
}
