/*
 * Sprite asset that groups SpriteInfo frames by motion name. Frames are built by the base class's
 * genSpriteInfo. The genRandomUV override then gives each frame uvCount slots taken from other
 * frames of the same motion, each slot cycling through the frames from a random start.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class kgSpriteInfo : kgSpriteInfoBase
{
	[System.Serializable]
	public class MotionInfo
	{
		public string 		name;
		public SpriteInfo[] spriteInfos;

		public MotionInfo()
		{
			spriteInfos		= new SpriteInfo[0];
		}

		/// <summary>
		/// Copies into a list and back so the field stays a plain serializable array; each add
		/// costs time proportional to the frame count.
		/// </summary>
		public void addSpriteInfo( SpriteInfo _info )
		{
			var lst = new List<SpriteInfo>( spriteInfos );
			lst.Add( _info );
			spriteInfos = lst.ToArray();
		}
	}

	public MotionInfo[]		motionInfos;
	
	public kgSpriteInfo()
	{
		motionInfos = new MotionInfo[0];
	}

	public kgSpriteInfo( InputInfo p_inputInfo )
		: base( p_inputInfo )
	{
		motionInfos = new MotionInfo[0];
	}

	/// <summary>
	/// For each motion, one random offset per slot is drawn, and frame i's slot j copies from frame
	/// (offset_j + i) % len. For example, with len 4 and offset 3, frame 2 takes frame 1, so each
	/// slot walks through the frames in order from a random phase. A motion with no frames skips
	/// the frame loop.
	/// </summary>
	override protected void genRandomUV()
	{
		var	uvCount = this.core_InputInfo.uvCount_;
		
		var indexes = new int[ uvCount ];
		
		foreach ( MotionInfo mInfo in this.motionInfos )
		{
			var	len	= mInfo.spriteInfos.Length;
			
			for ( int i = 0; i < indexes.Length; i ++ )
			{
				indexes[i] = UnityEngine.Random.Range( 0, len );
			}
			
			for( int i = 0; i < len; i ++ )
			{
				SpriteInfo	newInfo	= mInfo.spriteInfos[i];
				newInfo.localPositionRandom	= new Vector3[ uvCount ];
				newInfo.localScaleRandom	= new Vector3[ uvCount ];
				newInfo.uvRandom			= new Vector2[ 4 * uvCount ];
				
				for( int j = 0; j < uvCount; j ++ )
				{
					var idx	= indexes[ j ];
					var ii	= ( idx + i ) % len;
					
					SpriteInfo	oldInfo	= mInfo.spriteInfos[ii];
					newInfo.localPositionRandom[ j ]	= oldInfo.localPosition;
					newInfo.localScaleRandom[ j ]		= oldInfo.localScale;
					// Slot j of the source frame is copied corner for corner, so every frame's uv
					// must hold 4*uvCount entries as genSpriteInfo builds them.
					newInfo.uvRandom[ 4 * j + kgSpriteInfoBase.uvIndex[ 0 ] ] = oldInfo.uv[ 4 * j + kgSpriteInfoBase.uvIndex[ 0 ] ];
					newInfo.uvRandom[ 4 * j + kgSpriteInfoBase.uvIndex[ 1 ] ] = oldInfo.uv[ 4 * j + kgSpriteInfoBase.uvIndex[ 1 ] ];
					newInfo.uvRandom[ 4 * j + kgSpriteInfoBase.uvIndex[ 2 ] ] = oldInfo.uv[ 4 * j + kgSpriteInfoBase.uvIndex[ 2 ] ];
					newInfo.uvRandom[ 4 * j + kgSpriteInfoBase.uvIndex[ 3 ] ] = oldInfo.uv[ 4 * j + kgSpriteInfoBase.uvIndex[ 3 ] ];
				}
			}
		}
	}
}
