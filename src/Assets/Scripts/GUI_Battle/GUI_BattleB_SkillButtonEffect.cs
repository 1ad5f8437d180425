/*
 * Spins the sprite transform around the z axis at 800 degrees per second of level time, and falls
 * back to this object's own transform when none is assigned.
 */
using UnityEngine;

public class GUI_BattleB_SkillButtonEffect : MonoBehaviour
{
	[SerializeField]
	private Transform m_spriteTransformBackItem;

	private void Update()
	{
		this.m_spriteTransformBackItem.localEulerAngles = Vector3.back * (Time.timeSinceLevelLoad % 360f) * 800f;
	}

	private void OnValidate()
	{
		if (this.m_spriteTransformBackItem == null)
		{
			this.m_spriteTransformBackItem = base.transform;
		}
	}
}
