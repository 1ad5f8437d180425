/*
 * Each frame copies the tween's current alpha onto the sortie progress bar effect sprite.
 */
using UnityEngine;

public partial class GUI_BattleB_UnitSlotActive : MonoBehaviour
{
	[SerializeField]
	private UISprite sortieProgressBarEffect;

	[SerializeField]
	private TweenAlpha m_tweenAlpha;

	private void Update()
	{
		this.sortieProgressBarEffect.alpha = this.m_tweenAlpha.value;
	}
}
