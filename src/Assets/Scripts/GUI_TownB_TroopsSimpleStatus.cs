/*
 * Shows a compact troop status panel: a cloned unit box plus labels for level, special gauge,
 * defense and speed. init must run before either setter, because it creates the simpleView child
 * that both use. setTroopsData shows a troop's current state with the detailed level line.
 * setEvolutionTroopsInfo shows the level-1 data of a TroopsInformation with a gauge count from the
 * caller and the plain level line. Both finish in setTroopsParameter, which fills the labels.
 */
using UnityEngine;
using evrovel.unity;
using Share;

/// <summary>
/// 町内B 簡易部隊ステータス情報.
/// </summary>
public partial class GUI_TownB_TroopsSimpleStatus : MonoBehaviour {
    /// <summary>
    /// 値なしの文字色.
    /// </summary>
    private static readonly Color LabelColor_No_Value = new Color32(0x50, 0x40, 0x1f, 0xff);

    /// <summary>
    /// Despite its name, this label receives the level text built in setTroopsParameter, not an
    /// attack value.
    /// </summary>
    [SerializeField] UILabel _stateLabel_Atk;
    [SerializeField] UILabel _stateLabel_GageCount;
    [SerializeField] UILabel _stateLabel_Def;
    [SerializeField] UILabel _stateLabel_Speed;

    /// <summary>
    /// No Value色.
    /// </summary>
    private Color noValueColor;


    /// <summary>
    /// 表示ユニット情報.
    /// </summary>
    public GUI_TownB_UnitSimpleView simpleView { get; private set; }

    /// <summary>
    /// 新ステータスログか.
    /// 進化情報があれば新.
    /// </summary>
    public bool isNewStatus { get; private set; }

    /// <summary>
    /// 情報を更新する.
    /// </summary>
    public void setTroopsData( TroopsData data ) {
        // Reset here because only setEvolutionTroopsInfo can set the flag to true.
        isNewStatus = false;

        simpleView.setDataFromTroopsInfo( data );

		setTroopsParameter (data , data.TownSortieGauge , true );
    }

    /// <summary>
    /// 部隊情報から部隊Lv1の情報を生成する.
    /// </summary>
    public void setEvolutionTroopsInfo(TroopsInformation info, int currentGage) {

        var data = info.ParamInfo.GetTroopsLevel1Data();
        // 新しい情報であれば
        bool isNew = ShareFlagDB.instance.IsNewTroopsInfo( data.No );

        // The flag comes from the level-1 data's No, not from the troop instance.
        isNewStatus = isNew;

        // 進化情報を使って描写する.
        simpleView.setTroopsData(data, isNewStatus);

		setTroopsParameter (data , currentGage , false );
    }

    /// <summary>
    /// UIを伴う初期化を行う.
    /// </summary>
    public void init( GUI_TownB_UnitSimpleView view ) {
        // 部隊情報ボックスを作る.
        GameObject o = NGUITools.AddChild(gameObject, view.gameObject);
        simpleView = o.GetComponent<GUI_TownB_UnitSimpleView>();
        simpleView.name = view.name;

        simpleView.addDepth(10);
        simpleView.addButtonComponent();
    }

    private void Awake() {
        // Copies the static color so setTroopsParameter can prefix the level text with it.
        noValueColor = LabelColor_No_Value;
    }
    private void Start() {
    }

    private void Update() {
    }

	private void setTroopsParameter( TroopsData data , int currentGage , bool is_detail ) {
		
		_stateLabel_Atk.color = Color.white;

		string cost_color16 = Utils.UILabelColorText((Color32)noValueColor);

		// 部隊レベル.
		if( is_detail ) {
			string inc_color16 = Utils.UILabelColorText((Color32)TroopsData.INCREASE_ATK_COLOR);

			string cost_str = cost_color16;
			if (data.IsLevelMax) {
				// 赤
				cost_str += "[FF0000]{0}[-]";
			} else {
				// 上がっていたら.
				if( data.CanExceedLimit ) {
					cost_str += inc_color16 + "{0}[-]";
				} else {
					cost_str += "{0}";
				}
			}
			// Worked example: Level 3, not at max, CanExceedLimit true, LimitExceedMaxLevel 60
			// gives the no-value color, then the increase color with "3", then "/", then the
			// increase color with "60". At max level the left side becomes red "最大". Without
			// CanExceedLimit the maximum is printed without the extra color.
			cost_str += "/";

			// 上昇値のステータスあったら青にしてあげる.
			string max_text = (data.CanExceedLimit) ? "{1}{2}[-]" : "{2}";
			cost_str += max_text + "[-]";

			string lv_str = (data.IsLevelMax) ? "最大" : data.Level.ToString();

			_stateLabel_Atk.text =
				string.Format (cost_str,lv_str, inc_color16, data.LimitExceedMaxLevel );
        } else {
			// Plain form in the no-value color, for example Level 5 and LevelMax 40 give "5/40".
			_stateLabel_Atk.text =
                // ここは値を表示するのみ.

				string.Format("{0}{1}/{2}[-]" , cost_color16 , data.Level , data.TroopsParam.LevelMax );
		}

		// 必殺技ゲージ情報を作る.
		var gageInfo = data.TroopsInfo.SpecialAttack;
        // The gauge is shown only when a special attack exists with a nonzero skill level, for
        // example "2/5". Otherwise it shows "--/--".
        if( gageInfo != null && gageInfo.skillLevel != 0 ) {
			_stateLabel_GageCount.text = string.Format("{0}/{1}" , currentGage , data.SpecialAttackRecastComboCount );
		} else {
			_stateLabel_GageCount.text = "--/--";
		}

        // 防御力・素早さ.
		_stateLabel_Def.text	  = data.defence.ToString();
		_stateLabel_Speed.text    = data.speed.ToString();
	}
};
