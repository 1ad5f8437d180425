/*
 * Shows the result of combining troops: a unit view, stat labels and an EXP gauge that step
 * through one TroopsLevelUpData entry per stage, then one skill level-up popup per gained skill
 * level, then a click that calls the close callback. Init must run after Awake has built the unit
 * view and before Play, which calls Next after one second unless skip already did. Next,
 * NextUpdate and NextComplete share _outputCount and _skillResultOutputCount as the position in
 * that sequence, and stages wait for the player by rebinding _nextTrigger's click to call Next
 * again. The skip button sets _skip and fires the current click handler, so stages jump to their
 * end values.
 */
using UnityEngine;
using System;
using System.Collections;
using Share;

public partial class GUI_TownB_TroopsCombineResult : MonoBehaviour
{
	/// <summary>
	/// One EXP stage of the result; level, skill, attack and sortie values are kept as display
	/// strings, while the three EXP numbers drive the gauge, which animates from currentExp down to
	/// currentPreExp against maxExp.
	/// </summary>
	public class TroopsLevelUpData
	{
		public string strLevel;
		public string strSkillLevel;
		public string strAttack;
		public string strSortieGauge;
		public int currentExp;
		public int currentPreExp;
		public int maxExp;
		public TroopsLevelUpData( string _strLevel = "1", string _strSkillLevel = "1", string _strAttack = "10", string _strSortieGauge = "100", int _currentExp = 1000, int _currentPreExp = 0, int _maxExp = 10000 )
		{
			strLevel = _strLevel;
			strSkillLevel = _strSkillLevel;
			strAttack = _strAttack;
			strSortieGauge = _strSortieGauge;
			currentExp = _currentExp;
			currentPreExp = _currentPreExp;
			maxExp = _maxExp;
		}
		
		/// <summary>
		/// EXP consumed in this stage, e.g. currentExp 1000 and currentPreExp 600 give 400.
		/// </summary>
		public int _nextExp
		{
			get
			{
				return currentExp - currentPreExp;
			}
		}
	}
	
	
	[SerializeField] Transform _unitSceneRoot = null;
	[SerializeField] GameObject _unitSimpleViewPrefab = null;
	[SerializeField] UIProgressBar _expGauge = null;
	[SerializeField] Transform _levelUpWindowRoot = null;
	[SerializeField] Transform[] _levelUpTransforms = null;
	[SerializeField] Transform _skillLevelUpWindowRoot = null;
	[SerializeField] Transform[] _skillLevelUpTransforms = null;
	[SerializeField] GameObject _greatObject = null;
	[SerializeField] GameObject _superObject = null;
	[SerializeField] GameObject _nextObject = null;
	[SerializeField] UIEventTrigger _nextTrigger = null;
	[SerializeField] UIButton _skipButton = null;
	[SerializeField] UILabel _levelLabel = null;
	[SerializeField] UILabel _skillLevelLabel = null;
	[SerializeField] UILabel _attackPowerLabel = null;
	[SerializeField] UILabel _sortieGaugeLabel = null;
	[SerializeField] UILabel _expLabel = null;
	[SerializeField] UILabel _restExpLabel = null;
	
	/// <summary>
	/// Stages in display order; entry 0 supplies the before values that the format helpers show
	/// left of the arrow.
	/// </summary>
	TroopsLevelUpData[] troopsLevelUpData = null;
	
	/// <summary>
	/// Number of skill level gains to present, one popup per Next call after all EXP stages.
	/// </summary>
	int _resultSkillLevel;
	/// <summary>
	/// Index of the EXP stage shown; reaching Length means the EXP stages are done and Next moves
	/// on to skill popups.
	/// </summary>
	int _outputCount;
	int _skillResultOutputCount;
	bool _skip;
	/// <summary>
	/// Troop level captured at Init and passed to the unit view with each stage's level.
	/// </summary>
	int _mapLevel;
	
	System.Action _OnClosed;
	
	GUI_TownB_UnitSimpleView _unitSimpleView;
	TroopsData _troopsData;
	
	/// <summary>
	/// True only between Play and its delayed Next, so a skip within that second can take over the
	/// automatic step.
	/// </summary>
	bool autoNext = false;
	/// <summary>
	/// Sum of _nextExp over all stages, the starting value of the remaining EXP label.
	/// </summary>
	int totalDiffExp = 0;
	
	/// <summary>
	/// Creates the unit view once; Init uses it, so Init must not run before Awake.
	/// </summary>
	void Awake()
	{
		GameObject view = NGUITools.AddChild(_unitSceneRoot.gameObject, _unitSimpleViewPrefab ) as GameObject;
		_unitSimpleView = view.GetComponent<GUI_TownB_UnitSimpleView>();
		_unitSimpleView.addDepth( 3 );
	}
	
	void OnEnable()
	{
		// Each time the panel opens, the next prompt and both popups start hidden; Init does not
		// reset them.
		_nextObject.SetActive( false );
		_levelUpWindowRoot.gameObject.SetActive( false );
		_skillLevelUpWindowRoot.gameObject.SetActive( false );
		
	}
	
	/// <summary>
	/// Resets the sequence for a new result. _troopsLevelUpDatas must hold at least one entry,
	/// since SetDefaultLabel reads the current index here.
	/// </summary>
	public void Init( TroopsData troopsData, TroopsLevelUpData[] _troopsLevelUpDatas, int skillResult, SUCCESS_GRADE rareResult, System.Action OnClosed = null)
	{
		_troopsData = troopsData;

		_mapLevel = _troopsData.Level;
		_unitSimpleView.setDataFromTroopsInfo( _troopsData );
		
		_outputCount = 0;
		_skillResultOutputCount = 0;
		troopsLevelUpData = _troopsLevelUpDatas;
		_resultSkillLevel = skillResult;
		
		// Only GREAT or SUPER shows a badge; any other grade shows neither.
		_greatObject.SetActive( rareResult == SUCCESS_GRADE.GREAT );
		_superObject.SetActive( rareResult == SUCCESS_GRADE.SUPER );
		
		_skipButton.gameObject.SetActive( true );
		
		_skip = false;
		totalDiffExp = 0;
		
		// Example: stages 300 to 0 and 1000 to 600 give 300 + 400 = 700.
		foreach (var exp in _troopsLevelUpDatas)
		{
			totalDiffExp += exp.currentExp - exp.currentPreExp;
		}
		
		SetDefaultLabel();
		
		_OnClosed = OnClosed;
	}
	
	/// <summary>
	/// Fills every label and the gauge from the current stage at its starting EXP, with rest EXP
	/// counting none of this stage as used. strLevel must parse as an integer or int.Parse throws.
	/// </summary>
	void SetDefaultLabel()
	{
		int currentExp = troopsLevelUpData[_outputCount].currentExp;
		int currentPreExp = troopsLevelUpData[_outputCount].currentPreExp;
		int currentMaxExp = troopsLevelUpData[_outputCount].maxExp;
		
		_levelLabel.text = LevelFormat(troopsLevelUpData[_outputCount].strLevel);
		_skillLevelLabel.text = GetCurrentSkillLevelText();
		_attackPowerLabel.text = attackFormat(troopsLevelUpData[_outputCount].strAttack);
		_sortieGaugeLabel.text = sortieGaugeFormat(troopsLevelUpData[_outputCount].strSortieGauge);
		_expLabel.text = currentExp.ToString();
		
		// All-zero EXP shows -- instead of 0.
		if (currentExp == 0 && currentPreExp == 0 && currentMaxExp == 0)
		{
			_expLabel.text = "--";
		}
		
		// The gauge fills as EXP shrinks: currentExp 2500 of maxExp 10000 gives 0.75.
		_expGauge.value = 1 - (float)troopsLevelUpData[_outputCount].currentExp / (float)troopsLevelUpData[_outputCount].maxExp;
		
		SetRestExp( _outputCount, 0.0f );
		_unitSimpleView.setLevelAndCost( int.Parse(troopsLevelUpData[_outputCount].strLevel), _mapLevel );
	}
	
	const float endPointOfAnim = 1.0f;

	
	public void Play()
	{
		// StartCoroutine runs the coroutine up to its first wait before returning, so autoNext is
		// set before the delayed check reads it.
		StartCoroutine(PlayCoroutine());
		
		autoNext = true;
	}
	
	IEnumerator PlayCoroutine()
	{
		yield return new WaitForSeconds(1.0f);
		if(autoNext)
		{
			Next();
		}
		autoNext = false;
	}
	
	/// <summary>
	/// Advances one step: animate the current EXP stage, or under skip jump to the last stage;
	/// after all stages, show one skill popup per call until _resultSkillLevel are shown; finally
	/// wait for a click that calls _OnClosed.
	/// </summary>
	void Next()
	{
		if (_outputCount < troopsLevelUpData.Length)
		{
			if (_skip == false)
			{
				int maxExp			= troopsLevelUpData[_outputCount].maxExp;
				int currentExp     	= troopsLevelUpData[_outputCount].currentExp;
				int currentPreExp	= troopsLevelUpData[_outputCount].currentPreExp;
				
				// A stage with no EXP change goes straight to NextComplete without a tween, which
				// also keeps NextUpdate from dividing by a zero _nextExp.
				if (currentExp == currentPreExp)
				{
					// EXP加算なし
					NextComplete();
				}
				else
				{
					// Every stage but the last runs for endPointOfAnim seconds; the last runs for
					// the share of maxExp above currentPreExp, e.g. maxExp 10000 and currentPreExp
					// 2500 give 0.75 seconds.
					float time = _outputCount + 1 < troopsLevelUpData.Length ? endPointOfAnim : (float)(maxExp - currentPreExp) / maxExp;
					
					// Tweens from currentExp down to currentPreExp; iTween sends each value to
					// NextUpdate and then calls NextComplete by name on this gameObject.
					iTween.ValueTo(gameObject, iTween.Hash(
						"from"			, currentExp,
						"to"			, currentPreExp,
						"time"			, time,
						"easetype"		, iTween.EaseType.linear,
						"onupdate"		, "NextUpdate",
						"oncomplete"	, "NextComplete"
						)
					);
				}
			}
			else
			{
				// Skip path: show the last stage at its end values, then set _outputCount to
				// Length so the next click enters the skill branch.
				_outputCount = troopsLevelUpData.Length - 1;
				SetDefaultLabel();
				SetRestExp(_outputCount, 1.0f);
				_expLabel.text = troopsLevelUpData[_outputCount].currentPreExp.ToString();
				_expGauge.value = 1 - (float)troopsLevelUpData[_outputCount].currentPreExp / (float)troopsLevelUpData[_outputCount].maxExp;

				_outputCount = troopsLevelUpData.Length;
				
				_nextObject.SetActive(true);
				// The handler is attached one frame later rather than at once, so a click being
				// handled in this frame does not already run it.
				StartCoroutine(WaitNextFrameAction(()=>{
					EventDelegate.Set(_nextTrigger.onClick, () =>
					{
						EventDelegate.Set(_nextTrigger.onClick, null);
						_levelUpWindowRoot.gameObject.SetActive(false);
						_nextObject.SetActive(false);
						
						Next();
					});
				}));
			}
		}
		else if (_skillResultOutputCount < _resultSkillLevel)
		{
			// Counted before the animation so GetCurrentSkillLevelText, run in its callback, shows
			// the new level.
			++_skillResultOutputCount;
			_skillLevelUpWindowRoot.gameObject.SetActive( true );
			
			levelUpAnim( _skillLevelUpTransforms, () =>
			            {
				_skillLevelLabel.text = GetCurrentSkillLevelText();
				
				EventDelegate.Set(_nextTrigger.onClick, () =>
				{
					EventDelegate.Set(_nextTrigger.onClick, null);
					_skillLevelUpWindowRoot.gameObject.SetActive(false);
					_nextObject.SetActive(false);
					
					Next();
				});
				_nextObject.SetActive(true);
			}, true);
			
		}
		else
		{
			// Last step: after one frame, a click hides the prompt and invokes _OnClosed if one
			// was given.
			StartCoroutine(WaitNextFrameAction(()=>{
				EventDelegate.Set(_nextTrigger.onClick, () =>
				{
					EventDelegate.Set(_nextTrigger.onClick, null);
					_nextObject.SetActive(false);
					if (_OnClosed != null)
					{
						_OnClosed();
					}
				});
			}));
			
			_nextObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Tween step with value between currentExp and currentPreExp. Example: currentExp 1000,
	/// currentPreExp 600 and value 800 give (800 - 1000) / 400 = -0.5, so SetRestExp gets 0.5.
	/// </summary>
	void NextUpdate(float value)
	{
		if (_skip == true)
		{
			// When skip arrives mid-tween, stop it, set the gauge to this stage's end, and step
			// _outputCount back so NextComplete's increment lands on the last stage, which it
			// shows in skip mode.
			iTween.Stop(gameObject);
			
			// 数値を直接置き換える
			_expGauge.value = 1f - (float)troopsLevelUpData[_outputCount].currentPreExp / (float)troopsLevelUpData[_outputCount].maxExp;
			
			_outputCount = troopsLevelUpData.Length - 2;	// 1コンテンツ手前まで戻す
			NextComplete();
			
			return;
		}
		else
		{
			_expLabel.text = Mathf.Floor( value ).ToString();
			float calValue = 1 - value / troopsLevelUpData[_outputCount].maxExp;
			_expGauge.value = calValue;
			float diffExp = (value - troopsLevelUpData[_outputCount].currentExp) / troopsLevelUpData[_outputCount]._nextExp;
			SetRestExp(_outputCount, -diffExp);
		}
	}
	
	/// <summary>
	/// Runs when a stage's tween ends or is bypassed: moves to the next stage and, with more than
	/// one stage, pops the level-up window before relabeling; once past the last stage it hides
	/// skip and waits for a click to call Next.
	/// </summary>
	void NextComplete()
	{
		++_outputCount;
		
		if (_outputCount < troopsLevelUpData.Length)
		{
			//演出Objを動かすかどうか
			Action levelUpFunc = () => 
			{
				SetDefaultLabel();
				// Under skip the stage is shown at its end values instead of its start.
				if (_skip == true)
				{
					_expLabel.text = troopsLevelUpData[_outputCount].currentPreExp.ToString();
					_expGauge.value = 1 - (float)troopsLevelUpData[_outputCount].currentPreExp / (float)troopsLevelUpData[_outputCount].maxExp;
					SetRestExp(_outputCount, 1.0f);
				}
				
				EventDelegate.Set(_nextTrigger.onClick, () =>
				{
					EventDelegate.Set(_nextTrigger.onClick, null);
					_levelUpWindowRoot.gameObject.SetActive(false);
					_nextObject.SetActive(false);

					Next();
				});
				_nextObject.SetActive(true);
			};
			
			// A single-stage result has no level up to show, so labels update without the popup.
			if(troopsLevelUpData.Length > 1)
			{
				_levelUpWindowRoot.gameObject.SetActive( true );
				levelUpAnim( _levelUpTransforms, levelUpFunc, false );
			}
			else
			{
				levelUpFunc();
			}
		}
		else
		{
			_skipButton.gameObject.SetActive( false );
			_nextObject.SetActive(true);
			EventDelegate.Set(_nextTrigger.onClick, () =>
			{
				EventDelegate.Set(_nextTrigger.onClick, null);
				_nextObject.SetActive(false);
				Next();
			});
		}
	}
	
	/// <summary>
	/// Scales each item from zero to full with a 0.05 s stagger per index and plays a sound; only
	/// the last item's tween names OnCompleted's method as its oncomplete message, sent to this
	/// gameObject. An empty array starts no tween.
	/// </summary>
	void levelUpAnim( Transform[] transforms, Action OnCompleted, bool spLevelUp = false )
	{
		for (int i = 0; i < transforms.Length; ++i )
		{
			Transform levelUpItem = transforms[i];

			levelUpItem.localScale = new Vector3(0,0,1);

			string callBackName = string.Empty;
			
			if (i == transforms.Length - 1)
			{
				callBackName = OnCompleted.Method.Name;
			}
			
			iTween.ScaleTo(levelUpItem.gameObject, iTween.Hash(
				"x"				, 1f,
				"y"				, 1f,
				"time"			, 0.2f, 
				"delay"			, 0.05f * i,
				"islocal"		, true,
				"oncomplete"	, callBackName,
				"oncompletetarget", gameObject,
				"easetype"		, iTween.EaseType.easeOutBack )
						   );
		}
		
		
		ShareAction.Instance.GameAction( ACTION.SE, spLevelUp ? "SPLevelUp" : "TroopsLevelUp" );
	}
	
	public void OnClickSkipButton()
	{
		// If the automatic step is still pending, it is cancelled and run now so the sequence has
		// started before _skip is set; the current click handlers are then run as if the next
		// prompt were pressed.
		if (autoNext)
		{
			autoNext = false;
			Next();
		}
		
		_skip = true;
		_skipButton.gameObject.SetActive(false);
		
		EventDelegate.Execute(_nextTrigger.onClick);
	}
	
	/// <summary>
	/// Runs act on the frame after the one that started the coroutine.
	/// </summary>
	IEnumerator WaitNextFrameAction(Action act)
	{
		yield return null;	// 1frame
		
		act();
	}
	
	// 変換用関数
	//--------------------------------------
	string LevelFormat(string strCur)
	{
		// Builds before→current / max once past the first stage, or a single value before that;
		// before is always entry 0's level and max is LimitExceedMaxLevel. With CanExceedLimit
		// every number is wrapped in the blue [0066FF]…[-] markup, otherwise only the new level.
		string prev	= string.Empty;
		string strPrev = troopsLevelUpData[0].strLevel;
		
		if (_troopsData.CanExceedLimit)
		{
			if (_outputCount > 0)
			{
				prev = "[0066FF]" + strPrev + "[-]→" + "[0066FF]" + strCur + "[-]" + " / " + "[0066FF]" + _troopsData.LimitExceedMaxLevel + "[-]";
			}
			else
			{
				prev = "[0066FF]" + strPrev + "[-]" + " / " + "[0066FF]" + _troopsData.LimitExceedMaxLevel + "[-]";
			}
		}
		else
		{
			if (_outputCount > 0)
			{
				prev = strPrev + "→" + "[0066FF]" + strCur + "[-]" + " / " + _troopsData.LimitExceedMaxLevel;
			}
			else
			{
				prev = strCur + " / " + _troopsData.LimitExceedMaxLevel;
			}
		}
		
		return "[504020]" + prev + "[-]";
	}
	
	string attackFormat(string strCur)
	{
		// Same before→after pattern as LevelFormat, with entry 0's attack as before; the whole
		// text is wrapped in the [504020] color.
		string prev	= string.Empty;
		if (_outputCount > 0)
		{
			prev = troopsLevelUpData[0].strAttack + "→" + "[0066FF]" + strCur + "[-]";
		}
		else
		{
			prev = strCur;
		}
		
		return "[504020]" + prev + "[-]";
	}
	
	string sortieGaugeFormat(string _str)
	{
		// Same pattern for the sortie gauge, with entry 0's value as before.
		string prev	= string.Empty;
		if (_outputCount > 0)
		{
			prev = troopsLevelUpData[0].strSortieGauge + "→" + "[0066FF]" + _str + "[-]";
		}
		else
		{
			prev = _str;
		}
		
		return "[504020]" + prev + "[-]";
	}
	
	void SetRestExp(int targetIndex, float gauge = 1.0f)
	{
		// Remaining EXP is totalDiffExp minus every earlier stage's full _nextExp and gauge times
		// the target's. Example: stages of 300 and 400, total 700; SetRestExp(1, 0.5) uses 300 +
		// 200 and shows 200.
		float usedExp = 0;
		
		for (var i = 0; i <= targetIndex; ++i)
		{
			usedExp += troopsLevelUpData[i]._nextExp * (i == targetIndex ? gauge : (float)1);
		}
		
		_restExpLabel.text = Mathf.Floor(totalDiffExp - usedExp).ToString();
		
	}
	
	string GetCurrentSkillLevelText()
	{
		// With no special attack the skill level shows as --.
		if (_troopsData.TroopsInfo.SpecialAttack == null)
		{
			return "[504020]--[-]";
		}
		
		// The current stage's strSkillLevel, with the index clamped to the last stage, is the end
		// level, and base = end - _resultSkillLevel. Example: end 5 with two gains shows 3, then
		// 3→4, then 3→5.
		int n = _outputCount >= troopsLevelUpData.Length ? troopsLevelUpData.Length - 1 : _outputCount;
		int skillLevel = int.Parse(troopsLevelUpData[n].strSkillLevel);
		int resultSkillLevel = skillLevel - _resultSkillLevel + _skillResultOutputCount;
		int levelup = skillLevel - _resultSkillLevel;
		string skillLevelString = string.Empty;
		if (_skillResultOutputCount > 0)
		{
			skillLevelString = levelup.ToString() + "→" + "[0066FF]" + resultSkillLevel.ToString() + "[-]";
		}
		else
		{
			skillLevelString = levelup.ToString();
		}
		return "[504020]" + skillLevelString + "[-]";
	}
}
