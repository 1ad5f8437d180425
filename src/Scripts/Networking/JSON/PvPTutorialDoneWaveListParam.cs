/*
 * Builds one wave entry for PvPTutorialDoneParam: a wave type cast to long, and five uIdx values
 * stored as given under keys uIdx1 to uIdx5. The class has no getters.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPTutorialDoneWaveListParam : JSONSupport
	{
		public PvPTutorialDoneWaveListParam ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		public PvPTutorialDoneWaveListParam ( int type, long uIdx1, long uIdx2, long uIdx3, long uIdx4, long uIdx5 )
		{			
			m_dict = new Dictionary<string, object> ();
			m_dict.Add ( "type", (long)type );					
			m_dict.Add ( "uIdx1", uIdx1 );					
			m_dict.Add ( "uIdx2", uIdx2 );					
			m_dict.Add ( "uIdx3", uIdx3 );					
			m_dict.Add ( "uIdx4", uIdx4 );					
			m_dict.Add ( "uIdx5", uIdx5 );					
		}
	}
}
