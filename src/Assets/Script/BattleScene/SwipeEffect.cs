using UnityEngine;

/// <summary>
/// スワイプ位置に出すエフェクト. 使い回すものは Appear/Disappear、使い捨てのものは SelfDestroy.
/// </summary>
public class SwipeEffect : MonoBehaviour
{
	// 表示.
	public void Appear()
	{
		gameObject.SetActive(true);
	}

	// 非表示.
	public void Disappear()
	{
		gameObject.SetActive(false);
	}

	// 破棄.
	public void SelfDestroy()
	{
		// Destroys the whole GameObject, so pooled effects must use Disappear instead.
		Destroy(gameObject);
	}
}
