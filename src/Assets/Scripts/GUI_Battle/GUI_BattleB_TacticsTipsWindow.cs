/*
 * Shows an explanation popup for a single tactic. Setting the type rebuilds the title and the
 * brown-tagged body text, and the window base becomes 210 high for SP_CHARGE and 170 for every
 * other type. ALL has no tips, so Show ignores it.
 */
using UnityEngine;

public partial class GUI_BattleB_TacticsTipsWindow : GUI_BattleB_BaseWindow
{
	[SerializeField]
	private UILabel m_labelTipsTitle;

	[SerializeField]
	private UILabel m_labelTipsText;

	[SerializeField]
	private UISprite m_windowBase;

	[SerializeField]
	private Share.TACTICS_TYPE m_tacticsType;

	private Share.TACTICS_TYPE _tacticsType
	{
		get
		{
			return this.m_tacticsType;
		}
		set
		{
			this.m_tacticsType = value;
			this.ChangeTipsType();
		}
	}

	/// <summary>
	/// For ALL, the method returns before changing the type or activating the window.
	/// </summary>
	public void Show(Share.TACTICS_TYPE p_tacticsType)
	{
		if (p_tacticsType == Share.TACTICS_TYPE.ALL)
		{
			return;
		}
		this._tacticsType = p_tacticsType;
		base.gameObject.SetActive(true);
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
	}

	private void ChangeTipsType()
	{
		// Opens the colour tag that the closing "[-]" below ends. For a type with no case, such as
		// ALL set through OnValidate, the body is just the two tags and the title is left
		// unchanged.
		this.m_labelTipsText.text = "[504020]";
		switch (this.m_tacticsType)
		{
		case Share.TACTICS_TYPE.SCOUT:
			this.m_labelTipsTitle.text = "偵察とは？";
			this.m_labelTipsText.text += "偵察を行うと[FF0000]『城壁を守る武将やガーディアンを見ることができます。』[-]\n相手の兵士の配置や属性を確認して[FF0000]『有利なパーティーでバトルに挑みましょう。』[-]";
			break;
		case Share.TACTICS_TYPE.POWER_UP:
			this.m_labelTipsTitle.text = "自軍強化とは？";
			this.m_labelTipsText.text += "自軍強化を行うと[FF0000]『自軍の攻撃力を強化できます。』[-]\nあとちょっと攻撃力が足りないという時にオススメです。";
			break;
		case Share.TACTICS_TYPE.SP_CHARGE:
			this.m_labelTipsTitle.text = "SPチャージとは？";
			this.m_labelTipsText.text += "SPチャージを行うと\n[FF0000]『最初からSPスキルゲージが最大の状態』[-]でバトルを始める事ができます。\nバトル開始直後に強力なSPスキルを発動してバトルを有利に進めましょう。";
			break;
		}
		this.m_labelTipsText.text += "[-]";
		this.m_windowBase.height = ((this.m_tacticsType != Share.TACTICS_TYPE.SP_CHARGE) ? 170 : 210);
	}

	private void OnValidate()
	{
		this._tacticsType = this.m_tacticsType;
	}
}
