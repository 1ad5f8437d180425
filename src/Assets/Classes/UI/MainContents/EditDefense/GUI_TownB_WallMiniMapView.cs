/*
 * Draws a small summary of one defense line: either a group of troop slot sprites or, for a
 * guardian line, a single guardian marker. Awake rebuilds _units from the children of
 * _defenseGroup, replacing any serialized list. isActive tints every slot white or gray to mark
 * the selected line. SetDataNo fills the whole line from troop numbers, while exchangeTroops and
 * exchangeGurdian change a single slot or the marker.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 防衛ラインの要約図を扱う
/// </summary>
public partial class GUI_TownB_WallMiniMapView : MonoBehaviour {
    [SerializeField]
    Unit[] _units;
    [SerializeField]
    bool _isActive;
    [SerializeField]
    Transform _defenseGroup;
    [SerializeField]
    UISprite _guardianMarker;

    // 防衛グループに並ぶ武将のスプライトから枠を組む
    void Awake()
    {
        // Each child of _defenseGroup must carry a UISprite whose first child is a UISprite with a
        // UILabel below it, because the Unit constructor reads exactly those.
        _units = System.Linq.Enumerable.Range(0, _defenseGroup.childCount).Select(i => new Unit(_defenseGroup.GetChild(i).GetComponent<UISprite>())).ToArray();
    }

    public bool isActive
    {
        get { return _isActive; }
        set
        {
            _isActive = value;
            // 色調を変えて、ハイライトする
            Color color = _isActive ? Color.white : Color.gray;
            foreach (var unit in _units)
            {
                unit.color = color;
            }
        }
    }

    /// <summary>
    /// ラインに配置している武将のデータ.
    /// </summary>
    /// <param name="troopsIds">配置している武将のID</param>
    public void SetDataNo(int[] troopsIds, int guardianNo)
    {
        // A null array marks a guardian line: the troop group is hidden and the marker shows the
        // guardian's slot image. Otherwise troopsIds must not be longer than _units.
        if (troopsIds != null)
        {
            _guardianMarker.gameObject.SetActive(false);
            for (int i = 0; i < troopsIds.Length; i++)
            {
                _units[i].setTroopsNo( troopsIds[i]);
            }
            _defenseGroup.gameObject.SetActive(true);
        }
        else
        {
            _defenseGroup.gameObject.SetActive(false);
            _guardianMarker.spriteName = GUI_SpriteName.instance.GetGuardianSlotImage(guardianNo);
            _guardianMarker.gameObject.SetActive(true);
        }
    }

    public void exchangeTroops(Share.TroopsData troops, int slotIndex)
    {
        _units[slotIndex].setTroops(troops);
    }

    /// <summary>
    /// 守護御武将情報を防衛ラインのミニマップに設定する
    /// </summary>
    /// <param name="guardianIndex">守護御武将番号</param>
    public void exchangeGurdian(int guardianIndex)
    {
        // Only the marker's sprite changes; its visibility stays as SetDataNo left it.
        _guardianMarker.spriteName = GUI_SpriteName.instance.GetGuardianSlotImage(guardianIndex);
    }

    [System.Serializable]
    private class Unit
    {
        public UISprite imgSprite;
        UISprite indexBgSprite;
        UILabel indexLabel;
        public Unit(UISprite sprite)
        {
            imgSprite = sprite;
            indexBgSprite = imgSprite.transform.GetChild(0).GetComponent<UISprite>();
            indexLabel = indexBgSprite.GetComponentInChildren<UILabel>();
        }

        /// <summary>
        /// Setting the color tints the image, the index background and the label together; reading
        /// it returns only the image color.
        /// </summary>
        public Color color
        {
            set
            {
                imgSprite.color = value;
                indexBgSprite.color = value;
                indexLabel.color = value;
            }

            get
            {
                return imgSprite.color;
            }
        }

        public void show(bool visible = true)
        {
            imgSprite.enabled = visible;
        }

        public void hide()
        {
            show(false);
        }

        public void setTroopsNo(int no)
        {
            // A number of 0 or less hides the slot and keeps the old sprite name.
            if (no > 0)
            {
                imgSprite.spriteName = GUI_SpriteName.instance.GetTroopsSlotImage(no);
            }
            show(no > 0);
        }

        public void setTroops(Share.TroopsData troops)
        {
            // A null troops maps to 0, which hides the slot.
            int no = troops != null ? troops.No : 0;
            setTroopsNo(no);
        }
    }
}
