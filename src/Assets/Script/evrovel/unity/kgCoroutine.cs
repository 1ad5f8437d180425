/*
 * Runs an IEnumerator by hand, one step per next() call, outside Unity's coroutine scheduler. When
 * built from a delegate, it creates a fresh enumerator whenever none is running, so the routine
 * restarts after finishing or reset unless oneShot clears the delegate. When built from an
 * enumerator, it runs that sequence once. Subclasses can hold a step back by overriding
 * condition().
 */
using UnityEngine;
using System.Collections;

namespace evrovel.unity {

	/// <summary>
	/// 1ステップずつ進めるコルーチン
	/// </summary>
	public class kgCoroutine {

		public delegate IEnumerator coroutineDel();

		private coroutineDel _coroutine;
		private IEnumerator _enumerator;
		private bool _oneShot;


		public kgCoroutine (coroutineDel coroutine, bool oneShot = false) {
			this.coroutine = coroutine;
			this.oneShot = oneShot;
		}


		public kgCoroutine (IEnumerator enumerator) {
			this.enumerator = enumerator;
			oneShot = false;
		}


		/// <summary>
		/// 実行中の列挙子
		/// </summary>
		public IEnumerator enumerator {
			get { return _enumerator; }
			protected set { _enumerator = value; }
		}


		/// <summary>
		/// 列挙子を生成するメソッド
		/// </summary>
		public coroutineDel coroutine {
			get { return _coroutine; }
			set {
				// Dropping the running enumerator makes the next call start the new method from
				// its beginning.
				enumerator = null;
				_coroutine = value;
			}
		}


		/// <summary>
		/// 終了したらメソッドを破棄するか
		/// </summary>
		public bool oneShot {
			get { return _oneShot; }
			set { _oneShot = value; }
		}


		/// <summary>
		/// 1ステップ進める
		/// </summary>
		/// <returns>続きがあれば<c>true</c></returns>
		public bool next () {
			if (null == enumerator && null == coroutine) {
				return false;
			}

			bool finished;
			if (null == enumerator) {
				// The first step of a new enumerator runs at once without consulting condition().
				enumerator = coroutine();
				finished = ! enumerator.MoveNext();
			}else {
				// If condition() is false, the && short-circuits. The step is not taken and next()
				// still returns true.
				finished = condition() && ! enumerator.MoveNext();
			}

			// 終了したら
			if (finished) {
				// After finishing, a kept delegate restarts on the next call. With oneShot, or
				// when constructed from an enumerator, the delegate is null and next() keeps
				// returning false.
				enumerator = null;
				if (oneShot) {
					coroutine = null;
				}
				return false;
			}

			return true;
		}


		public virtual void reset () {
			if (null != enumerator) {
				enumerator = null;
			}
		}


		/// <summary>
		/// 次に進めるか
		/// </summary>
		protected virtual bool condition () {
			return true;
		}


		public virtual object current () {
			// Needs a running enumerator. Before the first next() and after finishing or reset,
			// enumerator is null.
			return enumerator.Current;
		}


		public virtual T current<T> () where T : class {
			return current() as T;
		}
	}
}
