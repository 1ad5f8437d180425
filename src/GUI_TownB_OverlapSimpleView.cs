/*
 * Holds serialized text, size, depth and font size, and copies each change onto an NGUI background
 * sprite and label. Every setter stores the value first, then mirrors it onto the widgets. The
 * text, width and height setters skip any widget that is not assigned. The depth and font size
 * setters do not check. addPrefab hides the label and puts a copy of a prefab under this object.
 */
using UnityEngine;

public partial class GUI_TownB_OverlapSimpleView : MonoBehaviour
{
    [SerializeField]
    private string _text;

    [SerializeField]
    private int _width;

    [SerializeField]
    private int _height;

    [SerializeField]
    public int _depth;

    [SerializeField]
    public int _fontSize = 32;

    private GameObject _prefab;

    [SerializeField]
    private UISprite _background;

    [SerializeField]
    private UILabel _switchableText;

    public string text
    {
        get => _text;
        set
        {
            _text = value;

            if (_switchableText != null)
            {
                _switchableText.text = value;
            }
        }
    }

    public int width
    {
        get => _width;
        set
        {
            _width = value;

            if (_background != null)
            {
                _background.width = value;
            }

            if (_switchableText != null)
            {
                _switchableText.width = value;
            }
        }
    }

    public int height
    {
        get => _height;
        set
        {
            _height = value;

            if (_background != null)
            {
                _background.height = value;
            }

            if (_switchableText != null)
            {
                _switchableText.height = value;
            }
        }
    }

    public int depth
    {
        get => _depth;
        set
        {
            _depth = value;
            // This setter and the fontSize setter need both widgets assigned; an unassigned one
            // throws here.
            _background.depth = value;
            // The label always sits 400 above the background, so depth 10 puts the sprite at 10
            // and the label at 410.
            _switchableText.depth = value + 400;
        }
    }

    public int fontSize
    {
        get => _fontSize;
        set
        {
            _fontSize = value;
            _switchableText.fontSize = value;
        }
    }

    public GameObject addPrefab(GameObject Prefab)
    {
        // Disabling the label leaves the added child as the visible content instead of the text.
        _switchableText.enabled = false;

        return NGUITools.AddChild(gameObject, Prefab);
    }
}
