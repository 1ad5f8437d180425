using UnityEngine;

namespace Share
{
	[System.Serializable]
	public class PvpTutorialData
	{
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
		
		private bool isClosedSkipAreaInside;
		public bool isClosedSkipArea{
			set { isClosedSkipAreaInside = value; }
			get { return isClosedSkipAreaInside; }
		}
		
	}
}
