/*
 * Loads a list of Unity scenes behind a timed sequence: a one-second wait, then loading, then
 * another one-second wait before IsLoading turns false. The first queued scene replaces the
 * current scenes and later ones are added to them. With a Pro license, Start preloads the scenes
 * asynchronously with activation held back, and Update releases them. Without it, Update loads
 * them synchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RexSceneLoader : MonoBehaviour
{
	/// <summary>
	/// Update steps through these in order; None means no sequence is active.
	/// </summary>
	enum LoaderPhase
	{
		None,
		WaitBeforeFade,
		WaitLoading,
		WaitAfterFade,
	}
	LoaderPhase loaderPhase;
	bool isLoading;
	
	List<string> loadSceneName;
	float fWaitTime = 0f;
	AsyncOperation asyncOp;

	int loadSceneNameCounter = 0;

	void Awake()
	{
		loadSceneName = new List<string>();
		loadSceneNameCounter = 0;
	}

	bool HasPro()
	{
		return Application.HasProLicense();
	}

	IEnumerator Start()
	{
		if (HasPro())
		{
			// 非同期でシーンをロードしておく
			for (loadSceneNameCounter = 0; loadSceneNameCounter < loadSceneName.Count; loadSceneNameCounter++)
			{
				// Index 0 replaces the loaded scenes, so later additive loads stack on top of it.
				if (loadSceneNameCounter == 0)
				{
					asyncOp = Application.LoadLevelAsync(loadSceneName[loadSceneNameCounter]);
				}
				else
				{
					asyncOp = Application.LoadLevelAdditiveAsync(loadSceneName[loadSceneNameCounter]);
				}
				// この時点ではシーン遷移（読み込んだシーンがActiveになること）しないようにしておく
				asyncOp.allowSceneActivation = false;
				// Each operation is awaited before the next index starts, so the counter marks the
				// scene still pending.
				yield return asyncOp;
			}
		}
	}
	
	void Update()
	{
		switch (loaderPhase)
		{
			case LoaderPhase.None:
				break;
			case LoaderPhase.WaitBeforeFade:
				fWaitTime -= Time.deltaTime;
				if (fWaitTime <= 0f)
				{
					loaderPhase = LoaderPhase.WaitLoading;
				}
				break;
			case LoaderPhase.WaitLoading:
				if (!HasPro())
				{
					//フルバージョンでない場合は、同期シーン遷移を行う
					for (loadSceneNameCounter = 0; loadSceneNameCounter < loadSceneName.Count; loadSceneNameCounter++)
					{
						if (loadSceneNameCounter == 0)
						{
							Application.LoadLevel(loadSceneName[loadSceneNameCounter]);
						}
						else
						{
							Application.LoadLevelAdditive(loadSceneName[loadSceneNameCounter]);
						}
					}
				}
				// The synchronous loop leaves the counter at Count, so that path goes straight to
				// the after-load wait.
				if(loadSceneNameCounter >= loadSceneName.Count)
				{				
					loaderPhase = LoaderPhase.WaitAfterFade;
					fWaitTime = 1f;
				}
				else if (GetLoadingProgress() >= .9f)
				{
					// Unity stops progress at 0.9 while activation is held, so reaching it means
					// the scene is ready to activate.
					SetFinishChange();
				}
				break;
			case LoaderPhase.WaitAfterFade:
				fWaitTime -= Time.deltaTime;
				if (fWaitTime <= 0f)
				{
					loaderPhase = LoaderPhase.None;
					isLoading = false;
				}
				break;
		}
	}
	
	/// <summary>
	/// Starts the sequence with a one-second wait; AddLoadSceneName only queues more scenes.
	/// </summary>
	public void SetLoadSceneName(string levelName)
	{
		loadSceneName.Add(levelName);
		isLoading = true;
		loaderPhase = LoaderPhase.WaitBeforeFade;
		fWaitTime = 1f;
	}

	public void AddLoadSceneName(string levelName)
	{
		loadSceneName.Add(levelName);
	}


	
	public bool IsLoading()
	{
		return isLoading;
	}

	public void SetFinishChange()
	{
		Resources.UnloadUnusedAssets();

		if (HasPro())
		{
			asyncOp.allowSceneActivation = true;
		}
	}

	public float GetLoadingProgress()
	{
		if (HasPro())
		{
			return asyncOp.progress;
		}
		// フリー版だと非同期ロードをしてないので100%ということにしておく
		return 1f; // 100%
	}
}
