/*
 * Plays the player or friend cut-in animation state by name. When OnCompleteCutIn is called, it
 * executes the eventSkillCutIn delegates held by the assigned properties object.
 */
using UnityEngine;

public class GUI_BattleB_SkillCutIn : MonoBehaviour
{
	[SerializeField]
	private GUI_BattleB_Properties m_guiBattleBProperties;

	[SerializeField]
	private Animator m_skillCutInAnimator;

	public void StartPlayerSkillCutIn()
	{
		this.m_skillCutInAnimator.Play("SkillCutIn_Player");
	}

	public void StartFriendSkillCutIn()
	{
		this.m_skillCutInAnimator.Play("SkillCutIn_Friend");
	}

	private void OnCompleteCutIn()
	{
		EventDelegate.Execute(this.m_guiBattleBProperties.eventSkillCutIn);
	}
}
