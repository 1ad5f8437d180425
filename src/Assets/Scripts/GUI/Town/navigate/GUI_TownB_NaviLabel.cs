/*
 * A single navigation-bar label built from two sprites and a text label. Awake saves their
 * starting colors and the first sprite's depth. order uses that depth as the base for three
 * consecutive depths per position. turnDown greys the label and shrinks it to 0.6 scale, and
 * turnUp restores the saved colors and full scale.
 */
using UnityEngine;

public partial class GUI_TownB_NaviLabel : MonoBehaviour
{
    //プロパティ
    public string title {
        get {
            return ࡔ.text;
        }
        set {
            ࡔ.text = value;
            // Two-character titles get 15 of extra letter spacing, and any other length gets none.
            ࡔ.spacingX = ( value.Length == 2 )? 15 : 0;
        }
    }

    public int order
    {
        get
        {
            return idq.depth;
        }
        set
        {
            // With a saved base depth of 2 and order 2, the widgets get depths 5, 6 and 7, so
            // later labels draw above earlier ones.
            int base_priority = basePriority + ( value - 1 ) * 3;
            idq.depth = base_priority;
            idr.depth = base_priority + 1;
            ࡔ.depth = base_priority + 2;
        }
    }


    public float width {
        // The width is scaled, so a turned-down label reports 60% of the sprite width.
        get { return idq.width * scale.x; }
    }

    public Vector3 scale {
        get { return idq.transform.localScale; }
        set {
            idq.transform.localScale = value;
        }
    }

    //メソッド
    public void turnDown()
    {
        idq.color   = new Color32( 109, 109, 109, 255 );
        idr.color = new Color32(77, 45, 11, 255);
        ࡔ.color    = new Color32(142, 142, 142, 255);
        scale = new Vector3(0.6f, 0.6f, 0.6f);
    }

    public void turnUp()
    {
        idq.color = baseColor;
        idr.color = frameColor;
        ࡔ.color = labelColor;
        scale = Vector3.one;
    }


    void Awake()
    {
        frameColor = idr.color;
        baseColor = idq.color;
        labelColor = ࡔ.color;
        basePriority = idq.depth;
    }

    //private メンバ

    Color frameColor;
    Color baseColor;
    Color labelColor;
    int basePriority = 2;

    [SerializeField] UISprite idq;     //ベース
    [SerializeField] UISprite idr;     //枠
    [SerializeField] UILabel  ࡔ;       //タイトル
}
