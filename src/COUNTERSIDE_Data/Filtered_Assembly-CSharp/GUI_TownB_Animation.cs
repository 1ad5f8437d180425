/*
 * Plays a spiral gather animation. The transforms in prefs start spread on a circle and shrink
 * while spinning one full turn into the centre. OnValidate rebuilds prefs from nodes. A debug
 * button drawn in OnGUI starts an iTween value tween, and the tween calls PlayWeaponCreateUpdate
 * with a value from 0 to 1.
 */
using System.Linq;
using UnityEngine;

public partial class GUI_TownB_Animation : MonoBehaviour
{
	[SerializeField]
	private UIRoot uiRoot;

	[SerializeField]
	private Transform[] prefs;

	[SerializeField]
	private GameObject[] nodes;

	private float userToWorldScaleValue;

	private float startDistance = 640f;

	private float startAngleOffset = 360f;

	private float startScale = 4f;

	private float endScale = 1f;

	private void Awake()
	{
		// The ring radius is multiplied by the UIRoot's manual height, so the 640 start distance
		// scales with that height.
		this.userToWorldScaleValue = this.uiRoot.manualHeight;
	}

	private void PlayWeaponCreate()
	{
		// iTween finds the update method by its string name, "PlayWeaponCreateUpdate". Renaming
		// that method would silently stop the animation.
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			0f,
			"to",
			1f,
			"time",
			1f,
			"onupdate",
			"PlayWeaponCreateUpdate",
			"easetype",
			iTween.EaseType.easeOutCubic
		}));
	}

	private void PlayWeaponCreateUpdate(float value)
	{
		// The radius shrinks linearly with the eased value. At 0 it is 640 times the scale value,
		// and at 1 it is zero.
		float num = this.startDistance - this.startDistance * value;
		float num2 = this.startAngleOffset * value;
		int num3 = this.prefs.Length;
		for (int i = 0; i < this.prefs.Length; i++)
		{
			Transform transform = this.prefs[i];
			float num4 = num * this.userToWorldScaleValue;
			// The nodes are spaced evenly around the circle and all rotate by the same offset.
			// With 4 nodes at value 0.5, node 1 sits at 90 + 180 = 270 degrees, which is then
			// converted to radians.
			float num5 = (360f / (float)num3 * (float)i + num2) * 3.14159274f / 180f;
			float x = num4 * Mathf.Cos(num5);
			float y = num4 * Mathf.Sin(num5);
			// The scale runs from endScale plus startScale down to endScale. At value 0 it is 1 +
			// 4 = 5, and at value 1 it is 1.
			float num6 = this.endScale + this.startScale - this.startScale * value;
			transform.localScale = new Vector3(num6, num6, 1f);
			transform.localPosition = new Vector3(x, y, 0f);
		}
	}

	private void OnGUI()
	{
		if (GUI.Button(new Rect(10f, 10f, 100f, 30f), "Play"))
		{
			this.PlayWeaponCreate();
		}
	}

	private void OnValidate()
	{
		// prefs is rebuilt from nodes each time the object is validated in the editor. The two
		// arrays therefore stay the same length and in the same order.
		this.prefs = new Transform[this.nodes.Length];
		for (int i = 0; i < this.prefs.Length; i++)
		{
			this.prefs[i] = this.nodes[i].transform;
		}
	}
}
