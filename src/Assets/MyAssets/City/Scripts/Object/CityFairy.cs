/*
 * Shows a clickable fairy whose state and bonus handling live in a CityNpcBonus component that
 * ChildInit adds. Type mirrors that component's state, and clicks open its window only while the
 * state is None. The component's events are forwarded to CityNpcManager to start or stop the
 * fairy's disappearance.
 */
using UnityEngine;
using System.Linq;

// NPCの真ん中で表示される、妖精.
public class CityFairy : CityCharButton
{
    // 条件が変わる毎に表示を変更する為、条件の数だけPrefabを用意している.
    const string EFFECT_NAME = "E_TM_Fairy";
    const string MODEL = "CityFairy";

    private CityNpcBonus fairyObject;
    public CityNpcBonus.NpcStat Type
    {
        get
        {
            return (fairyObject != null) ? fairyObject._BonusNpcStat : CityNpcBonus.NpcStat.None;
        }
        set
        {
            // AppearNo is set even before ChildInit has added the bonus component. Setting None
            // also fetches the current fairy bonus from CityNpcManager and hands it to the
            // component.
            AppearNo = (int)value;
            if (fairyObject != null)
            {
                fairyObject._BonusNpcStat = value;
                if (value == CityNpcBonus.NpcStat.None)
                {
                    // 妖精の種別に応じた効果が登録されているか調べ、
                    Share.BonusNpcData bonus = SingletonMonoBehaviour<CityNpcManager>.Instance.GetCurrentBonus(Share.BONUS_NPC_TYPE.FAIRY);
                    // 登録されていれば表示する
                    fairyObject.SetBonus(bonus);
                }
            }
        }
    }

	public override Vector3 Position
	{
		get
		{
			if( _CachedTransform == null  )
			{
				_CachedTransform = transform; //配置物を自分に
			}
			Transform trans = _CachedTransform;
			Vector3 pos = trans.position;
			// The reported point is one unit above the object's origin, and the transform is
			// cached on first read.
			pos.y +=  1.0f;
			return pos;
		}
	}

    public static CityFairy CreateInstance(GameObject parent)
    {
        GameObject fairy = CreateObject(MODEL, parent);
        if (fairy)
        {
            CityFairy com = fairy.AddComponent<CityFairy>();
            return com;
        }
        return null;
    }

    public override string[] GetPrefabPaths()
    {
        CityNpcBonus.NpcStat[] types = ShareUtils.GetEnumValues<CityNpcBonus.NpcStat>();
        // There is one effect per non-negative state, numbered from 01; for example, state value 0
        // gives Maps/Effects/E_TM_Fairy01.
        return types.Where(type => (int)type >= 0)
            .Select(type => "Maps/Effects/E_TM_Fairy" + string.Format("{0:D2}", ((int)type + 1)))
            .ToArray();
    }

    public override void ChildInit()
    {
        base.ChildInit();

        // 初期化
        fairyObject = this.gameObject.AddComponent<CityNpcBonus>();
        fairyObject.Init();

		fairyObject.BonusAppealEvt += delegate {    // 宣伝用の妖精だったら、
			SingletonMonoBehaviour<CityNpcManager>.Instance.StopFairyDisAppear();
		};

        // ウィンドウを開く
        fairyObject.ShowWindowEvt += delegate
        {
            // Opening the window moves the state to Pleased, after which ShowWindow and TimeUp no
            // longer act.
            Type = CityNpcBonus.NpcStat.Pleased;
        };
        fairyObject.GetBonusEvt += delegate
        {
            // Claiming the bonus starts disappearance with false, while expiry passes true.
            SingletonMonoBehaviour<CityNpcManager>.Instance.StartFairyDisAppear(false);
        };

        // 期限が切れたら
        fairyObject.TimeUpEvt += delegate
        {
            SingletonMonoBehaviour<CityNpcManager>.Instance.StartFairyDisAppear(true);
        };
        fairyObject.onChlickBallon = this.ButtonChildClick;
    }

    public override void ButtonChildClick()
    {
		// テストコマンドのガン無視.
		if(isPreview && CharMode == CityMain.DEVELOP_TOWN_MODE.NPC_TEST)
		{
			// Clicks are ignored while previewing in NPC test mode.
			return;
		}
        ShowWindow();
    }

    // ウィンドウを開く
    void ShowWindow()
    {
        switch (Type)
        {
            case CityNpcBonus.NpcStat.None:
                {
                    fairyObject.ShowWindow();
                }
                break;
        }
    }

    // 時間切れ
    public void TimeUp()
    {
        switch (Type)
        {
            case CityNpcBonus.NpcStat.None:
                {
                    fairyObject.TimeUp();
                }
                break;
        }
    }
    public bool EnableNpcBonus{get;set;}
}
