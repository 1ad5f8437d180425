/*
 * Declares only a Direction enum with left as 0 and right as 1.
 */
using UnityEngine;

public class GUI_TownB_EditView {
    public enum Direction
    {
        left = 0,
        right = 1
    }
}
