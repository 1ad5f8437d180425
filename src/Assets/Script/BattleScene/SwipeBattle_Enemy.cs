using UnityEngine;

/// <summary>
/// スワイプバトル用クラス
/// 敵クラス
/// </summary>
public partial class SwipeBattle : MonoBehaviour
{
}
