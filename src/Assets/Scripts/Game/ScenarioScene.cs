/*
 * Plays a list of text pages through the novel window singleton. The three public entry points
 * only choose which StoryTextData table to read. Play resets the state, and NextText then chains
 * itself through PlayText, one page per call, until the list runs out. End runs at most once per
 * playback because of _isEnd, whether it is reached by the last page or by the skip button.
 */
using System;
using UnityEngine;

/// <summary>
/// ストーリーテキスト（StoryTextData）を GUI_Novel_Properties で1ページずつ再生する
/// </summary>
public class ScenarioScene : MonoBehaviour
{
	/// <summary>
	/// 再生結果
	/// </summary>
	public enum ScenarioStat
	{
		E_Finished,		///< 最後まで読んだ
		E_Skipped,		///< スキップされた
	}

	/// <summary>
	/// フェードの種類
	/// </summary>
	public enum ScenarioFade
	{
		E_END_TYPE_1,
		E_END_TYPE_10,
		FIRST_START,
		FIRST_START_FADE_OUT,
		AFTER_STOP,
		AFTER_STOP_FADE_IN,
		AFTER_STOP_FADE_OUT,
	}

	const float FADE_TIME = 0.5f;

	StoryTextData.TextParam[] _texts;
	Action<ScenarioStat> _callback;
	GUI_Novel_Properties _novel;
	int _index;
	bool _isEnd;

	/// <summary>
	/// シナリオテキストの再生
	/// </summary>
	public void SetScenarioNumber(int textNo, Action<ScenarioStat> callback, bool isSkip, ScenarioFade fade, GUI_Novel_Properties.NOVEL_BACKGROUND background, Color color = default(Color))
	{
		Play(StoryTextData.GetScenarioTextParamsByTextNo(textNo), callback, isSkip, background, color);
	}

	/// <summary>
	/// ステージ演出用テキストの再生（チュートリアル中はスキップできない）
	/// </summary>
	public void SetStageTextNumber(int textNo, Action<ScenarioStat> callback, bool isSkip, ScenarioFade fade, GUI_Novel_Properties.NOVEL_BACKGROUND background, Color color = default(Color), bool isTutorial = false)
	{
		// Inside the tutorial the skip button stays hidden whatever isSkip says.
		Play(StoryTextData.GetStageTextParamsByTextNo(textNo), callback, isSkip && !isTutorial, background, color);
	}

	/// <summary>
	/// ダウンロード待ちテキストの再生
	/// </summary>
	public void SetDownloadSceneNumber(int textNo, Action<ScenarioStat> callback, bool isSkip, ScenarioFade fade, GUI_Novel_Properties.NOVEL_BACKGROUND background, Color color = default(Color))
	{
		Play(StoryTextData.GetDownLoadTextParamByTextNo(textNo), callback, isSkip, background, color);
	}

	void Play(StoryTextData.TextParam[] texts, Action<ScenarioStat> callback, bool isSkip, GUI_Novel_Properties.NOVEL_BACKGROUND background, Color color)
	{
		_texts = texts;
		_callback = callback;
		_index = 0;
		_isEnd = false;
		_novel = SingletonMonoBehaviour<GUI_Novel_Properties>.Instance;

		// 表示するものがなければ読み終わり
		if (_novel == null || _texts == null || _texts.Length == 0)
		{
			// With nothing to show, the callback still gets E_Finished, synchronously from this
			// call.
			End(ScenarioStat.E_Finished);
			return;
		}

		_novel.gameObject.SetActive(true);
		_novel.background = background;
		if (background == GUI_Novel_Properties.NOVEL_BACKGROUND.COLOR_BG)
		{
			_novel.backgroundColor = color;
		}
		_novel.skipButton = isSkip;
		_novel.onClickSkipButton = () => End(ScenarioStat.E_Skipped);
		// The first page starts only after the fade-in and the opening of the message window,
		// through NextText.
		_novel.FadeIn(FADE_TIME, () => _novel.ShowMessageWindow(true, NextText));
	}

	/// <summary>
	/// 次のページ（背景タップで進む）
	/// </summary>
	void NextText()
	{
		// Stops the chain once End has run, for example after a skip while a page is still
		// playing.
		if (_isEnd)
		{
			return;
		}
		// With 3 pages, the fourth call sees _index 3, then closes the window and fades out before
		// ending.
		if (_index >= _texts.Length)
		{
			_novel.ShowMessageWindow(false, () => _novel.FadeOut(FADE_TIME, () => End(ScenarioStat.E_Finished)));
			return;
		}

		// The index moves forward before the page plays, so the next call reads the following
		// page.
		StoryTextData.TextParam param = _texts[_index++];
		_novel.SetLeftCharacterName(param.CharecterName);
		StoryTextData.CharecterBasicInformation info = StoryTextData.GetCharecterBasicInfoByNo(param.CharecterNo);
		// Without the visible flag or character data, no image call is made for this page.
		if (param.CharecterVisible != 0 && info != null)
		{
			_novel.SetLeftCharacterImage(info.ImageNo);
		}
		_novel.PlayText(param.Text, NextText);
	}

	void End(ScenarioStat stat)
	{
		if (_isEnd)
		{
			return;
		}
		_isEnd = true;
		if (_novel != null)
		{
			// Detaches the skip handler and hides the button, so the window no longer reaches this
			// playback.
			_novel.onClickSkipButton = null;
			_novel.skipButton = false;
		}
		if (_callback != null)
		{
			_callback(stat);
			if (stat == ScenarioStat.E_Skipped)
			{
				_callback(ScenarioStat.E_Finished);	// スキップしても読み終わりとして先へ進む
			}
		}
	}
}
