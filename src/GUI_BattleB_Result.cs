/*
 * Runs the post-battle result screen as a tap-driven sequence. StartResult fills labels, reward
 * lists and section headers from a ShareBattleResult, and each later tap calls Next, which walks a
 * step counter. The steps are kingdom rank-up, then each troop level-up, then sliding the summary
 * out and the reward sections in, opening gained troops one by one, an optional versus-point
 * display, and finally reversing the intro tweens and firing the shared next-state event. The tap
 * button's enabled flag serves as the input lock: every animation disables it, and its completion
 * callback enables it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GUI_BattleB_Result : MonoBehaviour
{
    [SerializeField]
    private UIEventTrigger tapToNext;

    [SerializeField]
    private UIPanel resultPanel;

    [SerializeField]
    private Animator anim;

    [SerializeField]
    private GUI_BattleB_ResultMessage message;

    [SerializeField]
    private UIProgressBar kingdomExpProgressBar;

    [SerializeField]
    private UIProgressBar personalRatingProgressBar;

    [SerializeField]
    private GUI_BattleB_TroopsExpSlot[] slots;

    [SerializeField]
    private GUI_BattleB_TroopsExpSlot skuSlot;

    [SerializeField]
    private UIProgressBar skuSlotProgressBar;

    [SerializeField]
    private GUI_BattleB_TroopsGetSlot[] getTroopsSlots;

    private GUI_TownB_ItemInfoViewS[] itemViewSsForMaterial;

    private GUI_TownB_ItemInfoViewS[] itemViewSsForWeapon;

    private GUI_TownB_ItemInfoViewS[] itemViewSsForCrystal;

    [SerializeField]
    private Transform[] contentsInIndex;

    [SerializeField]
    private GUI_TownB_TroopsStatus troopsStatus;

    [SerializeField]
    private GUI_TownB_Navigate naviGate;

    [SerializeField]
    private UIButton naviGateBackButton;

    [SerializeField]
    private GUI_BattleB_ColorFade colorFade;

    [SerializeField]
    private TweenPosition[] tweenPositions;

    [SerializeField]
    private TweenScale[] tweenScales;

    [SerializeField]
    private GameObject itemViewSPrefab;

    [SerializeField]
    private Transform itemViewSsForMaterialRoot;

    [SerializeField]
    private Transform itemViewSsForCrystalRoot;

    [SerializeField]
    private Transform itemViewSsRoot;

    [SerializeField]
    private GUI_BattleB_VersusPointChange versusPointChange;

    [SerializeField]
    private GameObject buttonToSkip;

    private ShareBattleResult result;

    /// <summary>
    /// Set once the kingdom rank-up animation has been started, so Next does not play it again on
    /// later taps.
    /// </summary>
    private bool rankUpFlag;

    /// <summary>
    /// Step counter for Next: 0 is the level-up phase, 1 to 4 select contentsInIndex[3] to [6], and
    /// 5 moves to the versus-point step.
    /// </summary>
    private int contentsCounter;

    /// <summary>
    /// Index into result.troopResults where the next search for a troop level-up begins.
    /// </summary>
    private int showAnimSlotIndex;

    /// <summary>
    /// True when no reward section has data, so Next jumps straight to the versus-point step after
    /// the level-ups.
    /// </summary>
    private bool isShowedBeforeContent;

    /// <summary>
    /// iTween arguments that slide a content to local x 0 and then re-enable tapping through
    /// OnCompleteTweenToTapToNext.
    /// </summary>
    private Hashtable hideBeforeTweenHash;

    /// <summary>
    /// Same slide as hideBeforeTweenHash, but on completion it starts opening the gained troops
    /// through OnCompleteTweenToTroops.
    /// </summary>
    private Hashtable showTroopsSlotHash;

    /// <summary>
    /// While true, a tap only sets skipOpeningTroops and does not advance Next.
    /// </summary>
    private bool isOpeningAnim;

    private UIEventTrigger buttonToSkipEventTrigger;

    /// <summary>
    /// Index into getTroopsSlots of the next gained troop to open.
    /// </summary>
    private int troopsOpenIndex;

    /// <summary>
    /// Set on the first tap after the level-up phase, when the message advances and the summary
    /// slides out.
    /// </summary>
    private bool isCompleteAllTroops;

    /// <summary>
    /// Once set by a tap, the remaining troops open without the half-second pause between them.
    /// </summary>
    private bool skipOpeningTroops;

    [SerializeField]
    private Transform itemViewSsForTroopsRoot;

    [SerializeField]
    private GameObject itemViewSsForTroops;

    [SerializeField]
    private GameObject resultIndex;

    [SerializeField]
    private Transform resultIndexContentRoot;

    [SerializeField]
    private UIButton tapToNextButton;

    [SerializeField]
    private UIWidget skipUI;

    [SerializeField]
    private UISprite[] indexText;

    [SerializeField]
    private UISprite materialContentsBg;

    [SerializeField]
    private UILabel totalKingdomExp;

    [SerializeField]
    private UILabel totalPersonalRating;

    [SerializeField]
    private UILabel kingdomRank;

    [SerializeField]
    private UISprite rankUp;

    [SerializeField]
    private UILabel zeny;

    [SerializeField]
    private UILabel rp;

    [SerializeField]
    private UILabel rank;

    [SerializeField]
    private UILabel[] rankUnlocks;

    [SerializeField]
    private UILabel troopsLevel;

    [SerializeField]
    private UILabel skill1;

    [SerializeField]
    private UILabel skill2;

    [SerializeField]
    private UILabel kizuna;

    [SerializeField]
    private UILabel cost;

    /// <summary>
    /// Holds the fairy texture shown on the result screen.
    /// </summary>
    [SerializeField]
    private Mokkuri mokkuri;

    /// <summary>
    /// リザルトに表示する妖精
    /// </summary>
    [Serializable]
    private class Mokkuri
    {
        public UITexture fairy;

        public Material fairyMaterial
        {
            get { return this.fairy.material; }
        }
    }

    /// <summary>
    /// The skip button gets an event trigger here so that the troop status screen can bind its
    /// close handler to it. The views built here are the item views for materials, weapons and
    /// crystals, and each one has its count caption set.
    /// </summary>
    void Awake()
    {
        this.buttonToSkipEventTrigger = this.buttonToSkip.AddComponent<UIEventTrigger>();
        this.SetUpItemView();
        // Only the tween's end position is given, so it moves from wherever the content was placed
        // in the scene to local x 0.
        hideBeforeTweenHash = iTween.Hash("x", 0f, "islocal", true, "time", 0.2f, "oncomplete", "OnCompleteTweenToTapToNext", "oncompletetarget", base.gameObject);
        this.showTroopsSlotHash = iTween.Hash("x", 0f, "islocal", true, "time", 0.2f, "oncomplete", "OnCompleteTweenToTroops", "oncompletetarget", base.gameObject);

        foreach (var s in this.itemViewSsForMaterial)
        {
            s.setStoreTitle("獲得数");
        }

        foreach (var s in this.itemViewSsForWeapon)
        {
            s.setStoreTitle("獲得数");
        }

        foreach (var s in this.itemViewSsForCrystal)
        {
            s.setStoreTitle("獲得数");
        }

    }

    /// <summary>
    /// Gives the fairy its own copy of the material before the textures are assigned, so the change
    /// does not reach other renderers that share the original material.
    /// </summary>
    public void SetFairyImage(Texture2D texture, Texture2D alpha)
    {
        this.mokkuri.fairy.material = new Material(this.mokkuri.fairy.material);
        this.mokkuri.fairyMaterial.SetTexture("_MainTex", texture);
        this.mokkuri.fairyMaterial.SetTexture("_AlphaTex", alpha);
    }

    /// <summary>
    /// Taps are bound to OnClickTapToNext for the whole result, until ShowVersusPoint or
    /// CloseResult rebinds them.
    /// </summary>
    public void StartResult(ShareBattleResult result, string[] fairyMessage)
    {
        EventDelegate.Set(this.tapToNext.onClick, new EventDelegate.Callback(this.OnClickTapToNext));
        this.resultPanel.gameObject.SetActive(true);

        this.message.Texts = fairyMessage;
        StartCoroutine(this.StartResultCoroutine(result));
    }

    /// <summary>
    /// Fills every label and reward section at once, then stacks only the visible section headers
    /// vertically.
    /// </summary>
    IEnumerator StartResultCoroutine(ShareBattleResult result)
    {
        this.showAnimSlotIndex = 0;
        this.result = result;

        // The format adds group separators and keeps at least one digit, e.g. 1234567 shows as
        // "1,234,567" and 0 shows as "0".
        this.totalKingdomExp.text = result.totalKingdomExp.ToString("#,###0");
        this.totalPersonalRating.text = result.totalPersonalRating.ToString("#,###0");
        this.kingdomExpProgressBar.value = result.kingdomExpGauge;
        this.kingdomRank.text = result.kingdomRank.ToString();

        this.rankUp.enabled = !(result.levelUpKingdomRank == null);

        this.zeny.text = result.zeny.ToString("#,###0");
        this.rp.text = result.rp.ToString("#,###0");

        // Slots are matched to troop results by position, so troopResults needs at least as many
        // entries as there are slots.
        for (int i = 0; i < this.slots.Length; i++)
        {
            this.slots[i].troopsResult = result.troopResults[i];
        }

        // 進化素材
        bool flag1 = SetGetEvolutionMaterialField(result.getEvolutionMaterials);
        bool flag2 = SetGetWeaponField(result.getWeapons);
        bool flag3 = SetGetTroopsField(result.getTroops);
        bool flag4 = SetGetCrystalField(result.getCrystal);

        List<UISprite> indexTexts = new List<UISprite>();

        if (flag1)
        {
            indexTexts.Add(this.indexText[0]);
        }

        if (flag2)
        {
            indexTexts.Add(this.indexText[1]);
        }

        if (flag3)
        {
            indexTexts.Add(this.indexText[2]);
        }

        if (flag4)
        {
            indexTexts.Add(this.indexText[3]);
        }

        // Waits one frame before the headers are repositioned, after their sizes were changed
        // above.
        yield return 0;

        // Each visible header is placed under the previous one, starting at the first header's y.
        // For example, a start y of 0 and heights 100 and 80 put the headers at 0, -100 and -180.
        if (indexTexts.Count > 0)
        {
            float pos = this.indexText[0].transform.localPosition.y;

            for (int i = 0; i < indexTexts.Count; i++)
            {
                Vector3 temp = indexTexts[i].transform.localPosition;
                temp.y = pos;
                indexTexts[i].transform.localPosition = temp;
                pos = pos - indexTexts[i].height;
            }
        }
        else
        {
            isShowedBeforeContent = true;
        }
    }

    /// <summary>
    /// Public entry point that runs the first step of the sequence.
    /// </summary>
    public void OnCompleteStartResult()
    {
        Next();
    }

    /// <summary>
    /// Runs one step of the result sequence per call. Each step that starts an animation returns
    /// early, and that animation's completion enables tapping again.
    /// </summary>
    private void Next()
    {
        if (this.contentsCounter == 0)
        {
            this.tapToNextButton.enabled = false;
            anim.Play("Empty");
            // The kingdom rank-up plays before any troop level-up and only once. The following
            // taps fall through to the troop search.
            if (result.levelUpKingdomRank != null && !this.rankUpFlag)
            {
                this.LevelUpKingdomRankAnim();
                return;
            }
            else
            {
                // Finds the next troop with level-up info at or after showAnimSlotIndex and shows
                // its old values. LevelUpTroopsAnim moves the index past it, so each troop plays
                // once.
                for (int i = this.showAnimSlotIndex; i < this.result.troopResults.Length; i++)
                {
                    if (this.result.troopResults[i].levelUpTroopsInfo != null)
                    {
                        this.showAnimSlotIndex = i;
                        var result = this.result.troopResults[i];
                        this.skuSlot.slotIndex = i;
                        this.skuSlot.troopsResult = result;

                        var temp = this.result.troopResults[i].levelUpTroopsInfo;
                        this.troopsLevel.text = "[504020]" + temp.oldLv + "[-]";
                        this.skill1.text = "[504020]" + temp.oldSLv + "[-]";
                        this.skill2.text = "[504020]" + temp.oldSLv2 + "[-]";
                        this.kizuna.text = "[504020]" + temp.oldCombatPower + "[-]";
                        this.cost.text = "[504020]" + temp.oldCost + "[-]";
                        this.skuSlotProgressBar.value = temp.expGauge;

                        this.LevelUpTroopsAnim();
                        return;
                    }
                }

                // No level-ups remain: leave the level-up phase and, at the end of this call,
                // re-enable tapping so the next tap begins sliding the summary out.
                this.skipUI.gameObject.SetActive(false);
                this.contentsCounter = 1;
            }
        }
        else if (!this.isShowedBeforeContent)
        {
            this.tapToNextButton.enabled = false;
            // The first tap in this phase advances the fairy message and slides the summary
            // contents out. HideBeforeContent then calls Next again when the slide finishes.
            if (!this.isCompleteAllTroops)
            {
                this.message.Next();
                this.isCompleteAllTroops = true;
                this.HideBeforeContent();
                return;
            }
            else
            {
                // Each branch slides one content in and returns. An inactive content is skipped by
                // bumping the counter and testing the next branch in the same call.
                if (this.contentsCounter == 1)
                {
                    if (this.contentsInIndex[3].gameObject.activeSelf)
                    {
                        iTween.MoveTo(this.contentsInIndex[3].gameObject, this.hideBeforeTweenHash);
                        this.contentsCounter++;
                        return;
                    }

                    this.contentsCounter++;
                }

                if (this.contentsCounter == 2)
                {
                    if (this.contentsInIndex[4].gameObject.activeSelf)
                    {
                        iTween.MoveTo(this.contentsInIndex[4].gameObject, this.hideBeforeTweenHash);
                        this.contentsCounter++;
                        return;
                    }

                    this.contentsCounter++;
                }

                if (this.contentsCounter == 3)
                {
                    // This content holds the gained troops. Its slide uses showTroopsSlotHash,
                    // which starts opening the troops instead of re-enabling tapping.
                    if (this.contentsInIndex[5].gameObject.activeSelf)
                    {
                        iTween.MoveTo(this.contentsInIndex[5].gameObject, this.showTroopsSlotHash);
                        this.contentsCounter++;
                        return;
                    }

                    this.contentsCounter++;
                }

                if (this.contentsCounter == 4)
                {
                    if (this.contentsInIndex[6].gameObject.activeSelf)
                    {
                        iTween.MoveTo(this.contentsInIndex[6].gameObject, this.hideBeforeTweenHash);
                        this.contentsCounter++;
                        return;
                    }

                    this.contentsCounter++;
                }

                if (this.contentsCounter == 5)
                {
                    this.ShowVersusPoint();
                    return;
                }
            }

        }
        else
        {
            // No reward sections were filled, so the content slides are skipped entirely.
            this.ShowVersusPoint();

            return;
        }

        this.tapToNextButton.enabled = true;
    }

    /// <summary>
    /// Slides contentsInIndex[0] to [2] left to x -920, with starts delayed by 0, 0.1 and 0.2
    /// seconds. Only the last tween, which starts last and has the same 0.2 s length, calls Next,
    /// so Next runs once after about 0.4 seconds.
    /// </summary>
    private void HideBeforeContent()
    {
        for (int i = 0; i < 3; i++)
        {
            if (i < 2)
            {
                iTween.MoveTo(this.contentsInIndex[i].gameObject, iTween.Hash("x", -920f, "islocal", true, "time", 0.2f, "delay", 0.1f * i));
            }
            else
            {
                iTween.MoveTo(this.contentsInIndex[i].gameObject, iTween.Hash("x", -920f, "islocal", true, "time", 0.2f, "delay", 0.1f * i, "oncomplete", "Next", "oncompletetarget", base.gameObject));
            }
        }
    }

    /// <summary>
    /// With versus-point info, a tap skips that animation instead of advancing. When the animation
    /// finishes, the result closes.
    /// </summary>
    private void ShowVersusPoint()
    {
        if (this.result.versusPointInfo != null)
        {
            EventDelegate.Set(this.tapToNext.onClick, new EventDelegate.Callback(this.versusPointChange.Skip));
            this.skipUI.gameObject.SetActive(true);
            this.versusPointChange.Show(this.result.versusPointInfo, delegate()
            {
                this.skipUI.gameObject.SetActive(false);
                CloseResult();
            });
        }
        else
        {
            this.CloseResult();
        }
    }

    /// <summary>
    /// Clears the tap binding first, so no further taps reach Next or Skip during the closing
    /// animation.
    /// </summary>
    private void CloseResult()
    {
        EventDelegate.Set(this.tapToNext.onClick, (EventDelegate.Callback)null);
        StartCoroutine(CloseResultCoroutine());
    }

    IEnumerator CloseResultCoroutine()
    {
        // Clears the finish callbacks before reversing, so their forward-play callbacks do not
        // fire while the tweens run backward.
        foreach (var s in this.tweenPositions)
        {
            s.onFinished.Clear();
            s.PlayReverse();
        }

        foreach (var s in this.tweenScales)
        {
            // The delay is zeroed so the scale tweens reverse at once and end within the
            // one-second wait below.
            s.delay = 0f;
            s.onFinished.Clear();
            s.PlayReverse();
        }

        yield return new WaitForSeconds(1f);

        EventDelegate.Execute(SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.onNextState);
    }

    private void OnCompleteTweenToTapToNext()
    {
        this.tapToNextButton.enabled = true;
    }

    /// <summary>
    /// Re-entered after each troop opens, so it loops until troopsOpenIndex reaches
    /// getTroops.Length. After that it clears isOpeningAnim and lets taps advance Next again.
    /// </summary>
    private void OnCompleteTweenToTroops()
    {
        if (this.troopsOpenIndex < this.result.getTroops.Length)
        {
            this.isOpeningAnim = true;
            StartCoroutine(OpenTroops());
        }
        else
        {
            this.isOpeningAnim = false;
            this.tapToNextButton.enabled = true;
        }
    }

    /// <summary>
    /// Before skipping, the tap button is enabled so that a tap during the pause can set
    /// skipOpeningTroops, since OnClickTapToNext ignores taps while the button is disabled.
    /// </summary>
    IEnumerator OpenTroops()
    {
        if (!this.skipOpeningTroops)
        {
            this.tapToNextButton.enabled = true;

            yield return new WaitForSeconds(0.5f);
        }

        // A new troop opens its slot and then shows the status screen, and the loop resumes only
        // when that screen is closed. Other troops open and advance at once.
        if (this.getTroopsSlots[this.troopsOpenIndex].isNew)
        {
            this.getTroopsSlots[this.troopsOpenIndex].Open();
            yield return new WaitForSeconds(0.5f);
            this.OpenTroopsStatus(getTroopsSlots[this.troopsOpenIndex].troopsData, delegate()
            {
                this.troopsOpenIndex++;
                OnCompleteTweenToTroops();
            });
        }
        else
        {
            this.getTroopsSlots[this.troopsOpenIndex].Open();
            this.troopsOpenIndex++;
            OnCompleteTweenToTroops();
        }
    }

    /// <summary>
    /// Shows the new rank and one unlock label for each new building name. For example, with three
    /// labels and one name, the first label shows it and the other two are hidden.
    /// </summary>
    private void LevelUpKingdomRankAnim()
    {
        var l = this.result.levelUpKingdomRank;

        this.skipUI.gameObject.SetActive(true);
        this.rank.text = l.afterKingdomRank;
        for (int i = 0; i < this.rankUnlocks.Length; i++)
        {
            if (l.newBuildingNames.Length > i)
            {
                this.rankUnlocks[i].gameObject.SetActive(true);
                this.rankUnlocks[i].text = "[504020]" + l.newBuildingNames[i] + "[-]";
            }
            else
            {
                this.rankUnlocks[i].gameObject.SetActive(false);
            }
        }

        this.rankUpFlag = true;
        // The animation is capped at one second, after which the callback re-enables tapping.
        StartCoroutine(PlayAnim("RankUp_01", OnCompleteRankUpAnim, 1f));

        ShareAction.Instance.GameAction(Share.ACTION.OTHER, "KingdomRankUp");
    }

    private void LevelUpTroopsAnim()
    {
        this.skipUI.gameObject.SetActive(true);
        // Advanced before the animation, so the search in Next resumes after this troop.
        this.showAnimSlotIndex++;
        StartCoroutine(PlayAnim("LevelUp_01", OnCompleteRankUpAnim, 1f));

        ShareAction.Instance.GameAction(Share.ACTION.OTHER, "TroopsLevelUp");
    }

    /// <summary>
    /// Fills up to six material views and hides the rest. The background grows by 70 per row of
    /// two, e.g. three materials give Ceil(1.5) = 2 rows, which is 140.
    /// </summary>
    private bool SetGetEvolutionMaterialField(ShareBattleResult.GetEvolutionMaterials[] getEvolutionMaterials)
    {
        bool flag = getEvolutionMaterials != null && getEvolutionMaterials.Length > 0;

        this.indexText[0].gameObject.SetActive(flag);

        if (!flag)
        {
            return flag;
        }

        for (int i = 0; i < this.itemViewSsForMaterial.Length; i++)
        {
            if (i < getEvolutionMaterials.Length)
            {
                this.itemViewSsForMaterial[i].transform.parent.gameObject.SetActive(true);
                this.itemViewSsForMaterial[i].setItemMaterial(getEvolutionMaterials[i].data, getEvolutionMaterials[i].counts, true);
            }
            else
            {
                this.itemViewSsForMaterial[i].transform.parent.gameObject.SetActive(false);
            }
        }

        this.materialContentsBg.height = (int)(Mathf.Ceil(getEvolutionMaterials.Length * 0.5f) * 70f);

        return flag;
    }

    /// <summary>
    /// Fills up to two weapon views and hides the unused ones. It returns whether any weapon was
    /// gained, which decides whether the weapon header is shown.
    /// </summary>
    private bool SetGetWeaponField(ShareBattleResult.GetWeapons[] getWeapons)
    {
        bool flag = getWeapons != null && getWeapons.Length > 0;

        this.indexText[1].gameObject.SetActive(flag);

        if (!flag)
        {
            return flag;
        }

        for (int i = 0; i < this.itemViewSsForWeapon.Length; i++)
        {
            if (i < getWeapons.Length)
            {
                this.itemViewSsForWeapon[i].transform.parent.gameObject.SetActive(true);
                this.itemViewSsForWeapon[i].setWeapon(getWeapons[i].data, getWeapons[i].grade, getWeapons[i].num, getWeapons[i].isNew);
            }
            else
            {
                this.itemViewSsForWeapon[i].transform.parent.gameObject.SetActive(false);
            }
        }

        return flag;
    }

    /// <summary>
    /// Assigns each gained troop to a slot and hides the unused slots. The slots are only opened
    /// later, by OpenTroops.
    /// </summary>
    private bool SetGetTroopsField(ShareBattleResult.GetTroops[] getTroops)
    {
        bool flag = getTroops != null && getTroops.Length > 0;

        this.indexText[2].gameObject.SetActive(flag);

        if (!flag)
        {
            return flag;
        }

        for (int i = 0; i < this.getTroopsSlots.Length; i++)
        {
            if (i < getTroops.Length)
            {
                this.getTroopsSlots[i].gameObject.SetActive(true);
                this.getTroopsSlots[i].isNew = getTroops[i].isNew;
                this.getTroopsSlots[i].troopsData = getTroops[i].data;
            }
            else
            {
                this.getTroopsSlots[i].gameObject.SetActive(false);
            }
        }

        // More than seven troops shrink the content root so that all slots of width 122 fit the
        // width of seven. At scale 1 with 10 troops, this gives 854 / 1220 = 0.7, and the header
        // height becomes (int)85.4 + 39 = 124.
        if (getTroops.Length > 7)
        {
            int w = 122;
            float g = w * 7 * this.resultIndexContentRoot.localScale.x;
            int length = w * getTroops.Length;
            float scale = g / length;
            this.resultIndexContentRoot.localScale = new Vector3(scale, scale, 1);
            indexText[2].height = (int)(w * scale) + 39;
        }

        return flag;
    }

    /// <summary>
    /// Fills up to two crystal views and hides the rest. It returns whether any crystal was gained.
    /// </summary>
    private bool SetGetCrystalField(ShareBattleResult.GetCrystal[] getCrystal)
    {
        bool flag = getCrystal != null && getCrystal.Length > 0;

        this.indexText[3].gameObject.SetActive(flag);

        if (!flag)
        {
            return flag;
        }

        for (int i = 0; i < this.itemViewSsForCrystal.Length; i++)
        {
            if (i < getCrystal.Length)
            {
                this.itemViewSsForCrystal[i].transform.parent.gameObject.SetActive(true);
                this.itemViewSsForCrystal[i].setCrystal(getCrystal[i]);
            }
            else
            {
                this.itemViewSsForCrystal[i].transform.parent.gameObject.SetActive(false);
            }
        }

        return flag;
    }

    public void OnCompleteRankUpAnim()
    {
        this.tapToNextButton.enabled = true;
    }

    public void OnCompleteLevelUpAnim()
    {
        this.tapToNextButton.enabled = true;
    }

    /// <summary>
    /// A disabled tap button means an animation is still running, so the tap is ignored. During
    /// troop opening, a tap only turns on skipping.
    /// </summary>
    public void OnClickTapToNext()
    {
        if (!this.tapToNextButton.enabled)
        {
            return;
        }

        if (this.isOpeningAnim)
        {
            this.skipOpeningTroops = true;
            return;
        }

        // Disabled before Next, so the step Next starts decides when tapping comes back.
        this.tapToNextButton.enabled = false;
        this.Next();

        ShareAction.Instance.GameAction(Share.ACTION.TAP, "NextResult");
    }

    /// <summary>
    /// Waits two frames after enabling the animator, then plays the state. It waits for the state
    /// to start and then to end, with one timer for both waits, so the action runs no later than
    /// waitMaxTime after playback begins, even if the clip is longer.
    /// </summary>
    IEnumerator PlayAnim(string animName, System.Action action, float waitMaxTime = 3f)
    {
        this.anim.enabled = true;

        yield return 0;

        yield return 0;

        // アニメーションの再生
        this.anim.Play(animName);

        // アニメの再生が遅い場合非アクティブを回避する
        if (this.anim.speed == 0)
        {
            this.anim.speed = 1;
        }

        float time = 0f;

        // アニメの開始を待つ
        while (!IsPlaying(animName) && time < waitMaxTime)
        {
            yield return null;
            time += Time.deltaTime;
        }

        // アニメの終了を待つ
        while (IsPlaying(animName) && time < waitMaxTime)
        {
            yield return null;
            time += Time.deltaTime;
        }

        action();
    }

    /// <summary>
    /// Fades out, shows the troop's status page under a navigation title at the dark point, and
    /// fades back in. Once the fade has finished, the back button and skip button both lead to
    /// closing the page and then to prevAction.
    /// </summary>
    public void OpenTroopsStatus(Share.TroopsData data, System.Action prevAction)
    {
        this.colorFade.FadeOutIn(delegate()
        {
            this.naviGate.Push("武将ステータス");
            this.naviGate.gameObject.SetActive(true);

            this.troopsStatus.ShowTroopsDataOutsideTown(data);

            ShareAction.Instance.GameAction(Share.ACTION.OTHER, "ResultGetTroopsOpenStatus");
        }, delegate()
        {
            EventDelegate.Set(this.naviGateBackButton.onClick, new EventDelegate.Callback(() => OnClickTroopsStatusBackButton(prevAction)));
            EventDelegate.Set(this.buttonToSkipEventTrigger.onClick, new EventDelegate.Callback(() => OnClickTroopsStatusBackButton(prevAction)));
        });
    }

    /// <summary>
    /// Unbinds both buttons before the fade, so a second tap cannot start another fade. After the
    /// page is hidden, the action passed in runs.
    /// </summary>
    private void OnClickTroopsStatusBackButton(System.Action action)
    {
        EventDelegate.Set(this.naviGateBackButton.onClick, (EventDelegate.Callback)null);
        EventDelegate.Set(this.buttonToSkipEventTrigger.onClick, (EventDelegate.Callback)null);
        this.colorFade.FadeOutIn(delegate()
        {
            this.naviGate.Pop();
            this.naviGate.gameObject.SetActive(false);
            this.troopsStatus.hide();

        }, action);
    }

    /// <summary>
    /// Builds six material views in two columns at x 170 and 510, with rows at y = -35 - 70 * (i /
    /// 2): -35, -105 and -175. Weapon and crystal views get two each, at x -95 and 245 and y -55.
    /// </summary>
    private void SetUpItemView()
    {
        itemViewSsForMaterial = new GUI_TownB_ItemInfoViewS[6];

        for (int i = 0; i < 6; i++)
        {
            var obj = NGUITools.AddChild(this.itemViewSsRoot.gameObject, this.itemViewSPrefab);

            int x;
            if (i % 2 == 0)
            {
                x = 170;
            }
            else
            {
                x = 510;
            }

            float y = -35 - 70f * Mathf.Floor((float)(i / 2));

            obj.transform.localPosition = new Vector3(x, y, 0);

            itemViewSsForMaterial[i] = obj.GetComponentInChildren<GUI_TownB_ItemInfoViewS>();
        }

        this.itemViewSsForWeapon = new GUI_TownB_ItemInfoViewS[2];

        for (int i = 0; i < 2; i++)
        {
            // The weapon views are parented under itemViewSsForMaterialRoot.
            var obj = NGUITools.AddChild(this.itemViewSsForMaterialRoot.gameObject, this.itemViewSPrefab);

            int x;
            if (i % 2 == 0)
            {
                x = -95;
            }
            else
            {
                x = 245;
            }

            int y = -55;

            obj.transform.localPosition = new Vector3(x, y, 0);

            itemViewSsForWeapon[i] = obj.GetComponentInChildren<GUI_TownB_ItemInfoViewS>();
        }

        this.itemViewSsForCrystal = new GUI_TownB_ItemInfoViewS[2];

        for (int i = 0; i < 2; i++)
        {
            var obj = NGUITools.AddChild(this.itemViewSsForCrystalRoot.gameObject, this.itemViewSPrefab);

            int x;
            if (i % 2 == 0)
            {
                x = -95;
            }
            else
            {
                x = 245;
            }

            int y = -55;

            obj.transform.localPosition = new Vector3(x, y, 0);

            itemViewSsForCrystal[i] = obj.GetComponentInChildren<GUI_TownB_ItemInfoViewS>();
        }
    }

    /// <summary>
    /// Checks only the current state of animator layer 0, so during a transition it still reports
    /// the state being left.
    /// </summary>
    private bool IsPlaying(string animName)
    {
        return this.anim.GetCurrentAnimatorStateInfo(0).IsName(animName);
    }
}
