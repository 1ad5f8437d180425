/*
 * Reads and writes the sprite name of one serialized UISprite through a single Name property, so
 * the shown image can be swapped by name.
 */
using UnityEngine;

/// <summary>
/// 名前で表示するスプライトを切り替える
/// </summary>
public class GUIImageSwitcher : MonoBehaviour
{
	[SerializeField]
	private UISprite _sprite;

	public string Name {
		get { return _sprite.spriteName; }
		set { _sprite.spriteName = value; }
	}
}
