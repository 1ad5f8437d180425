/*
 * Turns a sprite into a tappable view that carries an arbitrary data payload. On Start it wires a
 * click listener and, when the hold time is positive, a long-press listener, and each raises its
 * event with this view. removeButtionComponent strips the button components, while
 * addButtonComponent adds a press-scale effect and a collider sized to the sprite.
 */
using System;
using evrovel.unity;
using Share;
using UnityEngine;


/// <summary>
/// GUIの大まかな配置情報を設定するだけのGUI用スクリプト
/// </summary>
public partial class GUI_TownB_SimpleView : MonoBehaviour
{
    [SerializeField]
    private float hold = 0.3f;
    [SerializeField]
    private UISprite spriteComponent;
    /// <summary>
    /// Starts as an empty handler, so it can be invoked without a null check even when nothing has
    /// subscribed.
    /// </summary>
    private Action<GUI_TownB_SimpleView> _onClick = (data) =>
    {
    };
    public event Action<GUI_TownB_SimpleView> onClick
    {
        add { _onClick += value; }
        remove { _onClick -= value; }
    }

    private Action<GUI_TownB_SimpleView> _onLongPressed = data =>
    {
    };
    public event Action<GUI_TownB_SimpleView> onLongPressed
    {
        add { _onLongPressed += value; }
        remove { _onLongPressed -= value; }
    }


    private object _data;
    public object data
    {
        get { return _data; }
        set { _data = value; }
    }

    protected UISprite sprite
    {
        get { return spriteComponent; }
    }

    public float holdTime
    {
        get { return hold; }
    }

    private SELECT_ERROR _selectError;
    public SELECT_ERROR selectError
    {
        get { return _selectError; }
        set { _selectError = value; }
    }

    //タッチを受け付けるか
    public bool enableTouch
    {
        get { return collider != null && collider.enabled; }
        set { if (collider != null) collider.enabled = value; }
    }

    protected virtual void Start()
    {
        observeUiEvent();
    }

    /// <summary>
    /// Runs once, from Start, so events are wired only if a BoxCollider is present at that moment.
    /// A collider added later by addButtonComponent gets no listener from here.
    /// </summary>
    protected virtual void observeUiEvent()
    {
        var col = this.GetComponent<BoxCollider>();
        if (col != null)
        {
            var lis = kgUIEventListener.Get(this.gameObject);
            lis.onClick += data =>
                               {
                                   _onClick(this);
                               };

            // A hold time of zero or less turns off long-press handling entirely; the serialized
            // default is 0.3 seconds.
            if (holdTime > 0)
            {
                lis.addLongPressedEvt(holdTime, delegate(GameObject data, bool isLongPressed)
                                                    {
                                                        // The callback receives whether the press became a
                                                        // long press, and only then is onLongPressed raised.
                                                        if (isLongPressed)
                                                        {
                                                            _onLongPressed(this);
                                                        }
                                                    }, true);
            }
        }
    }

    public void show(bool isShow = true)
    {
        this.gameObject.SetActive(isShow);
    }
    public void hide()
    {
        show(false);
    }

    public virtual Vector2 size()
    {
        // With no sprite the size is zero, which in turn gives addButtonComponent a zero-sized
        // collider.
        if (sprite == null)
        {
            return Vector2.zero;
        }
        return new Vector2(sprite.width, sprite.height);
    }

    public virtual void setDepth(int depth)
    {
        sprite.depth = depth;
    }
    public virtual void addDepth(int depth)
    {
        sprite.depth += depth;
    }

    public virtual void addChild(Component data, bool isOn = true)
    {
        var tr = data.transform;
        // After reparenting, the local position and scale are reset, so the child sits centered at
        // unit scale whatever its old transform was.
        tr.parent =  this.transform;
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;
        
        data.gameObject.SetActive(isOn);
    }

    /// <summary>
    /// ボタン化を解除する
    /// </summary>
    public void removeButtionComponent()
    {
        Utils.Destroy(GetComponent<UIButtonScale>(), false);
        Utils.Destroy(GetComponent<BoxCollider>(), false);
        Utils.Destroy(GetComponent<kgUIEventListener>(), false);
        Utils.Destroy(GetComponent<UIEventListener>(), false);
    }

    /// <summary>
    /// ボタン化する
    /// </summary>
    public void addButtonComponent()
    {
        UIButtonScale sc = gameObject.GetComponent<UIButtonScale>();
        if(sc != null)
        {
            // An existing UIButtonScale is taken to mean the view is already a button, so no
            // second collider is added.
            return;
        }
        sc               = gameObject.AddComponent<UIButtonScale>();
        sc.hover         = Vector3.one;
        sc.pressed       = new Vector3(0.9f, 0.9f, 0.9f);
        sc.duration      = 0;

        var col = gameObject.AddComponent<BoxCollider>();
        var size = this.size();
        // The collider matches the sprite footprint with a depth of 1; for example, a 200×80
        // sprite yields a 200×80×1 box.
        col.size = new Vector3(size.x, size.y, 1);
    }

}
