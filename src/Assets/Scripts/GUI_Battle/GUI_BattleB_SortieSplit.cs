/*
 * Places each divider at the next multiple of progressRate times the gauge width, and hides the
 * creases from the first divider that would pass the gauge end. A rate of zero or less, or a
 * single step wider than the gauge, hides all creases.
 */
using UnityEngine;

public class GUI_BattleB_SortieSplit : MonoBehaviour
{
	[SerializeField]
	private Transform[] m_sortieSplits;

	[SerializeField]
	private GameObject[] m_sortieSplitsCreases;

	public void SetSplit(float progressRate)
	{
		int sortieGaugeWidth = GameScene.sortieGaugeWidth;
		float num = (float)sortieGaugeWidth * progressRate;
		float num2 = num;
		bool flag = progressRate <= 0f || num2 > (float)sortieGaugeWidth;
		for (int i = 0; i < this.m_sortieSplits.Length; i++)
		{
			Transform transform = this.m_sortieSplits[i];
			GameObject gameObject = this.m_sortieSplitsCreases[i];
			gameObject.SetActive(!flag);
			if (!flag)
			{
				// Example: width 300 and rate 0.25 give a step of 75, so dividers land at 75, 150,
				// 225 and 300. Then 300+75 exceeds 300, so the fifth is hidden. Hidden dividers
				// keep their old positions.
				num2 = num * (float)(i + 1);
				transform.localPosition = Vector3.right * num2;
				flag = (num2 + num > (float)sortieGaugeWidth);
			}
		}
	}
}
