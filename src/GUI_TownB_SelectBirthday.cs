using System;
using UnityEngine;

/// <summary>
/// 誕生日（年・月）選択
/// </summary>
public class GUI_TownB_SelectBirthday : MonoBehaviour
{
    /// <summary> 年選択 </summary>
    [SerializeField]
    private GUI_TownB_SelectDate _selectYear;
    /// <summary> 月選択 </summary>
    [SerializeField]
    private GUI_TownB_SelectDate _selectMonth;
    /// <summary> 「OK」ボタン </summary>
    [SerializeField]
    private UIButton _ok_BT;
    /// <summary> 「やめる」ボタン </summary>
    [SerializeField]
    private UIButton _cancel_BT;
    /// <summary> 選択決定コールバック（年, 月） </summary>
    public event Action<int, int> onSelectEvt = (a, b) => { };
    /// <summary> キャンセルコールバック </summary>
    public event Action onCancelEvt = () => { };
    /// <summary> 表示 </summary>
    public void show()
    {
        this.gameObject.SetActive(true);
    }
    /// <summary> 非表示 </summary>
    public void hide()
    {
        this.gameObject.SetActive(false);
    }
    /// <summary> 選択を消す（次に表示した時に選び直し） </summary>
    public void reset()
    {
        this._selectYear.clear = true;
        this._selectMonth.clear = true;
    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(this._ok_BT.gameObject).onClick += (_) =>
        {
            // 年と月が選ばれていなければ決定しない
            if (this._selectYear.selectedDate < 0 || this._selectMonth.selectedDate < 0)
            {
                return;
            }
            this.onSelectEvt(this._selectYear.selectedDate, this._selectMonth.selectedDate);
        };
        UIEventListener.Get(this._cancel_BT.gameObject).onClick += (_) =>
        {
            this.onCancelEvt();
        };
    }
}
