using UnityEngine;

//-----------------------------------------------------------------------------
/// <summary>
/// TrueRexStay データホルダー（RexStayProc と同じオブジェクトに置く）.
/// </summary>
//-----------------------------------------------------------------------------
public class RexDataHolder : MonoBehaviour
{
}
