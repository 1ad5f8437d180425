/*
 * Simulates a download for GUI_LoadB. dummyDownload adds a random step to m_current every 0.1
 * seconds and passes it to updateProgress until it exceeds m_total.
 */
using UnityEngine;
using System.Collections;
using Share;
using System.Collections.Generic;

/// <summary>
/// GUI_LoadBのテスト用スクリプト
/// </summary>
public class GUI_LoadB_TestLoad : MonoBehaviour
{
	[SerializeField] private GUI_LoadB m_load;
	int m_total;		// 全体の値
	int m_current;		// 現在の値
	
	/// <summary>
	/// ダミー通信
	/// </summary>
	IEnumerator dummyDownload()
	{
		while(true)
		{
			// 現在の値を上げる
			m_current += Random.Range(1, m_total / 100);
			// プログレスバーにセット
			m_load.updateProgress(m_current);
			// 現在の値が全体の値を超えたらダウンロード終了
			if( m_current > m_total )
			{
				// The last step overshoots, so the bar is set to exactly m_total before the loop
				// stops.
				m_load.updateProgress(m_total);
				break;
			}
			// 次のループまで処理待ち
			yield return new WaitForSeconds(0.1f);
		}
	}
}
