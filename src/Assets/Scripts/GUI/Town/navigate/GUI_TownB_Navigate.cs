/*
 * Keeps a stack of navigation labels, one per pushed title, laid out left to right with the newest
 * on top. Push creates a label, dims the previous top, repositions the labels and gives the new
 * one the next order. Pop destroys the top label and restores the one below it. Reposition spaces
 * the labels by their widths, overlapped by overlapRate percent, and Update reruns it whenever
 * that rate changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public partial class GUI_TownB_Navigate : MonoBehaviour
{
    //インスペクタで入力
    [SerializeField] GameObject labelRoot;
    [SerializeField] GameObject labelPrefab;
    [SerializeField, Range(0, 100)] float overlapRate;
    [SerializeField] UIButton   leftButton;
    [SerializeField] UIButton   rightButton;
    [SerializeField] UISprite   idv;    //土台
    [SerializeField] UIWidget   idw;    //左端
    [SerializeField] UIWidget   idx;    //右端

    float prevOverlapRate;
    Stack<GUI_TownB_NaviLabel> labelStack = new Stack<GUI_TownB_NaviLabel>();

    //プロパティ
    public int labelCount {
        get { return labelStack.Count; }
    }

    public UIButton leftBt {
        get {
            return leftButton;
        }
    }

    public UIButton rightBt {
        get {
            return rightButton;
        }
    }

    public UISprite baseSprite {
        get {
            return idv;
        }
    }

    //時たま実行
    public void Push( string title )
    {
        GameObject go      = NGUITools.AddChild( labelRoot, labelPrefab );
        GUI_TownB_NaviLabel label = go.GetComponent<GUI_TownB_NaviLabel>();
        label.title = title;

        // The previous top is shrunk before Reposition, so its reduced width is already used in
        // the spacing.
        if( labelCount > 0 )
            Peek().turnDown();

        labelStack.Push( label );
        Reposition();
        // This is set after the push, so the n-th label gets order n and draws above every earlier
        // label.
        label.order = labelCount;
    }

    public GUI_TownB_NaviLabel Pop()
    {
        // This throws on an empty stack. The destroyed label is still returned, and Unity defers
        // the actual destruction until the end of the frame.
        GUI_TownB_NaviLabel label = labelStack.Pop();
        if( labelCount > 0 )
            Peek().turnUp();
        Destroy( label.gameObject );
        return label;
    }

    public GUI_TownB_NaviLabel Peek()
    {
        return labelStack.Peek();
    }

    public void Clear()
    {
        foreach( GUI_TownB_NaviLabel label in labelStack.ToArray() )
            Destroy( label.gameObject );
        labelStack.Clear();
    }

    public void SetTitle( string title )
    {
        labelStack.Peek().title = title;
    }

    //毎フレーム実行
    void Update()
    {
        // The rate is compared on every frame, so a changed overlapRate takes effect on the next
        // Update.
        if( prevOverlapRate != overlapRate ) {
            Reposition();
            prevOverlapRate = overlapRate;
        }
    }

    void Start()
    {
        // Seeding the previous rate here keeps the first Update from repositioning needlessly.
        prevOverlapRate = overlapRate;
    }

    //メソッド
    void MoveX( GUI_TownB_NaviLabel label, float x )
    {
        var trans = label.transform;
        Vector3 pos = trans.localPosition;
        pos.x = x;
        trans.localPosition = pos;
    }

    void Reposition()
    {
        // Stack.ToArray lists the newest label first, so reversing it puts the oldest label at x
        // 0.
        GUI_TownB_NaviLabel[] array = labelStack.ToArray().Reverse().ToArray();

        float label_width = 0;
        for( int i = 0; i < array.Length; i++ ) {
            GUI_TownB_NaviLabel label = array[i];
            // With overlapRate 20 and labels 100 wide, the second label goes to 98 - 19.6 = 78.4
            // and the third to 196 - 39.2 = 156.8.
            float current = label_width * (overlapRate / 100.0f);
            MoveX( label, label_width - current );
            label_width += label.width - 2.0f;
        }
    }

    /// <summary>
    /// The base sprite's left, right and top anchors, and the outer side of each edge widget,
    /// follow the panel.
    /// </summary>
    public void setupLayout(UIPanel panel)
    {
        Transform trans = panel.transform;

        idv.leftAnchor.target = trans;
        idv.rightAnchor.target = trans;
        idv.topAnchor.target = trans;

        idw.leftAnchor.target = trans;
        idx.rightAnchor.target = trans;
    }

}
