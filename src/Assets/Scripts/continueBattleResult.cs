/*
 * Wraps the continue-battle response dictionary and reads jewel and continueNum from it as ints
 * when they are accessed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS {
	// コンテニュー結果
	public class continueBattleResult : JSONSupport {

		public continueBattleResult(Dictionary<string, object> a){
			m_dict = a;
		}

		// 残ジュエル
		public int jewel{
			get { return getInt("jewel"); }
		}

		// 回数
		public int continueNum{
			get { return getInt("continueNum"); }
		}
	}
}
