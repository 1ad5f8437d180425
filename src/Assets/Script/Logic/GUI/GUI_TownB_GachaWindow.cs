/*
 * One gacha selection panel. Assigning data stores a GachaData and rebuilds the panel. The banner
 * is hidden and then loaded asynchronously. The title text and colours follow the gacha type, and
 * the cost icons and price labels follow the consumed point type. Awake caches the transform,
 * gives the banner its own atlas and material, and registers the banner tap. That tap opens an
 * HTML window when the gacha has a link name. Clone places a copy under the same parent, and
 * positionY moves the panel vertically.
 */
using System;
using System.Collections;
using Share;
using UnityEngine;

public partial class GUI_TownB_GachaWindow : MonoBehaviour
{
    private GachaData mGachaData;
    private Transform mTransform;
    [SerializeField]
    private UIButton mBtFriendCollabo;
    [SerializeField]
    private UIButton mBtDescription;
    [SerializeField]
    private Navi mNavi;
    [SerializeField]
    private BannerInfo mBanner;
    [SerializeField]
    private Color mColor_Jewel;
    [SerializeField]
    private Color mColor_JewelText;
    [SerializeField]
    private Color mColor_RarPoint;
    [SerializeField]
    private Color mColor_RarPointText;
    [SerializeField]
    private Color mColor_FriendPoint;
    [SerializeField]
    private Color mColor_FriendPointText;
    [SerializeField]
    private NaviTitle mNaviTitle;
    [SerializeField]
    private UISprite mNaviOncePiece;
    [SerializeField]
    private UISprite mButtonMultipleOncePiece;
    [SerializeField]
    private UILabel mNaviNumText;
    [SerializeField]
    private UILabel mNaviOncePayText;
    [SerializeField]
    private UILabel mButtonMultipleText;
    [SerializeField]
    private UILabel mButtonMultipleOncePayText;

    /// <summary>
    /// Parent, local position and local scale are copied after Instantiate so the clone starts
    /// exactly over this panel; callers can then shift it with positionY.
    /// </summary>
    public GUI_TownB_GachaWindow Clone()
    {
        GUI_TownB_GachaWindow window = UnityEngine.Object.Instantiate(this) as GUI_TownB_GachaWindow;
        Transform transform = window.transform;
        transform.parent = base.transform.parent;
        transform.localPosition = base.transform.localPosition;
        transform.localScale = base.transform.localScale;
        return window;
    }

    private void Awake()
    {
        // positionY reads and writes mTransform, so it depends on this assignment in Awake.
        this.myTransform = base.transform;
        this.mBanner.init();
        this.ObserveEvt();
    }

    private void OnClickedBanner(GameObject go)
    {
        // With an empty or null link name the tap does nothing at all, not even the TAP action.
        if (!string.IsNullOrEmpty(this.mGachaData.LinkName))
        {
            ShareAction.Instance.GameAction(Share.ACTION.TAP, null);
            SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.showFullHtmlWindow("イベント情報", this.mGachaData.LinkName, null);
        }
    }

    private void ObserveEvt()
    {
        UIEventListener.Get(this.mBanner.sprite.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnClickedBanner);
    }

    private void SetGachaData(GachaData data)
    {
        GachaData _data = data;
        this.mBanner.visible = false;
        // The callback compares the current mGachaData id with the id captured for this request.
        // If data was reassigned before the download finished, the earlier banner is not applied.
        // The texture comes from mGachaData.BannerTexture, not the callback argument.
        IEnumerator coroutine = ShareGacha.Instance.GetBannerAsync(_data, delegate (AssetBundle _assetBundle) {
            if (this.mGachaData.GachaId == _data.GachaId)
            {
                this.mBanner.update(this.mGachaData.BannerTexture, string.Empty);
            }
        });
        base.StartCoroutine(coroutine);
        // Description and friend-collabo buttons appear only for gachas that consume jewels.
        this.mBtDescription.gameObject.SetActive(_data.ConsumePtType == GACHA_CONSUME_PT_TYPE.JEWEL);
        this.mBtFriendCollabo.gameObject.SetActive(_data.ConsumePtType == GACHA_CONSUME_PT_TYPE.JEWEL);
        // Gacha types other than these three leave the title text and colours from the previous
        // data.
        switch (_data.GachaType)
        {
            case GACHA_TYPE.FRIEND:
                this.mNaviTitle.text = "フレンドガチャ";
                this.mNaviTitle.FrameColor = this.mColor_FriendPoint;
                this.mNaviTitle.TitleColor = this.mColor_FriendPointText;
                break;

            case GACHA_TYPE.RARE:
                this.mNaviTitle.text = "レアガチャ";
                this.mNaviTitle.FrameColor = this.mColor_RarPoint;
                this.mNaviTitle.TitleColor = this.mColor_RarPointText;
                break;

            case GACHA_TYPE.EVENT:
                this.mNaviTitle.text = "イベントガチャ";
                this.mNaviTitle.FrameColor = this.mColor_Jewel;
                this.mNaviTitle.TitleColor = this.mColor_JewelText;
                break;
        }
        // Every consume type other than JEWEL uses the friend point icon.
        string str = (_data.ConsumePtType != GACHA_CONSUME_PT_TYPE.JEWEL) ? "FriendPoint_01" : "Jewel_01";
        this.mNaviOncePiece.spriteName = str;
        this.mNaviOncePiece.MakePixelPerfect();
        this.mButtonMultipleOncePiece.spriteName = str;
        this.mButtonMultipleOncePiece.MakePixelPerfect();
        // The 個 unit suffix is added only for jewel costs.
        string str2 = (_data.ConsumePtType != GACHA_CONSUME_PT_TYPE.JEWEL) ? string.Empty : "個";
        this.mNaviNumText.text = "1回：";
        // "#,###0" groups thousands and still prints a zero: Pt1Draw 2500 with jewels gives
        // "×2,500個", and 0 with friend points gives "×0".
        this.mNaviOncePayText.text = "×" + _data.Pt1Draw.ToString("#,###0") + str2;
        // The multi-draw label names 11 draws, matching the 11 result slots in
        // GUI_TownB_GachaResult; its price comes from Pt10Draw.
        this.mButtonMultipleText.text = 11.ToString() + "回：";
        this.mButtonMultipleOncePayText.text = "×" + _data.Pt10Draw.ToString("#,###0") + str2;
    }

    /// <summary>
    /// Each assignment re-runs SetGachaData, even for the same object, which hides the banner and
    /// starts a new banner load.
    /// </summary>
    public GachaData data
    {
        get =>
            this.mGachaData;
        set
        {
            this.mGachaData = value;
            this.SetGachaData(this.mGachaData);
        }
    }

    public Navi GetNavi =>
        this.mNavi;

    public Transform myTransform
    {
        get =>
            this.mTransform;
        private set => 
            this.mTransform = value;
    }

    /// <summary>
    /// Vector3 is a struct, so the position is copied, changed and written back; x and z are kept.
    /// </summary>
    public float positionY
    {
        get =>
            this.mTransform.localPosition.y;
        set
        {
            Vector3 localPosition = this.mTransform.localPosition;
            localPosition.y = value;
            this.mTransform.localPosition = localPosition;
        }
    }

    [Serializable]
    public class Navi
    {
        [SerializeField]
        private GameObject window;
        [SerializeField]
        private UIButton mBtPrev;
        [SerializeField]
        private UIButton mBtNext;

        /// <summary>
        /// Hide is Show(false); both only toggle the navigation window object.
        /// </summary>
        public void Show(bool bl = true)
        {
            this.window.gameObject.SetActive(bl);
        }

        public void Hide()
        {
            this.Show(false);
        }

        public void ShowBtNext(bool bl)
        {
            this.mBtNext.gameObject.SetActive(bl);
        }

        public void ShowBtPrevious(bool bl)
        {
            this.mBtPrev.gameObject.SetActive(bl);
        }
    }

    [Serializable]
    public class NaviTitle
    {
        [SerializeField]
        private UISprite mFrame;
        [SerializeField]
        private UILabel mTitle;

        public string text
        {
            get => this.mTitle.text;
            set => this.mTitle.text = value;
        }

        public Color FrameColor
        {
            get => this.mFrame.color;
            set => this.mFrame.color = value;
        }

        public Color TitleColor
        {
            get => this.mTitle.color;
            set => this.mTitle.color = value;
        }
    }

    [Serializable]
    private partial class BannerInfo
    {
        [SerializeField]
        private UISprite mBanner;

        public UISprite sprite =>
            this.mBanner;

        public bool visible
        {
            get => 
                this.mBanner.gameObject.activeSelf;
            set => 
                this.mBanner.gameObject.SetActive(value);
        }

        /// <summary>
        /// Adds a UIAtlas to the banner object that uses a copied material. Setting mainTexture in
        /// update then changes only this panel's banner, and the atlas shared by other sprites is
        /// left alone.
        /// </summary>
        public void init()
        {
            GameObject gameObject = this.mBanner.gameObject;
            UIAtlas atlas = gameObject.AddComponent<UIAtlas>();
            atlas.replacement = this.mBanner.atlas.replacement;
            atlas.material = UnityEngine.Object.Instantiate(this.mBanner.atlas.material) as Material;
            this.mBanner.atlas = atlas;
        }

        /// <summary>
        /// Makes the banner visible and swaps the texture on this panel's own material.
        /// </summary>
        public void update(Texture2D tex, string url)
        {
            this.visible = true;
            this.mBanner.atlas.material.mainTexture = tex;
        }
    }
}
