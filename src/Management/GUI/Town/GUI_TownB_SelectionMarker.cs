/*
 * Wraps a marker sprite and its child label, letting callers resize the sprite and set the text,
 * color and font size. addDepth shifts both widgets by the same offset, so the label keeps its
 * place relative to the sprite.
 */
using UnityEngine;

public partial class GUI_TownB_SelectionMarker : MonoBehaviour
{
    private UISprite _sprite;

    [SerializeField]
    private UILabel text;

    public UISprite sprite
    {
        get
        {
            // The sprite on the same object is looked up on first use and then cached.
            if (_sprite == null) { _sprite = this.GetComponent<UISprite>(); }
            return _sprite;
        }
    }

    public void setText(string str, int fontSize = 32)
    {
        text.text = str;
        text.fontSize = fontSize;
    }

    public void setTextColor(Color color)
    {
        text.color = color;
    }

    public void setSize(Vector2 newSize)
    {
        sprite.width = (int)newSize.x;
        sprite.height = (int)newSize.y;
    }

    public int width
    { 
        get { return sprite.width; }
        set { sprite.width = value; }
    }
    
    public int height
    { 
        get { return sprite.height; }
        set { sprite.height = value; }
    }

    public void addDepth(int offset)
    {
        sprite.depth += offset;
        text.depth += offset;
    }
}
