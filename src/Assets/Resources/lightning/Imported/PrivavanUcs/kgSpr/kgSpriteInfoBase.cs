/*
 * Base ScriptableObject that turns parsed sprite-sheet dictionaries into SpriteInfo records.
 * setMetaInfo must run before genSpriteInfo, because the UVs are divided by the atlas size it
 * stores. core_InputInfo must also be set, through the constructor or the property, since
 * genSpriteInfo reads drawPixel, pixel-per-unit, the centre offset and pivot from it. genRandomUV
 * and createScriptableObject are hooks for subclasses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class kgSpriteInfoBase : ScriptableObject
{
	/// <summary>
	/// Build parameters for genSpriteInfo and genRandomUV; each property is a plain get/set over
	/// its field.
	/// </summary>
	public class InputInfo
	{
		float			pixelPerUnit;
		int				uvCount;
		int				drawPixel;
		Vector2			textureSize;
		Vector2			pivot;
		
		public float core_PixelPerUnit {
			get {
				return this.pixelPerUnit;
			}
			set {
				this.pixelPerUnit = value;
			}
		}
		
		public int uvCount_ {
			get {
				return this.uvCount;
			}
			set {
				this.uvCount = value;
			}
		}
		
		public int drawPixel_ {
			get {
				return this.drawPixel;
			}
			set {
				this.drawPixel = value;
			}
		}
		
		public Vector2 textureSize_ {
			get {
				return this.textureSize;
			}
			set {
				this.textureSize = value;
			}
		}
		
		public Vector2 pivot_ {
			get {
				return this.pivot;
			}
			set {
				this.pivot = value;
			}
		}
		
		public InputInfo()
		{
		}
	}
	
	// 四頂点のUV座標の並び
	protected static readonly int[]	uvIndex	= new int[]{ 0, 2, 1, 3 };
	
	/// <summary>
	/// Overwritten from the meta "scale" by setMetaInfo; genSpriteInfo uses InputInfo's
	/// pixel-per-unit instead.
	/// </summary>
	public float			pixelPerUnit	= 1.0f;
	
	//デフォルトパラメータ
	InputInfo				inputInfo;
	
	/// <summary>
	/// Atlas size from the meta "size", used only as the UV divisor; it stays zero until
	/// setMetaInfo runs. It is separate from InputInfo's textureSize_, which genSpriteInfo
	/// subtracts as a centre offset.
	/// </summary>
	Vector2					textureSize		= Vector2.zero;
	public InputInfo core_InputInfo {
		get {
			return this.inputInfo;
		}
		set {
			this.inputInfo = value;
		}
	}
	
	public kgSpriteInfoBase()
	{
	}
	
	public kgSpriteInfoBase( InputInfo p_inputInfo )
	{
		this.core_InputInfo	= p_inputInfo;
		
		// NotEditable keeps the object from being edited in the Unity inspector.
		this.hideFlags = HideFlags.NotEditable;
	}

	public virtual void setMetaInfo( Dictionary<string, object> data )
	{
		// The dictionary indexer throws if "scale" or "size" is missing.
		this.pixelPerUnit	= Convert.ToSingle( data[ "scale" ] );

		var	sizeObj			= data[ "size" ] as Dictionary<string, object>;
		this.textureSize	= dic2Vector2( sizeObj );
	}

	/// <summary>
	/// The base version only checks its arguments, throwing ArgumentNullException when either is
	/// null.
	/// </summary>
	public virtual void createScriptableObject( Dictionary<string, object> data, string filePath )
	{
		if ( data == null || filePath == null )
		{
			throw new ArgumentNullException();
		}
	}

	virtual public SpriteInfo genSpriteInfo( string spName, Dictionary<string, object> data )
	{
		SpriteInfo	newSpriteInfo	= new SpriteInfo();
		
		var	frameObj	= data["frame"] as Dictionary<string, object>;
		newSpriteInfo.frame				= dic2Rect( frameObj );
		
		newSpriteInfo.rotated 			= Convert.ToBoolean( data["rotated"] );
		newSpriteInfo.trimmed 			= Convert.ToBoolean( data["trimmed"] );

		var	spriteSourceSizeObj			= data["spriteSourceSize"] as Dictionary<string, object>;
		newSpriteInfo.spriteSourceSize	= dic2Rect( spriteSourceSizeObj );
		
		var	sourceSizeObj				= data["sourceSize"] as Dictionary<string, object>;
		newSpriteInfo.sourceSize		= dic2Vector2( sourceSizeObj );

		
		Rect offset			= newSpriteInfo.spriteSourceSize;
		int w				= this.core_InputInfo.drawPixel_;
		
		// drawPixel is removed from each side of the source size. Placement and scale are relative
		// to this inner size, which is zero or negative when sourceSize is at most 2*drawPixel.
		float newSourceWidth	= newSpriteInfo.sourceSize.x - w * 2;
		float newSourceHeight	= newSpriteInfo.sourceSize.y - w * 2;
		float oldSourceWidth	= newSpriteInfo.sourceSize.x;
		float oldSourceHeight	= newSpriteInfo.sourceSize.y;
		
		var ppu				= this.core_InputInfo.core_PixelPerUnit;
		Vector2	px_centor	= this.core_InputInfo.textureSize_;
		Vector2	pivot		= this.core_InputInfo.pivot_;
		
		// Example: sourceSize 100, drawPixel 2 (inner 96), offset x 10 and width 80, pivot 0.5,
		// ppu 1, centre 0 gives (10+40-50)/96 = 0. A trimmed region centred in its source
		// therefore sits at the origin.
		float cx		= ( offset.x + offset.width  * pivot.x - oldSourceWidth  * pivot.x ) / newSourceWidth  * ppu - px_centor.x;
		float cy		= ( offset.y + offset.height * pivot.y - oldSourceHeight * pivot.y ) / newSourceHeight * ppu - px_centor.y;
		
		newSpriteInfo.localPosition	= new Vector3( -cx, -cy, 0.0f );
		
		// With the same numbers, the scale is 80/96 ≈ 0.833.
		float szx		= offset.width  / newSourceWidth;
		float szy		= offset.height / newSourceHeight;
		
		newSpriteInfo.localScale	= new Vector3( szx, szy, 1.0f );

		
		
		Rect uvFrame	= newSpriteInfo.frame;
		// A rotated frame is stored turned in the atlas, so its atlas footprint uses the swapped
		// width and height.
		if ( newSpriteInfo.rotated )
		{
			uvFrame.width	= newSpriteInfo.frame.height;
			uvFrame.height	= newSpriteInfo.frame.width;
		}
		
		// Sheet y counts from the top while UV v counts from the bottom. For a 512-high texture, a
		// frame at y 0 with height 64 gets y 448, which is 0.875 after normalising.
		uvFrame.y		= this.textureSize.y - uvFrame.y - uvFrame.height;
		uvFrame.x		/= this.textureSize.x;
		uvFrame.y		/= this.textureSize.y;
		uvFrame.width	/= this.textureSize.x;
		uvFrame.height	/= this.textureSize.y;
		
		int drawNum		= this.core_InputInfo.uvCount_;
		
		// 四頂点のUV座標
		// 0--1
		// | /|
		// |/ |
		// 3--2
		var uv	= new Vector2[ 4 * drawNum ];
		// Every slot gets the same UVs; slots only differ after genRandomUV.
		foreach( int i in Enumerable.Range( 0, drawNum ) )
		{
			// Each rotated corner k gets the UV the unrotated branch gives corner k-1, mod 4,
			// which turns the image a quarter turn.
			if ( newSpriteInfo.rotated )
			{
				uv[ 4 * i + kgSpriteInfoBase.uvIndex[ 0 ] ]	= new Vector2( uvFrame.x, uvFrame.y + uvFrame.height );
				uv[ 4 * i + kgSpriteInfoBase.uvIndex[ 1 ] ]	= new Vector2( uvFrame.x, uvFrame.y );
				uv[ 4 * i + kgSpriteInfoBase.uvIndex[ 2 ] ]	= new Vector2( uvFrame.x + uvFrame.width, uvFrame.y );
				uv[ 4 * i + kgSpriteInfoBase.uvIndex[ 3 ] ]	= new Vector2( uvFrame.x + uvFrame.width, uvFrame.y + uvFrame.height );
			}
			else
			{
				uv[ 4 * i + kgSpriteInfoBase.uvIndex[ 0 ] ]	= new Vector2( uvFrame.x, uvFrame.y );
				uv[ 4 * i + kgSpriteInfoBase.uvIndex[ 1 ] ]	= new Vector2( uvFrame.x + uvFrame.width, uvFrame.y );
				uv[ 4 * i + kgSpriteInfoBase.uvIndex[ 2 ] ]	= new Vector2( uvFrame.x + uvFrame.width, uvFrame.y + uvFrame.height );
				uv[ 4 * i + kgSpriteInfoBase.uvIndex[ 3 ] ]	= new Vector2( uvFrame.x, uvFrame.y + uvFrame.height );
				
			}
		}
		newSpriteInfo.uv	= uv;
		
		return newSpriteInfo;
	}

	/// <summary>
	/// The base version does nothing; subclasses override it to fill the random arrays.
	/// </summary>
	virtual protected void genRandomUV()
	{
	}
	
	/// <summary>
	/// ランダム回転に用いるテクスチャの取得を順番ではなくランダムにするためのIndexを作成
	/// </summary>
	/// <returns>The random start indexes.</returns>
	/// <param name="_len">Length.</param>
	protected int[] genRandomStartIndexes( int _len )
	{
		var	stIdx	= UnityEngine.Random.Range( 0, _len );
		var	ls		= new List<int>( Enumerable.Range( stIdx, _len - stIdx ) );
		ls.AddRange( Enumerable.Range( 0, stIdx ) );
		
		return ls.ToArray();
	}


	/// <summary>
	/// Reads "w" and "h"; a missing key throws from the indexer.
	/// </summary>
	private Vector2 dic2Vector2( Dictionary<string, object> _dic )
	{
		float	wi	= Convert.ToSingle( _dic[ "w" ] );
		float	hg	= Convert.ToSingle( _dic[ "h" ] );
		
		return new Vector2( wi, hg );
	}
	
	private Rect dic2Rect( Dictionary<string, object> _dic )
	{
		float	x	= Convert.ToSingle( _dic[ "x" ] );
		float	y	= Convert.ToSingle( _dic[ "y" ] );
		float	wi	= Convert.ToSingle( _dic[ "w" ] );
		float	hg	= Convert.ToSingle( _dic[ "h" ] );
		
		return new Rect( x, y, wi, hg );
	}

}
