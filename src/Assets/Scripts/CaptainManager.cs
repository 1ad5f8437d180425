using UnityEngine;

/// <summary>
/// 隊長スキル管理.
/// 発動中の隊長スキル(ownSkill_)を持つ. 無ければスキルの効果は無い.
/// </summary>
public class CaptainManager : MonoBehaviour
{
	public CaptainSkill ownSkill_ = null;	// 発動中の隊長スキル
}
