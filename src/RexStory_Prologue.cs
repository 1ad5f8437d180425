/*
 * Plays the opening story once loading finishes. If the tutorial step is below 2, it resets game
 * data and plays scenario 1, then stage text 1, each started from the previous one's finished
 * callback; otherwise it skips the story. Both paths then switch into a tutorial quest battle and
 * advance the tutorial step.
 */
using UnityEngine;

public class RexStory_Prologue : MonoBehaviour
{
	private ScenarioScene scenarioScene;

	private System.Collections.IEnumerator Start()
	{
		// Polls once per frame until loading ends, before the tutorial step is read.
		while (SingletonMonoBehaviour<RexStayProc>.Instance.IsLoading())
		{
			yield return null;
		}
		if (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep < 2)
		{
			GameDataHolder.Instance.SetupNewGameData(false, 1);
			scenarioScene = ((Component)this).gameObject.AddComponent<ScenarioScene>();
			scenarioScene.SetScenarioNumber(1, PrologueCallback, true, ScenarioScene.ScenarioFade.E_END_TYPE_1, GUI_Novel_Properties.NOVEL_BACKGROUND.GACHA_HOLE);
		}
		else
		{
			PrologueEnd();
		}
	}

	private void PrologueCallback(ScenarioScene.ScenarioStat stat)
	{
		if (stat == ScenarioScene.ScenarioStat.E_Finished)
		{
			((Behaviour)scenarioScene).enabled = false;
			scenarioScene = ((Component)this).gameObject.AddComponent<ScenarioScene>();
			scenarioScene.SetStageTextNumber(1, Stage1Callback, true, ScenarioScene.ScenarioFade.E_END_TYPE_10, GUI_Novel_Properties.NOVEL_BACKGROUND.WORLD_MAP);
		}
	}

	private void Stage1Callback(ScenarioScene.ScenarioStat stat)
	{
		// Any other status is ignored, so the battle starts only after the stage text finishes.
		if (stat == ScenarioScene.ScenarioStat.E_Finished)
		{
			PrologueEnd();
		}
	}

	private void PrologueEnd()
	{
		SingletonMonoBehaviour<RexStayProc>.Instance.SetBattleMode(RexStayProc.RexBattleMode.Quest);
		SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial = true;
		// Runs on both the played and the skipped path, so the step is incremented either way.
		SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep++;
		SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Battle, 1);
		RexOnlineProc.SendTutorialCheckPoint(101);
	}
}
