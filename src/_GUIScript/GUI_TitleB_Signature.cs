/*
 * Title-screen panel with no behavior of its own beyond the inherited show and hide.
 */
using UnityEngine;

public class GUI_TitleB_Signature : GUI_TitleB_ContentBase {





}
