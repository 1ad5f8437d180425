/*
 * Groups a screen into header, middle and footer widgets and exposes them and their transforms;
 * setupLayout points their edge anchors at a panel's transform.
 */
using UnityEngine;

public partial class GUI_TownB_ContentsLayout : MonoBehaviour
{
    [SerializeField] private UIWidget	hmg;	// ヘッダー.
    [SerializeField] private UIWidget	hmh;	// 中央.
    [SerializeField] private UIWidget	hmi;	// フッター.

    public Transform  headerTransform { get { return hmg.transform; } }
		public Transform  middleTransform { get { return hmh.transform; } }
    public Transform  footerTransform { get { return hmi.transform; } }

    public UIWidget		header { get { return hmg; } }
		public UIWidget		middle { get { return hmh; } }
    public UIWidget		footer { get { return hmi; } }

		//--------------------------------------------
		// メソッド.
		//--------------------------------------------
		public void setupLayout(UIPanel panel)
		{
			  // Only outer edges are anchored to the panel: the header's top, the footer's bottom,
			  // both sides of each, and just the right edge of the middle widget.
			  var root      = panel.transform;
        hmg.leftAnchor.target		= root;
        hmg.rightAnchor.target	= root;
        hmg.topAnchor.target		= root;
        hmh.rightAnchor.target	= root;
        hmi.leftAnchor.target		= root;
        hmi.rightAnchor.target	= root;
        hmi.bottomAnchor.target	= root;
		}
}
