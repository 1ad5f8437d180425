/*
 * Tutorial marker that points toward one side of the screen. Setting direction turns the icon
 * about z (TOP 0°, LEFT 90°, RIGHT −90°, BOTTOM 180°) and, if a shadow is assigned, moves it to a
 * fixed local offset for that side. OnValidate reassigns the serialized value so the icon and
 * shadow update when the field changes in the editor.
 */
using UnityEngine;

public class GUI_Tutorial_DirectionObject : GUI_Tutorial_Object
{
	[SerializeField]
	private Transform _shadow;

	[SerializeField]
	private Transform _icon;

	[SerializeField]
	private GUI_Tutorial_Properties.DIRECTION _direction;

	public GUI_Tutorial_Properties.DIRECTION direction
	{
		get
		{
			return _direction;
		}
		set
		{
			_direction = value;
			switch (value)
			{
			case GUI_Tutorial_Properties.DIRECTION.TOP:
				_icon.eulerAngles = Vector3.zero;
				if (_shadow != null)
				{
					_shadow.localPosition = new Vector3(-18f, 148f, 0f);
				}
				break;
			case GUI_Tutorial_Properties.DIRECTION.LEFT:
				_icon.eulerAngles = Vector3.forward * 90f;
				if (_shadow != null)
				{
					_shadow.localPosition = new Vector3(-169f, -18f, 0f);
				}
				break;
			case GUI_Tutorial_Properties.DIRECTION.RIGHT:
				_icon.eulerAngles = Vector3.forward * -90f;
				if (_shadow != null)
				{
					_shadow.localPosition = new Vector3(164f, 20f, 0f);
				}
				break;
			case GUI_Tutorial_Properties.DIRECTION.BOTTOM:
				_icon.eulerAngles = Vector3.forward * 180f;
				if (_shadow != null)
				{
					_shadow.localPosition = new Vector3(15f, -142f, 0f);
				}
				break;
			}
		}
	}

	private void OnEnable()
	{
	}

	private void OnValidate()
	{
		direction = _direction;
	}
}
