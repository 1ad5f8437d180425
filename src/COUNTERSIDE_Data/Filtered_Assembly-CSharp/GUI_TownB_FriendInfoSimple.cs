/*
 * Adds nothing to GUI_TownB_FriendInfoViewBase and uses its display as-is.
 */
using UnityEngine;

public class GUI_TownB_FriendInfoSimple : GUI_TownB_FriendInfoViewBase
{
}
