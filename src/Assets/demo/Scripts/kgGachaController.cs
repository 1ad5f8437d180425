/*
 * Drives a pull-down gacha animation from mouse input as a four-state machine whose states share
 * names with the animation clips. A press freezes the PullUp01 clip, and dragging down then scrubs
 * its time. Reaching the clip's end switches to PullUp02. Releasing before that plays the clip
 * backward to Standby01. Releasing in PullUp02 shows one randomly chosen beam and plays PullUp03
 * once. The next release hides all beams and loops Standby01 again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class kgGachaController : MonoBehaviour
{
	/// <summary>
	/// Each value's ToString() is used as a clip name, so renaming a value requires a clip with the
	/// new name.
	/// </summary>
	public enum AnimState {
		Standby01,
		PullUp01,
		PullUp02,
		PullUp03,
	}
	public enum Crystals{
		one,
		ten
	}

	[SerializeField] private Animation[] animations_body;
	[SerializeField] private Animation[] animations_beam;
	private AnimState current_state = AnimState.Standby01;
	/// <summary>
	/// Kept across frames, because GetMouseButtonDown and GetMouseButtonUp are only true on the
	/// frame of the change.
	/// </summary>
	private bool pressing = false;
	private Vector3 initial_pos;


	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( Input.GetMouseButtonDown(0) ) {
			pressing = true;
			initial_pos = Input.mousePosition;
		}
		if ( Input.GetMouseButtonUp(0) ) {
			pressing = false;
		}

		switch (current_state) {
		case AnimState.Standby01:
			if ( pressing ) {
				current_state = AnimState.PullUp01;
				animFn((a)=>{
					a.Stop();
					var n = current_state.ToString();
					var state = a[n]; 
					// Speed 0 stops the clip from advancing by itself, so dragging sets its time
					// directly.
					state.speed = 0;
					a.Play(n);
				});	
			}
			break;
		case AnimState.PullUp01:
			if ( pressing ) {
				dragging();
			} else if ( Input.GetMouseButtonUp(0) ) {
				StartCoroutine(revert());
			}
			break;
		case AnimState.PullUp02:
			if ( !pressing ) {
				current_state = AnimState.PullUp03;
				StartCoroutine(PullingUp());
			}
			break;
		case AnimState.PullUp03:
			if ( Input.GetMouseButtonUp(0) ) {

				if ( animations_beam != null ) {
					foreach(var anim in animations_beam) {
						if ( anim == null ) {
							continue;
						}
						anim.Stop();
						// Hides the beam's parent object; PullingUp shows it again.
						anim.transform.parent.gameObject.SetActive(!true);
					}
				}

				current_state = AnimState.Standby01;
				animFn((a)=>{
					a.wrapMode = WrapMode.Loop;
					a.Play(current_state.ToString());
				});	
			}
			break;
		}
	}

	private void animFn(System.Action<Animation> a){
		if (animations_body == null) {
			return;
		}
		foreach(var target in animations_body) {
			a(target);
		}
	}



	/// <summary>
	/// Sets PullUp01 to run backward at speed -1 and waits until any body's clip time reaches 0,
	/// then loops Standby01. The state stays PullUp01 until the loop ends.
	/// </summary>
	IEnumerator revert(){
		{
			animFn((a)=>{
				a.wrapMode = WrapMode.Once;
				var state = a[AnimState.PullUp01.ToString()]; 
				state.speed = -1f;
			});	
		}
		var end_clip = false;
		while(true){
			animFn((a)=>{
				var state = a[AnimState.PullUp01.ToString()]; 
				if ( state.time <= 0 ) {
					end_clip = true;
				}
			});	
			if ( end_clip ) {
				break;
			}
			yield return null;
		}
		animFn((a)=>{
			a.wrapMode = WrapMode.Loop;
			a.Play(AnimState.Standby01.ToString());
		});	
		current_state = AnimState.Standby01;
	}

	private void dragging(){
		// Screen y grows upward, so a downward drag gives a positive ab_y; moving above the origin
		// moves the origin up with the pointer.
		var abs = initial_pos - Input.mousePosition;
		float ab_y = abs.y;
		if ( ab_y < 0 ) {
			initial_pos = Input.mousePosition;
			ab_y = 0;
		}
		bool done = false;

		animFn((a)=>{
			var state = a[AnimState.PullUp01.ToString()];
			if ( Screen.dpi < 10f ) {
				state.time = ab_y / 350;
			} else {
				// Scrubbing is scaled to screen density: 350 pixels gives 1 second when dpi is
				// below 10, and at 440 dpi it gives 350 / 350 * 220 / 440 = 0.5 seconds.
				state.time = ab_y / 350 * 220f / Screen.dpi;
			}
			// done is set if any body's clip has reached its length.
			if ( state.time >= state.length ) {
				done = true;	
			}
		});	

		if ( done ) {
			current_state = AnimState.PullUp02;
			animFn((a)=>{
				a.Play(current_state.ToString());
			});	
		}
	}

	IEnumerator PullingUp(){
		if ( animations_beam != null ) {
			var leng = animations_beam.Length;
			// Random.Range with int bounds excludes the upper bound, so every index from 0 to leng
			// - 1 can be picked.
			var select_anim = animations_beam[Random.Range(0, leng)];
			if ( select_anim != null ) {
				select_anim.transform.parent.gameObject.SetActive(true);
			}
		}

		var name = AnimState.PullUp03.ToString();
		animFn((a)=>{
			a.wrapMode = UnityEngine.WrapMode.Once;
			a.Play(name);
		});	

		var end_clip = true;
		while( end_clip ){
			animFn((a)=>{
				// end_clip is overwritten for each body, so only the last body in the array
				// decides when the wait ends.
				end_clip = a.isPlaying;
			});
			yield return null;	
		}
		Debug.Log("end");
	}
}
