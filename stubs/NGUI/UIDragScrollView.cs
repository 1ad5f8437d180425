// Stand-in for the NGUI plug-in's UIDragScrollView: the scroll view that drags on this object move.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
