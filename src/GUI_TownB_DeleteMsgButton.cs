/*
 * A side-contents subclass with an empty body, inheriting all behaviour from its base class.
 */
using UnityEngine;

public class GUI_TownB_DeleteMsgButton : GUI_TownB_SideContents
{
}
