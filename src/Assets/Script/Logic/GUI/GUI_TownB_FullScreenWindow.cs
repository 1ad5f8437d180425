using UnityEngine;

/// <summary>
/// タウンB フルスクリーン用のウィンドウ
/// </summary>
public class GUI_TownB_FullScreenWindow : MonoBehaviour {
    #region Unity Lifecycle
    #region MonoBehaviour Lifecycle
    // Use this for initialization
    void Start () {

    }
    
    // Update is called once per frame
    void Update () {
    }
    #endregion
    #endregion

    #region Custom Method

    /// <summary>
    /// ボックスを閉じる
    /// </summary>
    public void OnClickCloseBox() {
        // Deactivating the whole object hides the box and stops its Update until it is activated
        // again.
        this.gameObject.SetActive(false);
    }

    #endregion
}
