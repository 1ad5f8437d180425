using UnityEngine;
using System;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPTutorialDoneParam : JSONSupport
	{
		public PvPTutorialDoneParam ( Dictionary<string, object> data )
		{
			this.data = data;
		}
		public PvPTutorialDoneParam ( List<PvPTutorialDoneWaveListParam> waveList )
				{
					List<object> tempWaveList = new List<object> ();
					for( int i = 0; i < waveList.Count; i ++ ){
						tempWaveList.Add( waveList[i].getDictionary() );
					}
			
					data = new Dictionary<string, object> ();
					data.Add ( "waveListCnt", (long)tempWaveList.Count );					
					data.Add ( "waveList", tempWaveList );					
				}
	}
}
