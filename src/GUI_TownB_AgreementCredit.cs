/*
 * Shows one of two HTML pages in htmlView, chosen through a two-tab label on the inherited side
 * panel. Start and every later OnEnable call refresh. refresh fills the tab texts in enum order,
 * activates the tab for tab_type and shows that tab's page. Each tab selection then reaches
 * onSelected, which casts the tab index to Type_e and picks the page, so tab positions must stay
 * in enum order.
 */
using UnityEngine;

public class GUI_TownB_AgreementCredit : GUI_TownB_Contents
{
	[SerializeField]
	Type_e tab_type;
	[SerializeField]
	kgHtmlView htmlView;
	[SerializeField]
	string htmlFolder;
	[SerializeField]
	string htmlCredit;
	/// <summary>
	/// Unity calls OnEnable before Start on first activation, so this flag skips that first
	/// OnEnable and leaves the initial refresh to Start.
	/// </summary>
	bool firstEnable_ = true;

	enum Type_e
	{
		agreement,
		credit,
	}

	void Start(
	)
	{
		this.refresh();
	}

	void OnEnable(
	)
	{
		if (this.firstEnable_) {
			this.firstEnable_ = false;
			return ;
		}

		this.refresh();
	}

	void OnDisable(
	)
	{
		this.side.hide();
	}

	void showContent(
		Type_e type
	)
	{
		switch (type) {
			case Type_e.agreement:
				this.htmlView.show(this.htmlFolder);
				break;
			case Type_e.credit:
				this.htmlView.show(this.htmlCredit);
				break;
		}
	}

	string type2Jp(
		Type_e type
	)
	{
		switch (type) {
			case Type_e.agreement:	return "利用規約";
			case Type_e.credit:		return "クレジット";
		}

		return null;
	}

	void onSelected(
		int selected
	)
	{
		this.showContent(
			(Type_e)selected
		);
	}

	public override void setupLayout(
		GUI_TownB_ContentsLayout controller,
		UIPanel panel
	)
	{
		UIWidget widget = base.GetComponent<UIWidget>();
		widget.leftAnchor.target = controller.middleTransform;
		widget.rightAnchor.target = controller.middleTransform;
		widget.topAnchor.target = controller.middleTransform;
	}

	void refresh(
	)
	{
		this.side.TabInfoSingleLabel.onSelected += this.onSelected;

		string[] tabText = new string[] {
			this.type2Jp(Type_e.agreement),
			this.type2Jp(Type_e.credit),
		};

		this.side.TabInfoSingleLabel.setTabText(
			tabText,
			(int)this.tab_type
		);
		this.side.TabInfoSingleLabel.show(true);

		this.side.TabInfoSingleLabel.setActive((int)tab_type);

		this.onSelected((int)this.tab_type);
	}
}
