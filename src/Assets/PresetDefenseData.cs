using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class PresetDefenseData : ScriptableObject
{
    #region PublicMember
    public bool UseShield;
    public GameDataHolder.ShieldParameter Shield;

    public bool IsSelf;
    public int ShowPartyIndex;
    public int KindomRank;

    public Share.VersusDefenseTeamData[] DefenseTeams;
    #endregion
}
