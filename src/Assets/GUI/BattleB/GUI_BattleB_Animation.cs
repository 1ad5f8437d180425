/*
 * Plays a named Animator state on demand and reports when it ends. Play and PlayToPause activate
 * the object, keep the caller's callback and start a coroutine that waits for the state to begin
 * and then end, bounded by a time limit. Completion either hides the object or freezes the
 * animator at speed zero; both paths run the callback, disable the animator and notify the shared
 * battle properties with this component's animation type.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUI_BattleB_Animation : MonoBehaviour {
	
	//***** property 
	private string _animationName;
	private GUI_BattleB_Properties _guiBattleBProps = null;
	private GUI_BattleB_Properties _props {
		get {
			if(_guiBattleBProps == null) {
				_guiBattleBProps = GUI_BattleB_Properties.Instance;
			}
			return _guiBattleBProps;
		}
	}
	
	
	//***** inspector 
	public Animator anim;
	
	[SerializeField]
	GUI_BattleB_Properties.AnimationType animType;
	
	//***** private function
	private Action _onEndCallback = null;
	
	private void Awake() {
		anim.enabled = false;
	}
	
	private void Start() {
		this.gameObject.SetActive(false);
	}
	
	public void Play(string animationName, Action callBack = null) {
		this.gameObject.SetActive(true);
		_onEndCallback = callBack;
		StartCoroutine(PlayAnim(animationName, ()=>{OnCompleteAnimation();}));
	}
	public void PlayToPause(string animationName, float playLimitTime, Action callBack = null) {
		this.gameObject.SetActive(true);
		_onEndCallback = callBack;
		StartCoroutine(PlayAnim(animationName, OnCompleteAndPauseAnimation, playLimitTime));
	}
	public void Hide() {
		this.gameObject.SetActive(false);
	}
	
	private IEnumerator PlayAnim(string animationName, Action onCompleteAction, float playLimitTime = 3f) {
		
		_animationName = animationName;
		
		//play anim.
		anim.enabled = true;
		anim.Play(_animationName);
		// A previous pause leaves speed at zero; without this reset the new state would never
		// advance.
		if(anim.speed == 0f) {
			anim.speed = 1;
		}
		
		//wait & check, until playing end.
		// => ( this anim always play => must time out.)
		float time = 0f;
		// One budget covers both waits, so with the default 3 s a state that takes 1 s to appear
		// has only 2 s left to finish.
		float limitTime = playLimitTime;
		while(!IsPlaying(_animationName) && time < limitTime) {
			time += Time.deltaTime;
			yield return null;
		}
		while(IsPlaying(_animationName) && time < limitTime) {
			time += Time.deltaTime;
			yield return null;
		}
		
		//execute.
		onCompleteAction();
		
		yield break;
	}
	
	private void OnCompleteAnimation(bool isActive = false) {
		this.gameObject.SetActive(isActive);
		if(_onEndCallback != null) {
			_onEndCallback();
		}
		anim.enabled = false;
		_props.OnCompleteAnimation(animType);
	}
	
	private void OnCompleteAndPauseAnimation() {
		// Stops a second completion, e.g. when SkipAndPause has already paused and the original
		// wait later times out.
		if(anim.speed == 0) return;
		
		anim.speed = 0;
		
		OnCompleteAnimation(true);
	}
	
	private bool IsPlaying(string animationName) {
		return anim.GetCurrentAnimatorStateInfo(0).IsName(animationName);
	}
	
	public void SkipAndPause() {
		if(this.gameObject.activeSelf) {
			StartCoroutine(SkipAndPauseCoroutine());
		}
	}
	
	private IEnumerator SkipAndPauseCoroutine() {
		// Jumps to the end of the state (normalized time 1) and waits one frame so that pose is
		// applied before pausing.
		anim.Play(_animationName, -1, 1f);
		yield return null;
		OnCompleteAndPauseAnimation();
	}
}
