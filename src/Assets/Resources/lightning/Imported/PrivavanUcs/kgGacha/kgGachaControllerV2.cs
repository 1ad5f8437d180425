/*
 * Drives a pull-down gacha effect from mouse button 0 with a four-state machine. A press freezes
 * the PullUp01 clip at speed 0 on every entry of animations, and a downward drag scrubs its time.
 * Past a threshold the clip plays forward, and when a clip stops that clip switches to PullUp02
 * while the Animator plays "move" and PullingUp shows one random object and then fades in a black
 * panel. Releasing early runs revert instead, and a click in PullUp02 resets everything to
 * Standby01. state, isHold and HoldPoint are shared between Update and the coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class kgGachaControllerV2 : MonoBehaviour
{
	/// <summary>
	/// The values double as clip names through ToString(), so each Animation in animations needs
	/// clips with exactly these names.
	/// </summary>
	public enum AnimState
	{
		Standby01,
		PullUp01,
		PullUp01_play,
		PullUp02,
	}
	
	public enum Crystals
	{
		one,
		ten,
	}
	
	[SerializeField] Animation[]	animations;
	[SerializeField] Animation[]	anim_objects;
	[SerializeField]
	[Range(0.0f, 10.0f)]
	float	anim_objectsBlacking	= 5.0f;
	[SerializeField] Animator		render;
	
	[SerializeField] UIPanel		pu2_black;
	AnimState	state		= AnimState.Standby01;
	bool		isHold		= false;
	
	/// <summary>
	/// Mouse position at the last press; dragging moves it down to the pointer whenever the pointer
	/// goes above it, so the pull is measured from the highest point reached.
	/// </summary>
	Vector3		HoldPoint;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// isHold is updated before the switch, so a press in this frame is already seen by
		// Standby01.
		if ( Input.GetMouseButtonDown( 0 ) )
		{
			this.isHold		= true;
			this.HoldPoint	= Input.mousePosition;
		}
		if ( Input.GetMouseButtonUp( 0 ) )
		{
			this.isHold		= false;
		}
		
		
		
		switch ( this.state )
		{
		case AnimState.Standby01:
			if ( this.isHold )
			{
				this.state		= AnimState.PullUp01;
				// Stop then Play with speed 0 leaves PullUp01 parked at time 0, so only dragging
				// moves it; state is set first so name reads "PullUp01".
				this.animFn((el) => {
					el.Stop();
					string	name		= this.state.ToString();
					AnimationState				animState = el[ name ];
					animState.speed = 0.0f;
					
					el.wrapMode = WrapMode.Once;
					el.Play( name );
				});
			}
			break;
			
		case AnimState.PullUp01:
			if ( this.isHold )
			{
				// 引っ張ってるとき
				this.dragging();
			}
			else if ( Input.GetMouseButtonUp( 0 ) )
			{
				// 離すと元に戻る
				StartCoroutine( this.revert() );
			}
			break;
			
		// Each frame, any Animation that has stopped is moved to PullUp02; because state changes
		// on the first stop, the Animator and PullingUp start only once.
		case AnimState.PullUp01_play:
			this.isHold	= false;
			bool	isChenge	= false;
			this.animFn( (a) => {
            	if ( !a.isPlaying )
            	{
					isChenge	= true;
            		this.state	= AnimState.PullUp02;
            		a.Play( this.state.ToString() );
            	}
			});
			if ( isChenge )
			{
				this.render.Play( "move" );
				StartCoroutine("PullingUp");
			}
			break;
			
		case AnimState.PullUp02:
			if ( Input.GetMouseButtonDown( 0 ) )
			{
				// The string form is needed because PullingUp was started by name.
				StopCoroutine("PullingUp");
				this.pu2_black.gameObject.SetActive( false );
				state						= AnimState.Standby01;
				if ( this.anim_objects != null )
				{
					for ( int i = 0; i < this.anim_objects.Length; ++i )
					{
						Animation	anim	= this.anim_objects[ i ];
						if ( anim == null )
						{
							continue;
						}
						anim.Stop();
						// PullingUp activates the parent of the chosen object, so the parent is
						// what gets hidden here.
						anim.transform.parent.gameObject.SetActive( false );
					}
				}
				this.render.Play( "Idle" );
			}
			break;
		}
	}
	
	/// <summary>
	/// Runs fn on each entry of animations; a null array does nothing.
	/// </summary>
	void animFn(System.Action<Animation> fn)
	{
		if ( this.animations == null )
		{
			return;
		}
		
		foreach ( var el in this.animations )
		{
			fn( el );
		}
	}
	
	/// <summary>
	/// Sets PullUp01 to speed -1 so it plays back from wherever dragging left it, then polls each
	/// frame until a clip's time reaches 0. After that it loops Standby01 and returns state to
	/// Standby01.
	/// </summary>
	IEnumerator revert()
	{
		// 逆再生
		this.animFn((el) => {
			el.wrapMode		= WrapMode.Once;
			AnimationState	a		= el[ AnimState.PullUp01.ToString() ];
			a.speed	= -1.0f;
		});
		
		bool	isReverse = false;
		while ( true )
		{
			this.animFn((a) => {
				AnimationState				anim = a[ AnimState.PullUp01.ToString() ];
				if ( anim.time <= 0 )
				{
					isReverse = true;
				}
			});
			if ( isReverse )
			{
				break;
			}
			yield return null;
		}
		
		this.animFn((a) => {
			a.wrapMode	= WrapMode.Loop;
			a.Play( AnimState.Standby01.ToString() );
		});
		this.state	= AnimState.Standby01;
	}
	/// <summary>
	/// dif.y grows as the pointer moves down from HoldPoint. With dpi below 10 the DPI is ignored
	/// and 350 px equals 1 s of clip time. At 440 dpi, 700 px gives 700/350*220/440 = 1.0 s. The
	/// threshold is (100/60)/2 ≈ 0.833 s, which is about 292 px when DPI is ignored.
	/// </summary>
	void dragging()
	{
		// 引っ張ってるとき
		var	dif	= this.HoldPoint - Input.mousePosition;
		float	per	= dif.y;
		
		if ( per < 0 )
		{
			this.HoldPoint	= Input.mousePosition;
			per	= 0;
		}
		
		bool	isPlaying	= false;
		this.animFn((el) => {
			AnimationState				anim = el[ AnimState.PullUp01.ToString() ];
			if ( Screen.dpi < 10.0f )
			{
				anim.time	= per / 350.0f;
			}
			else
			{
				anim.time	= per / 350.0f * 220.0f / Screen.dpi;
			}

			if ( anim.time >= ((100.0f/60.0f)/2.0f) )
			{
				isPlaying	= true;
			}
		});
		
		// Speed 1 lets the clip finish on its own from the scrubbed time; PullUp01_play then waits
		// for it to stop.
		if ( isPlaying )
		{
			this.state		= AnimState.PullUp01_play;
			
			this.animFn((el) => {
				AnimationState				anim = el[ AnimState.PullUp01.ToString() ];
				anim.speed = 1.0f;
			});
		}
	}
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the pick is 0..num-1.
	/// </summary>
	IEnumerator PullingUp()
	{
		if ( this.anim_objects != null && this.anim_objects.Length > 0 )
		{
			var	num	= this.anim_objects.Length;
			var rndAnim	= this.anim_objects[ UnityEngine.Random.Range( 0, num ) ];
			if ( rndAnim != null )
			{
				rndAnim.transform.parent.gameObject.SetActive( true );
			}
		}
		yield return new WaitForSeconds( this.anim_objectsBlacking );

		// A click during the wait has already reset state, so the fade is skipped.
		if ( this.state != AnimState.PullUp02 )
		{
			yield break;
		}
		
		this.pu2_black.gameObject.SetActive( true );
		
		const float UI_FULL_BLACK_TIME	= 0.7f;
		float time	= 0.0f;
		
		// Alpha rises linearly with elapsed time, for example 0.35 s gives 0.5.
		while( time < UI_FULL_BLACK_TIME )
		{
			var		per		= time / UI_FULL_BLACK_TIME;
			
			this.pu2_black.alpha	= per;
			
			yield return null;
			time += Time.deltaTime;
		}
	}

}
