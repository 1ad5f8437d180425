using UnityEngine;

public partial class GUI_TownB_NaviLabel : MonoBehaviour
{
    //プロパティ
    public string title {
        get {
            return ࡔ.khq;
        }
        set {
            ࡔ.khq = value;
            ࡔ.ࡈ = ( value.Length == 2 )? 15 : 0;
        }
    }

    public int order
    {
        get
        {
            return idq.ࡵ;
        }
        set
        {
            int base_priority = basePriority + ( value - 1 ) * 3;
            idq.ࡵ = base_priority;
            idr.ࡵ = base_priority + 1;
            ࡔ.ࡵ = base_priority + 2;
        }
    }


    public float width {
        get { return idq.ࠔ * scale.x; }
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
        idq.kfm   = new Color32( 109, 109, 109, 255 );
        idr.kfm = new Color32(77, 45, 11, 255);
        ࡔ.kfm    = new Color32(142, 142, 142, 255);
        scale = new Vector3(0.6f, 0.6f, 0.6f);
    }

    public void turnUp()
    {
        idq.kfm = baseColor;
        idr.kfm = frameColor;
        ࡔ.kfm = labelColor;
        scale = Vector3.one;
    }


    void Awake()
    {
        frameColor = idr.kfm;
        baseColor = idq.kfm;
        labelColor = ࡔ.kfm;
        basePriority = idq.ࡵ;
    }

    //private メンバ

    Color frameColor;
    Color baseColor;
    Color labelColor;
    int basePriority = 2;
}
