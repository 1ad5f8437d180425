/*
 * Reads and writes the sprite's size; the setter truncates x and y to whole numbers.
 */
using UnityEngine;

public class GUI_Tutorial_SliceObject : GUI_Tutorial_Object
{
	[SerializeField]
	private UISprite _sprite;

	public Vector2 localSize
	{
		get
		{
			return _sprite.localSize;
		}
		set
		{
			_sprite.SetDimensions((int)value.x, (int)value.y);
		}
	}
}
