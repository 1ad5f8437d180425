/*
 * On enable, gives this object's renderer, or its particle system's renderer, a copy of its shared
 * material with renderQueue applied, and destroys that copy on destroy.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour 
{
	private Renderer  _renderer;
	private Material  _material;

	public int renderQueue = 3000;

	private void OnEnable()
	{
		Set();
	}

	private void Set()
	{
		_renderer = renderer;
		if( _renderer == null )
		{
			ParticleSystem pa = GetComponent<ParticleSystem>();
			if( pa != null )
			{
				_renderer = pa.renderer;
			}
		}
		if( _renderer != null )
		{
			_material= new Material(_renderer.sharedMaterial);
			_material.renderQueue = renderQueue;
			_renderer.material   = _material;
		}
	}

	private void OnDestroy()
	{
		if( _material != null )
		{
			Destroy( _material );
		}
	}

}
