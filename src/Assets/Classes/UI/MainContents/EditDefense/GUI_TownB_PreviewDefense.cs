using UnityEngine;

/// <summary>
/// 配置グリッドでは全体の様でしかなく実際の武娘が見たい場合
/// 実際の武娘の状態を見れるプレビュー画面
/// </summary>
public class GUI_TownB_PreviewDefense : GUI_TownB_Contents
{
    /// <summary>
    /// Start and Update are empty, so this screen adds no behaviour of its own here.
    /// </summary>
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
