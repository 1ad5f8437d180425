/*
 * Cycles a label through a text array, in order or at random. A coroutine shows the next text at
 * once and then every m_delayTime seconds, and showNextText can also be called to advance early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GUI_LoadB_ChangeText : MonoBehaviour
{
	[SerializeField] private float m_delayTime;
	[SerializeField] private UILabel labelTitle;
	[SerializeField] private UILabel labelMessage;

	string[] m_TextArray;		// 文言一覧
	int m_selectedIndex;	// 選択された値
	IEnumerator m_UpdateCoroutine;
	bool m_isRandom = true;
	int m_randomIndex = -1;

	void OnDisable()
	{
		// 非表示になったらルーチンを切る。
		m_UpdateCoroutine = null;
	}

	public void show(string title, string[] texts, bool isRandom = true)
	{
		m_TextArray = texts;
		// Keeps the in-order position valid for a shorter array: an index of 4 against 3 texts
		// restarts at 0.
		if (m_selectedIndex >= texts.Length) m_selectedIndex = 0;
		m_isRandom = isRandom;
		if (labelTitle != null)
			labelTitle.text = title;
		if (m_UpdateCoroutine != null) StopCoroutine(m_UpdateCoroutine);
		m_UpdateCoroutine = updateCoroutine();
		StartCoroutine(m_UpdateCoroutine);
	}
	
	IEnumerator updateCoroutine()
	{
		while( true )
		{
			showNextText();
			yield return new WaitForSeconds( m_delayTime );
		}
	}

	// 次の文言を表示する。
	public void showNextText()
	{
		int count = m_TextArray.Length;
		if( m_isRandom )
		{
			do
			{
				m_selectedIndex = UnityEngine.Random.Range(0, count);
			} while (count > 1 && m_selectedIndex == m_randomIndex);
			labelMessage.text = m_TextArray[m_selectedIndex];
			m_randomIndex = m_selectedIndex;
		}
		else
		{
			// Shows the current index, then advances modulo count: with 3 texts the order is 0, 1,
			// 2, 0.
			labelMessage.text = m_TextArray[m_selectedIndex];
			m_selectedIndex += 1;
			m_selectedIndex %= count;
		}
	}
}
