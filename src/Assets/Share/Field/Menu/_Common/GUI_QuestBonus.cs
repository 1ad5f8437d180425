/*
 * Obsolete bonus record of an info string and a time limit; isValid is true only when neither
 * string equals the empty string.
 */
using UnityEngine;

// ----------@Obsolete----------
// ShareLibrary 側の物に統一されました。
// -----------------------------

[System.Obsolete( "Use Share.QuestBonus instead." )]
[System.Serializable]
public class GUI_QuestBonus
{
	public string info;	//!< 情報
	public string timeLimit;	//!< 日時

	public GUI_QuestBonus(string setInfo, string setTimeLimit)
	{
		this.info = setInfo;
		this.timeLimit = setTimeLimit;
	}
	public bool isValid
	{
		get
		{
			return (info != string.Empty && timeLimit != string.Empty);
		}
	}
}
