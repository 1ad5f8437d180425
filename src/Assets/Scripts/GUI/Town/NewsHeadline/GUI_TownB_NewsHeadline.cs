/*
 * Scrolls every configured headline right to left across a clipped panel as one long label, and
 * jumps back to the right edge once the whole text has passed the left edge. Start builds the
 * label text and sets the starting position, and Update moves the text only on odd frames.
 */
using System.Linq;

using UnityEngine;

public partial class GUI_TownB_NewsHeadline : MonoBehaviour
{
    //インスペクタで入力
    [SerializeField] GUI_TownB_Properties properties;
    [SerializeField] UIRoot                uiRoot;
    [SerializeField] UIPanel               panel;
    [SerializeField] Transform             scrollRoot;
    [SerializeField] Transform             anchor;
    [SerializeField] UILabel               iea;        //ニュースのラベル

    //メソッド
    void Start()
    {
        if( properties == null ) {
            this.enabled = false;
            return;
        }

        if( properties.headlines.Length == 0 ) {
            this.enabled = false;
            return;
        }

        iea.text = string.Join("\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000", properties.headlines);
        iea.MakePixelPerfect();
        clipRange = panel.baseClipRegion;
        scrollRoot.localPosition = Vector3.right * clipRange.z * 0.5f;
    }

    void Update()
    {
        // Even frames are skipped, but each move still uses one frame's deltaTime, so the scroll
        // covers about half the distance it would if it moved every frame.
        if( Time.frameCount % 2 == 0 ) return;
        scrollRoot.Translate( Vector3.left * Time.deltaTime * 0.3f );
        // With a clip width of 800 and a label 2000 wide, the reset happens once x drops below
        // -2400, and x then returns to 400.
        if( scrollRoot.localPosition.x < -clipRange.z * 0.5f - iea.width ) {
            scrollRoot.localPosition = Vector3.right * clipRange.z * 0.5f;
        }
    }

    // private:
    Vector4 clipRange;
}
