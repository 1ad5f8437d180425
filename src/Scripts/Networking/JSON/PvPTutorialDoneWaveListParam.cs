using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPTutorialDoneWaveListParam : JSONSupport
	{
		public PvPTutorialDoneWaveListParam ( Dictionary<string, object> data )
		{
			this.data = data;
		}
		public PvPTutorialDoneWaveListParam ( int type, long uIdx1, long uIdx2, long uIdx3, long uIdx4, long uIdx5 )
		{			
			data = new Dictionary<string, object> ();
			data.Add ( "type", (long)type );					
			data.Add ( "uIdx1", uIdx1 );					
			data.Add ( "uIdx2", uIdx2 );					
			data.Add ( "uIdx3", uIdx3 );					
			data.Add ( "uIdx4", uIdx4 );					
			data.Add ( "uIdx5", uIdx5 );					
		}
	}
}
