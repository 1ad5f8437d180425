/*
 * A kgCoroutine in which a numeric value yielded by the routine makes the next step wait that many
 * seconds, while a null yield advances on every call. Waiting time adds up in elapsed from
 * Time.deltaTime, so next() is expected once per frame.
 */
using UnityEngine;
using System.Collections;

namespace evrovel.unity {

	/// <summary>
	/// 返した秒数だけ待ってから進めるコルーチン
	/// </summary>
	public class kgCoroutineDelay : kgCoroutine {

		/// <summary>
		/// 経過時間
		/// </summary>
		private float elapsed;


		public kgCoroutineDelay (coroutineDel coroutine, bool oneShot = false) : base(coroutine, oneShot) {
		}


		public kgCoroutineDelay (IEnumerator enumerator) : base(enumerator) {
		}


		protected override bool condition () {
			if (null == enumerator.Current) {
				return true;
			}

			// For example, after yield 0.5f, each call adds the frame time until elapsed reaches
			// 0.5. Then elapsed resets and the step runs. A yielded value that cannot convert to
			// float throws.
			float delay = System.Convert.ToSingle(enumerator.Current);
			if (elapsed >= delay) {
				elapsed = 0f;
				return true;
			}

			elapsed += Time.deltaTime;
			return false;
		}


		public override void reset () {
			elapsed = 0f;
			base.reset();
		}
	}
}
