using UnityEngine;

/// <summary>
/// Particle dynamic scaler.
/// This script allows for dynamic scaling of all particles at runtime.
/// This includes scaling all particle speeds, sizes and gravities.
/// You can also control if the gameobject is scaled aswell (It may contain further child objects).
/// </summary>
public class ParticleDynamicScaler : MonoBehaviour {
		
	/// <summary>
	/// Speed scale factor for this particle system
	/// </summary>
	public float particleScale = 1.0f;
	
	/// <summary>
	/// Also scale the game object?
	/// </summary>
	public bool alsoScaleGameobject = true;

	private float internalParticleScale = 1f;
	private Transform cachedTransform;

	/// <summary>
	/// Cache components
	/// </summary>
	void Awake(){
		this.cachedTransform = this.transform;
		// The inspector value counts as already applied, so only later changes rescale the
		// particle systems.
		this.internalParticleScale = this.particleScale;
	}

	/// <summary>
	/// Timing fix
	/// </summary>
	void Start () {
		this.Update();
	}

	/// <summary>
	/// Act on scale factor change
	/// </summary>
	void Update () {
		// Zero and negative scales are ignored, which also keeps the divisor above zero.
		if(this.internalParticleScale != particleScale && this.particleScale>0.0f){
			if(alsoScaleGameobject){
				this.cachedTransform.localScale = new Vector3(this.particleScale, this.particleScale, this.particleScale);	
			}
			
			// Ratio to the scale already applied, since the systems carry it; going from 2 to 3
			// multiplies by 1.5, not 3.
			float sizeFactor = this.particleScale/this.internalParticleScale;
			ScaleShurikenSystems(sizeFactor);
			this.internalParticleScale = this.particleScale;
		}
	}

	/// <summary>
	/// Scales the shuriken systems.
	/// </summary>
	/// <param name="sizeFactor">Size factor.</param>
	void ScaleShurikenSystems(float sizeFactor){
		ParticleSystem[] systems =  GetComponentsInChildren<ParticleSystem>();		
		foreach(ParticleSystem system in systems){	
			
			// Scale
			system.startSpeed			*= sizeFactor;
			system.startSize 			*= sizeFactor;
			// Gravity
			system.gravityModifier 		*= sizeFactor;
		}
		
	}
}
