/*
 * Plays an interactive gacha pull sequence. Play assigns materials and rarity effects from the
 * received results and fades through black with GachaFade. Only after the fade in completes does
 * it set _isCameraAttached, so Update starts reading input. Update then runs a state machine:
 * Standby01 waits for a press on _col, PullUp01 scrubs the PullUp01 clip by drag distance or
 * rewinds it through revert on early release, and PullUp01_play waits for the clip to end, moves
 * to PullUp02 and starts PullingUp. PullingUp times sounds and the curtain particle, then fades to
 * white and calls the stored completion callback. Every wrapper Animation is driven together
 * through animFn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using evrovel.unity;
using UnityEngine;
using Share;

public class GachaAnimation : SingletonMonoBehaviour<GachaAnimation>
{
	/// <summary>
	/// Seconds from the start of PullingUp until the curtain particle is emitted.
	/// </summary>
	[ SerializeField ][ RangeAttribute( 0 , 3f ) ]
	private float _delayTime01 = 1.05f;
	/// <summary>
	/// Total seconds from the start of PullingUp to the white fade for a single result; PullingUp
	/// waits this minus _delayTime01, so with defaults 4.7 - 1.05 = 3.65 seconds after the curtain.
	/// </summary>
	[ RangeAttribute( 0 , 10f ) ][ SerializeField ]
	private float _delayTime02 = 4.7f;
	/// <summary>
	/// Same total delay as _delayTime02, used when more than one result is shown.
	/// </summary>
	[ SerializeField ][ RangeAttribute( 0 , 10f ) ]
	private float _delayTime02_2 = 5f;
	/// <summary>
	/// White fade durations for single and multiple results.
	/// </summary>
	[ SerializeField ]
	private float _delayTime03 = 0.7f;
	[ SerializeField ]
	private float _delayTime03_2 = 0.7f;
	[ SerializeField ]
	private MeshRenderer _container;
	/// <summary>
	/// One container per result in multiple mode; Play indexes _data by container index, so _data
	/// needs at least this many entries.
	/// </summary>
	[ SerializeField ]
	private MeshRenderer[] _containers_10;
	[ SerializeField ]
	private MeshRenderer _UI_one_W;
	[ SerializeField ]
	private MeshRenderer _UI_one_Y;
	[ SerializeField ]
	private MeshRenderer _UI_one_Y_N;
	[ SerializeField ]
	private MeshRenderer _UI_ten_Y;
	[ SerializeField ]
	private MeshRenderer _UI_ten_R;
	[ SerializeField ]
	private Material _rarity_n;
	[ SerializeField ]
	private Material _rarity_r;
	[ SerializeField ]
	private Material _rarity_sr;
	[ SerializeField ]
	private Material _rarity_ur;
	[ SerializeField ]
	private Material _UI_one_W_mat;
	[ SerializeField ]
	private Material _UI_one_Y_mat;
	[ SerializeField ]
	private Material _UI_ten_Y_mat;
	[ SerializeField ]
	private Material _UI_one_Y_N_mat;
	[ SerializeField ]
	private Material _UI_UI_ten_R_mat;
	[ SerializeField ]
	private Material _UI_UI_ten_BL_mat;
	[ SerializeField ]
	private Material _UI_one_P_mat;
	[ SerializeField ]
	private Material _UI_ten_G_mat;
	[ SerializeField ]
	private Material _UI_ten_R_mat;
	[ SerializeField ]
	private Material _UI_ten_B_mat;
	[ SerializeField ]
	private GachaFade _fade;
	[ SerializeField ]
	private Animator _guide;
	[ SerializeField ]
	private ParticleSystem _p_curtain;
	[ SerializeField ]
	private EffectPrefab _effectPrefab;
	[ SerializeField ]
	private Animator _movieStarter;
	[ SerializeField ]
	private Animator _movieEnder;
	[ SerializeField ]
	private Animation[] _wrappers;
	[ SerializeField ]
	private Animation[] _sound_materials;
	[ SerializeField ]
	private Camera _movieCamera;
	[ SerializeField ]
	private Animator _animator;
	[ SerializeField ]
	private Collider _col;
	[ SerializeField ]
	private MeshRenderer _meshidle;
	public GameObject enableSwitch;
	
	private AnimState _state = AnimState.Standby01;
	private bool _isTouch;
	private Vector3 _prevPos;
	/// <summary>
	/// Input gate, set once the opening fade in ends and cleared when the pull completes.
	/// </summary>
	private bool _isCameraAttached;
	private int _defTargetFrameRate;
	private Share.GACHA_TYPE _selectedGacha;
	/// <summary>
	/// Screen height in pixels of the idle mesh bounds; a drag of this length fully advances the
	/// PullUp01 clip.
	/// </summary>
	private float _touch_high_diff;
	private Share.TurnGachaData[] _data;
	private Action _onComplete;
	/// <summary>
	/// Keeps only one revert coroutine running at a time.
	/// </summary>
	private bool _isReverting;
	
	/// <summary>
	/// Serialized, but Play overwrites it from the result count.
	/// </summary>
	[ SerializeField ]
	private bool __isMultiple;

	public enum AnimState
	{
		Standby01,
		PullUp01,
		PullUp01_play,
		PullUp02
	}

	public enum Crystals
	{
		one,
		ten
	}

	protected override void ChildAwake()
	{
		// Projecting both bound corners through the movie camera gives the on-screen height used
		// to scale drag distance.
		Transform t = _meshidle.transform;
		Bounds b = _meshidle.bounds;
		Vector3 v1 = _movieCamera.WorldToScreenPoint(t.position - b.extents);
		Vector3 v2 = _movieCamera.WorldToScreenPoint(t.position + b.extents);
		
		_touch_high_diff = v2.y - v1.y;
	}

	void Update()
	{
		// Unity's object test passes for any live reference, active or not.
		if (!enableSwitch) return;
		if (!_isCameraAttached) return;

		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = _movieCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.collider == _col)
			{
				_isTouch = true;
				_prevPos = Input.mousePosition;
			}
		}
		
		// Releasing anywhere ends the touch, even if the press began off _col.
		if (Input.GetMouseButtonUp(0))
		{
			_isTouch = false;
		}

		switch (_state)
		{
			case AnimState.Standby01:
			{
				_guide.gameObject.SetActive(true);
				if (_isTouch)
				{
					_state = AnimState.PullUp01;
					// Each wrapper's clip starts at speed 0 so dragging can set its time directly.
					animFn((anim) => {
						anim.Stop();
						string name = _state.ToString();
						AnimationState current = anim[name];
						current.speed = 0;
						anim.wrapMode = WrapMode.Once;
						anim.Play(name);
					});
					// The guide arrow is frozen too and scrubbed by normalized time in dragging.
					_guide.Play("A_Yajirusi02");
					_guide.speed = 0;
				}
				break;
			}

			case AnimState.PullUp01:
			{
				if (_isTouch)
				{
					dragging();
				}
				else if (!_isReverting)
				{
					// Releasing before the threshold rewinds the clip back to standby.
					_isReverting = true;
					StartCoroutine(revert());
				}
				break;
			}

			case AnimState.PullUp01_play:
			{
				GachaAnimation self = this;
				_guide.gameObject.SetActive(false);
				_isTouch = false;
				// Set when any wrapper's clip has finished; that wrapper is switched to PullUp02
				// inside the lambda.
				bool frag = false;
				
				animFn((anim) => {
					if (!anim.isPlaying)
					{
						frag = true;
						self._state = AnimState.PullUp02;
						anim.Play( self._state.ToString() );
					}
				});
				
				// Runs once per pull, because PullUp02 has no case in the switch.
				if (frag)
				{
					if(_selectedGacha == Share.GACHA_TYPE.FRIEND)
					{
						_movieStarter.gameObject.SetActive(true);
					}
					else
					{
						_movieEnder.gameObject.SetActive(true);
					}
					_isCameraAttached = false;
					_animator.Play("move");
					StartCoroutine(PullingUp());
				}
				break;
			}
		}
	}

	public void Play(Share.GACHA_TYPE selectedGacha, Share.TurnGachaData[] recieved, Action onComplete = null, Action onStartEffect = null)
	{
		Action onStartEffect2 = onStartEffect;
		_selectedGacha = selectedGacha;
		// Resetting state and flags lets Play start a new pull after an earlier one.
		_state = AnimState.Standby01;
		_isReverting = false;
		animFn((anim) => {
					anim.wrapMode = WrapMode.Loop;
					});
		_guide.Play("A_Yajirusi01");
		_guide.speed = 1;

		_data = recieved;
		// More than one result selects the ten-container layout.
		__isMultiple = _data.Length > 1;

		// FRIEND uses one set of label materials, every other gacha type the other set.
		_UI_one_W.material = _selectedGacha == Share.GACHA_TYPE.FRIEND ? _UI_one_W_mat : _UI_one_Y_N_mat;

		_UI_one_Y.material = _selectedGacha == Share.GACHA_TYPE.FRIEND ? _UI_one_Y_mat : _UI_ten_Y_mat;

		_UI_one_Y_N.material = _selectedGacha == Share.GACHA_TYPE.FRIEND ? _UI_UI_ten_R_mat : _UI_UI_ten_BL_mat;
		
		_UI_ten_Y.material = _selectedGacha == Share.GACHA_TYPE.FRIEND ? _UI_one_P_mat : _UI_ten_G_mat;
		
		_UI_ten_R.material = _selectedGacha == Share.GACHA_TYPE.FRIEND ? _UI_ten_R_mat : _UI_ten_B_mat;
		
		_movieStarter.gameObject.SetActive(false);
		_movieEnder.gameObject.SetActive(false);

		if(__isMultiple)
		{
			for(int i=0; i<_containers_10.Length; i++)
			{
				MeshRenderer container = _containers_10[i];
				container.material = GetRarityMaterial(_data[i].Rarity);
				AddEffect(container, _data[i].Rarity);
			}
		}
		else
		{
			_container.material = GetRarityMaterial(_data[0].Rarity);
			AddEffect(_container, _data[0].Rarity);
		}

		_onComplete = onComplete;
		// The scene swap happens while the screen is black: hide the town GUI, enable the gacha
		// objects, then fade back in.
		_fade.FadeOut( 0.2f, delegate() {
			if(onStartEffect2 != null) onStartEffect2.Invoke();

			_defTargetFrameRate = Application.targetFrameRate;
			// -1 lets the platform use its default rate during the animation; PullingUp restores
			// the saved value.
			Application.targetFrameRate = -1;

			SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.gameObject.SetActive(false);
			SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isInGacha = false;
			enableSwitch.SetActive(true);
			_fade.FadeIn( 0.2f, delegate() {
				_isCameraAttached = true;
			});
		});
	}

	Material GetRarityMaterial(RARITY rarity)
	{
		switch(rarity)
		{
			// N and HN share a material; any rarity not listed gives null.
			case RARITY.N:	return _rarity_n;
			case RARITY.HN:	return _rarity_n;
			case RARITY.R:	return _rarity_r;
			case RARITY.SR:	return _rarity_sr;
			case RARITY.UR:	return _rarity_ur;
		}

		return null;
	}

	void AddEffect(MeshRenderer parent, RARITY rarity)
	{
		// Old children are cleared first so a repeated Play never stacks effects; N and HN leave
		// the container empty.
		Utils.DestroyAllChildren(parent);
		GameObject effect = null;
		switch(rarity)
		{
			case RARITY.R: 		effect = Instantiate(_effectPrefab._E_R01) as GameObject; break;
			case RARITY.SR: 	effect = Instantiate(_effectPrefab._E_SR01) as GameObject; break;
			case RARITY.UR: 	effect = Instantiate(_effectPrefab._E_UR01) as GameObject; break;
			default: return; 
		}
		Transform t = effect.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.Euler(Vector3.zero);
		t.localScale = Vector3.one;
	}

	/// <summary>
	/// Applies the action to every wrapper Animation; does nothing when the array is null.
	/// </summary>
	void animFn( Action<Animation> onComplete )
	{
		if(_wrappers == null) return;
		
		foreach (Animation anim in _wrappers) {
			onComplete(anim);
		}
	}

	[Serializable]
	class EffectPrefab
	{
		public GameObject _E_R01;
		public GameObject _E_SR01;
		public GameObject _E_UR01;
	}

	IEnumerator revert()
	{
		// Speed -1 plays PullUp01 backwards from wherever the drag left it.
		animFn((anim) => {
			anim.wrapMode = WrapMode.Once;
			AnimationState current = anim[AnimState.PullUp01.ToString()];
			current.speed = -1.0f;
		});
		_guide.speed = -1.0f;

		bool onStop = false;
		// Polls each frame until a wrapper's clip time reaches 0, then loops Standby01 and
		// restores the guide; the loop then exits without another yield.
		while(!onStop)
		{
			animFn((anim) => {
				AnimationState current = anim[AnimState.PullUp01.ToString()];
				if(current.time <= 0)
				{
					onStop = true;
				}
			});

			if(onStop)
			{
				animFn((anim) => {
					anim.wrapMode = WrapMode.Loop;
					anim.Play( AnimState.Standby01.ToString() );
				});
				_state = AnimState.Standby01;
				_guide.Play("A_Yajirusi01");
				_guide.speed = 1;
				_isReverting = false;
			}
			else
			{
				yield return null;
			}
		}
	}

	void dragging()
	{
		// Input.mousePosition has y growing upward, so diff.y is positive when the pointer moves
		// down from the anchor.
		Vector3 diff = _prevPos - Input.mousePosition;
		float newVal = diff.y;

		//	アップに至ら場合は後戻り防止でタッチ座標更新
		if(newVal < 0)
		{
			_prevPos = Input.mousePosition;
			newVal = 0;
		}

        bool onStop = false;
        // Maps drag to clip seconds: with _touch_high_diff 300, a 150-pixel drag gives 150 / 300 *
        // 0.8333333 = 0.4167; a full-height drag reaches 0.8333333, the threshold below.
        float progress = newVal / _touch_high_diff * 0.8333333f;
        animFn((anim) => {
            AnimationState current = anim[AnimState.PullUp01.ToString()];
            current.time = progress;

            if (current.time >= 0.8333333f)
            {
                onStop = true;
            }
        });
        // The guide takes progress as normalized time, so it follows the same value.
        _guide.Play("A_Yajirusi02", 0, progress);

		// Past the threshold the clip resumes at speed 1 and Update waits for it to finish.
		if(onStop)
		{
			_state = AnimState.PullUp01_play;
			animFn((anim) => {
				AnimationState current = anim[AnimState.PullUp01.ToString()];
				current.speed = 1.0f;
			});
		}
	}

	IEnumerator PullingUp()
	{
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_031_throw", false, true);
		
		Animation wrapAnim = null;
		if(_sound_materials != null)
		{
			// Index 1 holds the multiple-result sound material, index 0 the single one.
			wrapAnim = __isMultiple ? _sound_materials[1] : _sound_materials[0];
			
			if(wrapAnim != null)
			{
				wrapAnim.transform.parent.gameObject.SetActive(true);
			}			
		}

		yield return new WaitForSeconds(_delayTime01);
		_p_curtain.Emit(1);

		// The hit sound plays 0.5 seconds and SE_035 or SE_036 2 seconds after the curtain,
		// alongside the wait below.
		StartCoroutine(Wait(delegate() {
			SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_031_hit", false, true);
		}, 0.5f));

		string se_name = __isMultiple ? "SE_036" : "SE_035";
		StartCoroutine(Wait(delegate() {
			SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE(se_name, false, true);
		}, 2.0f));

		float startEffect = __isMultiple ? _delayTime02_2 : _delayTime02;
		yield return new WaitForSeconds(startEffect - _delayTime01);

		// The white fade only starts if no new Play has reset the state meanwhile.
		if(_state == AnimState.PullUp02)
		{
			float endEffect = __isMultiple ? _delayTime03_2 : _delayTime03;
			// Once white, the callback restores the frame rate and town GUI, hides the sound
			// material, runs the completion callback, disables the gacha objects and fades back
			// in.
			_fade.FadeOut( endEffect, Color.white, delegate() {
				Application.targetFrameRate = _defTargetFrameRate;

					SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.gameObject.SetActive(true);
				wrapAnim.transform.parent.gameObject.SetActive(false);
				if(_onComplete != null) _onComplete();
				enableSwitch.SetActive(false);
				_fade.FadeIn(0.2f);
			});
		}
	}

	/// <summary>
	/// Runs the action after the given number of seconds.
	/// </summary>
	IEnumerator Wait(Action onComplete, float wait)
	{
		yield return new WaitForSeconds(wait);
		onComplete();
	}
}
