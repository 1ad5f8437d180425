/*
 * Holds the new-game tutorial's state: the current step, finish and interruption markers, a gacha
 * count, and the starting troop, quest and gacha settings. The troop and quest lookups clamp the
 * index into range. Unity's serializer stores only initTroopsGroupIndex, modeTutorialInside and
 * initGachaTroopsNo, so the other values exist only at runtime.
 */
using UnityEngine;
using Share;
using System;

namespace Share
{
	[Serializable]
	public class NewGameTutorialData
	{
		[SerializeField]
		private int initTroopsGroupIndex;

		// 進行中のステップ
		public int step{
			set { stepInside = value; }
			get { return stepInside; }
		}
		private int stepInside;

		// チュートリアル終了済み
		public bool IsFinished{
			set { isFinishedInside = value; }
			get { return isFinishedInside; }
		}
		private bool isFinishedInside;

		// チュートリアル中にガチャを引いた回数
		public int GachaPlayCount{
			set { gachaPlayCountInside = value; }
			get { return gachaPlayCountInside; }
		}
		private int gachaPlayCountInside;

		// チュートリアルを中断した時のステップ
		public int EndTutorialRestIndex{
			set { endTutorialRestIndexInside = value; }
			get { return endTutorialRestIndexInside; }
		}
		private int endTutorialRestIndexInside;

		public bool modeTutorial{
			set { modeTutorialInside = value; }
			get { return modeTutorialInside; }
		}
		[SerializeField]
		private bool modeTutorialInside = true;

		public int[] initTroopsGroup{
			set { initTroopsGroupInside = value; }
			get { return initTroopsGroupInside; }
		}
		private int[] initTroopsGroupInside;

		public int initQuestId{
			set { initQuestIdInside = value; }
			get { return initQuestIdInside; }
		}
		private int initQuestIdInside;

		public int[] initQuestGroup{
			set { initQuestGroupInside = value; }
			get { return initQuestGroupInside; }
		}
		private int[] initQuestGroupInside;

		public bool initGachaFlag{
			set { initGachaFlagInside = value; }
			get { return initGachaFlagInside; }
		}
		private bool initGachaFlagInside;

		public int initGachaId
		{
			set { initGachaIdInside = value; }
			get { return initGachaIdInside; }
		}
		private int initGachaIdInside;

		/// <summary>
		/// The setter is private, so outside code changes the number through SetGachaTroopsNo.
		/// </summary>
		public int gachaTroopsNo{
			private set { initGachaTroopsNo = value; }
			get { return initGachaTroopsNo; }
		}

		public void SetGachaTroopsNo(int no)
		{
			gachaTroopsNo = no;
		}

		[SerializeField]
		private int initGachaTroopsNo;

		/// <summary>
		/// Returns the id at the clamped index: with three entries, index 5 reads entry 2 and index
		/// -1 reads entry 0. A null or empty array gives 0.
		/// </summary>
		public int DefaultTroopsUid(int index)
		{
			if (initTroopsGroup != null && initTroopsGroup.Length > 0) {
				index = ShareUtils.ClampIndex (index, initTroopsGroup.Length);
				return initTroopsGroup [index];
			}
			return 0;
		}

		/// <summary>
		/// Clamps the same way as DefaultTroopsUid but reads initQuestGroup, and returns 0 when
		/// that array is null or empty.
		/// </summary>
		public int QuestGetTroopsUid(int index)
		{
			if (initQuestGroup != null && initQuestGroup.Length > 0) {
				index = ShareUtils.ClampIndex (index, initQuestGroup.Length);
				return initQuestGroup [index];
			}
			return 0;
		}
		
	}
}
