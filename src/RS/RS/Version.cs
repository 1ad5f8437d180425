/*
 * An empty singleton manager built on ManagerBase, with no members of its own.
 */
using UnityEngine;
using RS.SelvaTec;
using MiniJSON;

using Ionic.Zlib;

namespace RS {
	public class Version : ManagerBase<Version> {
		public Version() {

		}
	}
}
