/*
 * Spawns one instance of each configured effect path as a child at this object's position, then
 * winds the instances down. It can either wait for their particles to finish or stop and clear
 * them at once. SetEffectPaths or StartEffect sets the state to Playing, and Update then fills
 * every empty slot. When RequestEnd is set, Update calls EndEffect(0) to begin waiting, and later
 * frames keep calling EndEffect until activeCount reaches zero and the state returns to None.
 * While paused, Update does nothing.
 */
using UnityEngine;
using System.Linq;

public class CityFactoryLevelUpEffect : MonoBehaviour {
	public EffectSettingProperties[] EffectSettings;

	GameObject[] effectObjects;
	int activeCount;
	bool isPaused;
	EffectStat state;
	bool requestEnd;

	public bool RequestEnd {
		get { return requestEnd; }
		set { requestEnd = value; }
	}

	void Start () {
		effectObjects = new GameObject[EffectSettings.Length];
		state = EffectStat.None;
		activeCount = 0;
		isPaused = false;
	}

	void Update () {
		if( isPaused )
			return;

		if( state == EffectStat.Playing ) {
			for( int i = 0; i < effectObjects.Length; i++ ) {
				if( !effectObjects[i] ) {
					string path = EffectSettings[i].Path;
					// A slot stays filled until EndEffect destroys it, so each path spawns once
					// per play and the sound plays once per successful spawn.
					effectObjects[i] = Object.Instantiate( RexAssetBundle.Load( path ), transform.position, transform.rotation ) as GameObject;
					if( effectObjects[i] ) {
						effectObjects[i].transform.parent = transform;
						activeCount++;
						SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE_UI( 57 );
					}
				}
			}
			if( RequestEnd ) {
				EndEffect( 0 );
			}
		}
		else if( state == EffectStat.AliveWaiting ) {
			// The state is already AliveWaiting here, so EndEffect keeps it and only removes
			// instances whose particles have all died; the mode argument matters only when leaving
			// Playing.
			EndEffect( 2 );
		}
	}

	public void SetEffectPaths( string[] paths )
	{
		// Paths can be replaced only while idle; a call made during play or wind-down is ignored.
		if( state != EffectStat.None )
			return;

		if( paths != null && paths.Length > 0 ) {
			// Null or empty entries are dropped, so ["a", "", "b"] yields two settings and two
			// slots.
			EffectSettings = Enumerable.Range( 0, paths.Length )
				.Select( index => {
					string path = paths[index];
					if( string.IsNullOrEmpty( path ) )
						return null;
					return new EffectSettingProperties() { Path = path };
				} )
				.Where( setting => setting != null )
				.ToArray();
			state = EffectStat.Playing;
			effectObjects = new GameObject[EffectSettings.Length];
		}
	}

	public void SetEffectPath( string path )
	{
		SetEffectPaths( new string[] { path } );
	}

	public void StartEffect()
	{
		state = EffectStat.Playing;
		activeCount = 0;
		isPaused = false;
		// The slot array must already exist, either from Start or from SetEffectPaths.
		for( int i = 0; i < effectObjects.Length; i++ ) {
			if( effectObjects[i] ) {
				Object.Destroy( effectObjects[i] );
			}
			effectObjects[i] = null;
		}
	}

	public void EndEffect( int mode = 0 )
	{
		if( state == EffectStat.Playing ) {
			// Mode 0 lets the particles finish on their own; any other value stops and clears them
			// in this same call.
			if( mode == 0 ) {
				state = EffectStat.AliveWaiting;
			} else {
				state = EffectStat.Stopping;
			}
		}

		for( int i = 0; i < effectObjects.Length; i++ ) {
			if( effectObjects[i] ) {
				ParticleSystem[] particles = effectObjects[i].GetComponentsInChildren<ParticleSystem>();
				bool alive = false;
				for( int j = 0; j < particles.Length; j++ ) {
					if( state == EffectStat.AliveWaiting ) {
						if( particles[j].IsAlive() ) {
							alive = true;
							break;
						}
					}
					else if( state == EffectStat.Stopping ) {
						particles[j].Stop( true );
						particles[j].Clear( true );
					}
				}
				// Outside AliveWaiting, alive stays false, so every instance is destroyed in this
				// pass.
				if( !alive ) {
					Object.Destroy( effectObjects[i] );
					effectObjects[i] = null;
					activeCount--;
				}
			}
		}

		// Reaching None also lets SetEffectPaths accept new paths again.
		if( activeCount <= 0 ) {
			state = EffectStat.None;
		}
	}

	public void SetPauseParticle( bool pause )
	{
		if( state != EffectStat.None ) {
			isPaused = pause;
			for( int i = 0; i < effectObjects.Length; i++ ) {
				if( effectObjects[i] ) {
					ParticleSystem[] particles = effectObjects[i].GetComponentsInChildren<ParticleSystem>();
					foreach( ParticleSystem particle in particles ) {
						if( pause ) {
							particle.Pause( true );
						} else {
							particle.Play( true );
						}
					}
				}
			}
		}
	}

	[System.Serializable]
	public class EffectSettingProperties {
		public string Path;
	}

	enum EffectStat {
		None = 0,
		Playing = 1,
		Stopping = 2,
		AliveWaiting = 3,
		Stopped = 4,
	}
}
