/*
 * Sprite asset like kgSpriteInfo, but frames are grouped by motion and then by direction name.
 * addDirctionInfo creates a direction group the first time its name appears. genRandomUV fills
 * each group's random slots with the same rotating-offset scheme. The private helpers give a
 * direction's counterpart and build a horizontally mirrored copy of a SpriteInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class kgSpriteInfoIncDirection : kgSpriteInfoBase
{
	public enum Direction_e
	{
		None,
		TopRight,
		Right,
		BottomRight,
		BottomLeft,
		Left,
		TopLeft,
	}

	[Serializable]
	public class DirectionInfo
	{
		/// <summary>
		/// Holds Direction_e.ToString(); groups are matched by this string.
		/// </summary>
		public string			directionName;
		public SpriteInfo[]	spriteInfos;
		
		public DirectionInfo()
		{
			spriteInfos		= new SpriteInfo[0];
		}

		public void addSpriteInfo( SpriteInfo _info )
		{
			var lst = new List<SpriteInfo>( spriteInfos );
			lst.Add( _info );

			spriteInfos		= lst.ToArray();
		}
	}

	[Serializable]
	public class MotionInfo
	{
		public string 			name;
		public DirectionInfo[]	directionInfos;
		
		public MotionInfo()
		{
			directionInfos		= new DirectionInfo[0];
		}
		
		/// <summary>
		/// Linear search by name; a found group is changed in place, and a new one is appended, so
		/// groups keep first-seen order.
		/// </summary>
		public void addDirctionInfo( Direction_e _direction, SpriteInfo _info )
		{
			var directionName	= _direction;
			var lst = new List<DirectionInfo>( directionInfos );
			var targetDirection	= lst.FirstOrDefault((_dirInfo) => {
				return ( _dirInfo.directionName == directionName.ToString() );
			});
			if ( targetDirection == null )
			{
				targetDirection						= new DirectionInfo();
				targetDirection.directionName	= directionName.ToString();
				lst.Add( targetDirection );
			}
			targetDirection.addSpriteInfo( _info );
			
			directionInfos	= lst.ToArray();
		}
	}
	
	public MotionInfo[]		motionInfos;
	
	public kgSpriteInfoIncDirection()
	{
		motionInfos = new MotionInfo[0];
	}

	public kgSpriteInfoIncDirection( InputInfo _inputInfo )
		: base( _inputInfo )
	{
		motionInfos = new MotionInfo[0];
	}

	/// <summary>
	/// Offsets are redrawn for each direction group, so the directions of one motion cycle
	/// independently. For example, with len 3 and offset 2, frame 1 takes frame 0.
	/// </summary>
	override protected void genRandomUV()
	{
		var	uvCount = this.core_InputInfo.uvCount_;
		
		var indexes = new int[ uvCount ];
		
		foreach ( MotionInfo mInfo in this.motionInfos )
		{
			foreach ( var dInfo in mInfo.directionInfos )
			{
				var	len	= dInfo.spriteInfos.Length;
				
				for ( int i = 0; i < indexes.Length; i ++ )
				{
					indexes[i] = UnityEngine.Random.Range( 0, len );
				}
				
				for( int i = 0; i < len; i ++ )
				{
					SpriteInfo	newInfo	= dInfo.spriteInfos[i];
					newInfo.localPositionRandom	= new Vector3[ uvCount ];
					newInfo.localScaleRandom	= new Vector3[ uvCount ];
					newInfo.uvRandom			= new Vector2[ 4 * uvCount ];
					
					for( int j = 0; j < uvCount; j ++ )
					{
						var	idx	= indexes[ j ];
						var	ii	= ( idx + i ) % len;
						
						SpriteInfo	oldInfo	= dInfo.spriteInfos[ii];
						newInfo.localPositionRandom[j]	= oldInfo.localPosition;
						newInfo.localScaleRandom[j]		= oldInfo.localScale;
						newInfo.uvRandom[ 4 * j + kgSpriteInfoBase.uvIndex[ 0 ] ]	= oldInfo.uv[ 4 * j + kgSpriteInfoBase.uvIndex[ 0 ] ];
						newInfo.uvRandom[ 4 * j + kgSpriteInfoBase.uvIndex[ 1 ] ]	= oldInfo.uv[ 4 * j + kgSpriteInfoBase.uvIndex[ 1 ] ];
						newInfo.uvRandom[ 4 * j + kgSpriteInfoBase.uvIndex[ 2 ] ]	= oldInfo.uv[ 4 * j + kgSpriteInfoBase.uvIndex[ 2 ] ];
						newInfo.uvRandom[ 4 * j + kgSpriteInfoBase.uvIndex[ 3 ] ]	= oldInfo.uv[ 4 * j + kgSpriteInfoBase.uvIndex[ 3 ] ];
					}
				}
			}
		}
	}
	
	// 向きを反転させる
	private Direction_e toReverseDirection( Direction_e _direction )
	{
		switch ( _direction )
		{
		case Direction_e.TopRight:		return Direction_e.BottomLeft;
		case Direction_e.Right:			return Direction_e.Left;
		case Direction_e.BottomRight:	return Direction_e.TopLeft;
		case Direction_e.TopLeft:		return Direction_e.TopRight;
		case Direction_e.Left:			return Direction_e.Right;
		case Direction_e.BottomLeft:	return Direction_e.BottomRight;
		// None, or any unlisted value, throws ArgumentException.
		default:						throw new ArgumentException();
		}
	}


	/// <summary>
	/// 反転させるもの
	/// </summary>
	private SpriteInfo toReverseInfo( SpriteInfo _src )
	{
		// index and the random arrays are not copied and stay at their defaults.
		var	dst	= new SpriteInfo();
		dst.frame = _src.frame;
		dst.rotated = _src.rotated;
		dst.trimmed = _src.trimmed;
		dst.spriteSourceSize = _src.spriteSourceSize;
		dst.sourceSize = _src.sourceSize;

		var	position	= _src.localPosition;
		// Negating x mirrors the placement across the vertical axis.
		position.x	*= -1; 
		dst.localPosition = position;
		dst.localScale = _src.localScale;
		
		// _src.uv must hold 4*uvCount entries.
		dst.uv = new Vector2[ 4 * this.core_InputInfo.uvCount_ ];
		foreach ( int i in Enumerable.Range(0, this.core_InputInfo.uvCount_ ) )
		{
			/*
			 * 
			 * 	1--0
			 * 	| /|
			 * 	|/ |
			 * 	2--3
			 */
			
			dst.uv[ 4 * i + 1 ] = _src.uv[ 4 * i + 3 ];
			// Given uvIndex, array slots 0,1,2,3 hold corners 0,2,1,3. Swapping 0↔2 and 1↔3 trades
			// corner 0 with 1 and corner 2 with 3, a left-right flip of each quad.
			dst.uv[ 4 * i + 3 ] = _src.uv[ 4 * i + 1 ];
			dst.uv[ 4 * i + 0 ] = _src.uv[ 4 * i + 2 ];
			dst.uv[ 4 * i + 2 ] = _src.uv[ 4 * i + 0 ];
		}
		
		return dst;
	}
}
