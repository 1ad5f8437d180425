/*
 * Drives the gacha result screen. Awake builds a pool of 11 result slots. Init lays out either an
 * 11-slot grid or a single slot and resets the playback index. Play steps through the results with
 * Next. Below SR, each result is revealed and the next follows 0.5 s later. SR or above goes to
 * the GachaOpen cut-in and then the troop status screen, and playback waits for Continue. After
 * the last result the close button appears; accepting shows any bonus items first, then fades out
 * and raises closeEvt.
 */
using System;
using System.Collections;
using Share;
using UnityEngine;

public partial class GUI_TownB_GachaResult : MonoBehaviour
{
    [SerializeField]
    private UIPanel window;
    [SerializeField]
    private Transform mGachaResultRoot;
    [SerializeField]
    private GUI_TownB_MainContentController mainContentsCtrler;
    [SerializeField]
    private GUI_TownB_GachaResultTroops mCacheTroop;
    [SerializeField]
    private Transform mGachaTroopsRoot;
    [SerializeField]
    private UIButton mCloseButton;
    [SerializeField]
    private UILabel mGachaNameLabel;
    private TurnGachaData[] datas;
    private ReceivedItemInformation[] mBonusItems;
    private GUI_TownB_GachaResultTroops[] mTroops;
    private bool mIsContinuedGacha;
    private int mPlayingIndex;
    private GUI_TownB_Fade mContentFader;
    /// <summary>
    /// True from Play until FinishOpen runs after the last result.
    /// </summary>
    public bool isOpening;
    /// <summary>
    /// Starting with an empty delegate lets Close invoke closeEvt without a null check.
    /// </summary>
    public event Action closeEvt = delegate { };

    private void Awake()
    {
        this.mContentFader = this.mainContentsCtrler.fade;
        // The pool size is fixed at 11. Slot 0 is the slot assigned in the scene, and slots 1 to
        // 10 are copies added under mGachaTroopsRoot.
        this.mTroops = new GUI_TownB_GachaResultTroops[11];
        this.mTroops[0] = this.mCacheTroop;
        int i = 1;
        while (i < 11)
        {
            GameObject obj1 = NGUITools.AddChild(this.mGachaTroopsRoot.gameObject, this.mCacheTroop.gameObject);
            obj1.name = "Gacha" + i;
            this.mTroops[i] = obj1.GetComponent<GUI_TownB_GachaResultTroops>();
            i++;
        }
    }

    public void Init(GACHA_TYPE gachaType, TurnGachaData[] new_datas, ReceivedItemInformation[] bonusDatas)
    {
        this.mGachaResultRoot.gameObject.SetActive(true);
        this.mCloseButton.gameObject.SetActive(false);
        this.datas = new_datas;
        this.mBonusItems = bonusDatas;
        // Any result count above one is laid out as 11 draws; the loop reads datas[0] through
        // datas[10], so that case needs at least 11 entries.
        this.mIsContinuedGacha = this.datas.Length > 1;
        float num = 140f;
        if (this.mIsContinuedGacha)
        {
            this.mGachaNameLabel.text = "11連" + this.GetGachaName(gachaType) + "結果";
            int j = 0;
            while (j < 11)
            {
                float num2;
                float num3;
                // With spacing 140, slots 0–5 form the top row at y 70 with x = −350 + 140·j,
                // running from −350 to 350. Slots 6–10 form the bottom row at y −70 with x = −280
                // + 140·(j−6), running from −280 to 280. This staggers the bottom row by half a
                // slot.
                num2 = (-num * 2f) + (num * (j % 6));
                if (j < 6)
                {
                    num3 = -num * 0.5f;
                }
                else
                {
                    num3 = 0f;
                }
                float x = num2 + num3;
                if (j < 6)
                {
                    num3 = num * 0.5f;
                }
                else
                {
                    num3 = -num * 0.5f;
                }
                float y = num3;
                this.mTroops[j].transform.localPosition = new Vector3(x, y, 0f);
                this.mTroops[j].Init(datas[j]);
                this.mTroops[j].gameObject.SetActive(true);
                j++;
            }
        }
        else
        {
            this.mGachaNameLabel.text = this.GetGachaName(gachaType) + "結果";
            int i = 0;
            while (i < 11)
            {
                bool flag = i == 0;
                this.mTroops[i].gameObject.SetActive(flag);
                if (flag)
                {
                    // For a single result only slot 0 is active, placed at Vector3.one.
                    this.mTroops[i].transform.localPosition = Vector3.one;
                    this.mTroops[i].Init(datas[i]);
                }
                i++;
            }
        }
        this.mPlayingIndex = 0;
    }

    public void Play()
    {
        this.isOpening = true;
        this.Next();
    }

    public void Continue()
    {
        // Resumes after the SR-or-above path, which stopped without advancing. The slot is opened
        // without particles, the result views are shown again, and Next runs 0.5 s later.
        this.mTroops[this.mPlayingIndex].Open(false);
        this.window.gameObject.SetActive(true);
        this.mGachaResultRoot.gameObject.SetActive(true);
        this.mPlayingIndex++;
        base.StartCoroutine(this.Wait(new Action(this.Next), 0.5f));
    }

    private string GetGachaName(GACHA_TYPE gachaType)
    {
        if (gachaType == GACHA_TYPE.FRIEND)
        {
            return "フレンドガチャ";
        }
        if (gachaType == GACHA_TYPE.RARE)
        {
            return "レアガチャ";
        }
        if (gachaType != GACHA_TYPE.EVENT)
        {
            // For an unknown type the name is null, so the label shows only the suffix text.
            return null;
        }
        return "イベントガチャ";
    }

    private void Next()
    {
        if (this.mPlayingIndex >= this.datas.Length)
        {
            this.FinishOpen();
        }
        else
        {
            GUI_TownB_GachaResultTroops resultTroop = this.mTroops[this.mPlayingIndex];
            TurnGachaData turnGachaData = this.datas[this.mPlayingIndex];
            // The index is not advanced on this path, so the sequence stalls at this slot until
            // Continue is called.
            if (turnGachaData.Rarity >= RARITY.SR)
            {
                int characterIllustID = this.datas[this.mPlayingIndex].TroopsInfo.ParamInfo.No;
                RARITY trueRarity = this.datas[this.mPlayingIndex].Rarity;
                string troopName = this.datas[this.mPlayingIndex].TroopsInfo.ParamInfo.GetTroopsLevel1Data().Name;
                GachaOpen GachaOpenInstance = SingletonMonoBehaviour<GachaOpen>.Instance;
                GachaOpenInstance.Play(characterIllustID, trueRarity, troopName, () => SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.mShadow = false, () => this.OnCompleteGachaOpen());
            }
            else
            {
                resultTroop.Open(true);
                this.mPlayingIndex++;
                base.StartCoroutine(this.Wait(new Action(this.Next), 0.5f));
            }
        }
    }

    private void OnCompleteGachaOpen()
    {
        // Hides the result views and disables the town buttons while the troop status screen plays
        // the acting view for the current result.
        this.window.gameObject.SetActive(false);
        this.mGachaResultRoot.gameObject.SetActive(false);
        this.mainContentsCtrler.isTownButtonEnabled = false;
        this.mainContentsCtrler.getContents<GUI_TownB_TroopsStatus>().ShowActing(this.datas[this.mPlayingIndex].TroopsLevel1Data);
    }

    private void FinishOpen()
    {
        this.isOpening = false;
        this.mCloseButton.gameObject.SetActive(true);
    }

    public void OnClickAcceptButton()
    {
        // When there are bonus items, Close is passed as the bonus window's callback, so closing
        // waits until that window finishes.
        if (this.mBonusItems.Length == 0)
        {
            this.Close();
        }
        else
        {
            GUI_TownB_GetItem recentlyGetItemWindow = GUI_TownB_AlertWindowEx.Instance.contents.alertLoginBonusItem;
            recentlyGetItemWindow.depth = 1000;
            recentlyGetItemWindow.show(RECEIVED_ITEM_VIEW_TYPE.GACHA, "おまけ獲得", this.mBonusItems, new Action(this.Close));
        }
    }

    private void Close()
    {
        // Town buttons are re-enabled immediately, before the fade starts.
        this.mainContentsCtrler.isTownButtonEnabled = true;
        // Fades out over 0.2 s, then raises closeEvt and hides the result views while the screen
        // is faded. It then fades back in over 0.2 s.
        this.mContentFader.fadeout(0.2f, delegate {
            this.closeEvt();
            this.window.gameObject.SetActive(false);
            this.mGachaResultRoot.gameObject.SetActive(false);
            this.mContentFader.fadeIn(0.2f, null);
        });
    }

    private IEnumerator Wait(Action action, float time)
    {
        yield return new WaitForSeconds(time);
        action();
    }
}
