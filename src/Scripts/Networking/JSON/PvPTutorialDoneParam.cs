/*
 * Builds the tutorial completion request. Each wave parameter is turned into a dictionary with
 * getDictionary, and the array is stored with its count, so waveListCnt always equals the number
 * of waves passed; a null list throws at Count.
 */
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
			this.m_dict = data;
		}
		public PvPTutorialDoneParam ( List<PvPTutorialDoneWaveListParam> waveList )
				{
					List<object> tempWaveList = new List<object> ();
					for( int i = 0; i < waveList.Count; i ++ ){
						tempWaveList.Add( waveList[i].getDictionary() );
					}
			
					m_dict = new Dictionary<string, object> ();
					m_dict.Add ( "waveListCnt", (long)tempWaveList.Count );					
					m_dict.Add ( "waveList", tempWaveList );					
				}
	}
}
