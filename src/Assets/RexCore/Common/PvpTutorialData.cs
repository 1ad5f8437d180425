/*
 * Carries the VS tutorial's flags: the battle and strong-rate modes, the skip-area alert state,
 * and progress markers from the start through the prologue, cancellation, finish and first win.
 * Each property passes straight through to its backing field.
 */
using UnityEngine;

namespace Share
{
	[System.Serializable]
	public class PvpTutorialData
	{
		/// <summary>
		/// Both mode flags start true. Together with isShownSkipAreaAlertInside, they are the only
		/// fields Unity's serializer keeps.
		/// </summary>
		[SerializeField]
		private bool modeBattleInside = true;
		public bool modeBattle{
			set { modeBattleInside = value; }
			get { return modeBattleInside; }
		}
		
		[SerializeField]
		private bool modeStrongRateInside = true;
		public bool modeStrongRate{
			set { modeStrongRateInside = value; }
			get { return modeStrongRateInside; }
		}
		
		[SerializeField]
		private bool isShownSkipAreaAlertInside;
		public bool isShownSkipAreaAlert{
			set { isShownSkipAreaAlertInside = value; }
			get { return isShownSkipAreaAlertInside; }
		}
		
		/// <summary>
		/// Unlike the alert flag above, this has no SerializeField, so Unity does not save it.
		/// </summary>
		private bool isClosedSkipAreaInside;
		public bool isClosedSkipArea{
			set { isClosedSkipAreaInside = value; }
			get { return isClosedSkipAreaInside; }
		}

		// VSチュートリアル開始済み
		public bool IsStarted{
			set { isStartedInside = value; }
			get { return isStartedInside; }
		}
		private bool isStartedInside;

		// VS解放済み
		public bool IsUnlocked{
			set { isUnlockedInside = value; }
			get { return isUnlockedInside; }
		}
		private bool isUnlockedInside;

		// VSの導入を見終えた
		public bool IsFinishedPrologue{
			set { isFinishedPrologueInside = value; }
			get { return isFinishedPrologueInside; }
		}
		private bool isFinishedPrologueInside;

		// VSチュートリアルを中断した
		public bool IsCancelled{
			set { isCancelledInside = value; }
			get { return isCancelledInside; }
		}
		private bool isCancelledInside;

		// VSチュートリアル終了済み
		public bool IsFinished{
			set { isFinishedInside = value; }
			get { return isFinishedInside; }
		}
		private bool isFinishedInside;

		// 初回VSバトルに勝利した
		public bool isFirstPvpBattleWin{
			set { isFirstPvpBattleWinInside = value; }
			get { return isFirstPvpBattleWinInside; }
		}
		private bool isFirstPvpBattleWinInside;
		
	}
}
