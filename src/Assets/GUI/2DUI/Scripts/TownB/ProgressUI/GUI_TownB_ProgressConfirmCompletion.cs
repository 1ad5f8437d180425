/*
 * Shows a confirmation dialog for finishing a level-up or a crystal research at once by spending
 * spirit stones (聖霊石). A caller uses show(...) to store a completion callback, fill the labels
 * through setText and activate the object. observeEvt runs once from Awake and wires the buttons.
 * The cancel button and both overlap buttons send ACTION.CANCEL and hide the dialog. The complete
 * button sends ACTION.OK and then runs the stored callback without hiding the dialog.
 */
using UnityEngine;
using Share;

/// <summary>
/// 完了確認UI
/// </summary>
public partial class GUI_TownB_ProgressConfirmCompletion : MonoBehaviour
{
    [SerializeField] private UIButtonScale cancel;
    [SerializeField] private UIButtonScale complete;
    [SerializeField] private UIButtonScale completeOverlap; //完了と被りボタン
    [SerializeField] private UIButtonScale cancelOverlap;
    [SerializeField] private UILabel lbExplain;
    [SerializeField] private UILabel lbDesc;
    [SerializeField] private UILabel lbJewelCnt;

    private Share.FACTORY_TYPE facType;
    private GUI_TownB_ProgressButton.ProgressType prType;
    private int jewelCnt;

    //コールバック関数
    private System.Action callback;


    void Awake()
    {
        observeEvt();
    }


    /// <summary>
    /// 表示、非表示
    /// </summary>
    /// <param name="a"></param>
    void show(bool a = true)
    {
        gameObject.SetActive(a);
    }
    public void hide()
    {
        show(false);
    }


    /// <summary>
    /// イベント監視
    /// </summary>
    //--------------------------------------
    void observeEvt()
    {
        // These three buttons share one listener, so each overlap button acts exactly like cancel.
        // All serialized buttons must be assigned before Awake, because their gameObject is read
        // here.
        GameObject[] objects = new GameObject[] { cancel.gameObject, completeOverlap.gameObject, cancelOverlap.gameObject };

        foreach (var obj in objects)
        {
            UIEventListener.Get(obj).onClick += (o) =>
            {
                ShareAction.Instance.GameAction(ACTION.CANCEL, null);
                hide();
            };
        }

        // This listener leaves the dialog open; nothing in this class hides it after completion
        // except a later hide call.
        UIEventListener.Get(complete.gameObject).onClick += (o) =>
        {
            ShareAction.Instance.GameAction(ACTION.OK, null);
            if (callback != null)
                callback();
        };
    }
    //--------------------------------------
    //C'est fini.
    //--------------------------------------



    /// <summary>
    /// パラメータセット
    /// </summary>
    /// <param name="i">完了時コールバック</param>
    /// <param name="g">聖霊石個数</param>
    //-------------------------------------------------------
    public void show(
          Share.FACTORY_TYPE a
        , GUI_TownB_ProgressButton.ProgressType b
        , int g
        , System.Action i)
    {
        // The callback is stored before the text is set and the object is activated, so by the
        // time a click can happen the new callback is in place.
        callback = i;
        setText(a, b, g);
        show();
    }
    //------------------------------------------------------
    // C'est fini.
    //-------------------------------------------------------


    /// <summary>
    /// テキストのセット
    /// </summary>
    //----------------------------------------------
    void setText(
          Share.FACTORY_TYPE f
        , GUI_TownB_ProgressButton.ProgressType p
        , int jewelCnt)
    {
        string exp = string.Empty;
        string desc = string.Empty;

        // Only levelUp and research set text. Any other progress type leaves both strings empty,
        // and the description then holds only the cost and the owned count. For levelUp, the
        // facility name comes from factoryName.
        switch (p)
        {
            case GUI_TownB_ProgressButton.ProgressType.levelUp:
                exp = "今すぐ完成させる";
                desc = factoryName(f) + "のレベルアップを\n" +
                    "今すぐ終わらせますか？\n\n";
                break;
            case GUI_TownB_ProgressButton.ProgressType.research:
                exp = "今すぐ完了させる";
                desc = "結晶の研究を\n" +
                    "今すぐ終わらせますか？\n\n";
                break;
        }


        lbExplain.text = exp;

        // The owned stone count is read each time setText runs, so reopening the dialog shows the
        // current value.
        var playerData = SharePlayerDB.instance.GetPlayerData();
        
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // This uses the parameter jewelCnt, which hides the field of the same name. The format
        // #,###0 groups thousands and keeps one zero: 12345 becomes 12,345 and 0 becomes 0.
        sb.AppendFormat("聖霊石{0:#,###0}個で\n", jewelCnt);
        sb.Append(desc);
        sb.AppendFormat("聖霊石を{0:#,###0}個所持しています。", playerData.jewel);

        lbDesc.text = sb.ToString();
        // For example, 1500 is shown as ×1,500.
        lbJewelCnt.text = "×" + jewelCnt.ToString("#,###0");

        gameObject.SetActive(true);
    }
    /// <summary>
    /// 施設名称を文字列に取得
    /// </summary>
    /// <param name="facType"></param>
    /// <returns></returns>
    string factoryName(Share.FACTORY_TYPE facType)
    {
        // Maps the three facility types to display names. Any other type returns null, which
        // string concatenation in setText treats as an empty string.
        switch (facType)
        {
            case Share.FACTORY_TYPE.BARRACKS: return "兵舎";
            case Share.FACTORY_TYPE.PLANT: return "研究所";
            case Share.FACTORY_TYPE.DEFENSE: return "防衛施設";
            default: return null;
        }
    }



    /// <summary>
    /// キャンセルボタンのコールバック
    /// </summary>
    /// <param name="go"></param>
    //-------------------------------------
    private void cancel_Click(GameObject go)
    {
        // Does the same as the shared cancel listener in observeEvt: it sends CANCEL and then
        // hides the dialog.
        ShareAction.Instance.GameAction(ACTION.CANCEL, null);
        hide();
    }
    //-------------------------------------
    // C'est fini.
    //-------------------------------------


    /// <summary>
    /// 完了ボタンのクリック時コールバック
    /// </summary>
    /// <param name="go"></param>
    //-----------------------------------------
    void complete_Click(GameObject go)
    {
        // Does the same as the complete listener: it sends ACTION.OK first, then runs the callback
        // if one is set.
        ShareAction.Instance.GameAction(ACTION.OK, null);

        if (callback != null)
            callback();
    }
    //-----------------------------------------
    // C'est fini.
    //-----------------------------------------
}
