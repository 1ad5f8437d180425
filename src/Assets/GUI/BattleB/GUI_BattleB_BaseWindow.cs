/*
 * Base for battle windows that pop in with a scale tween from 0.8 to 1.
 */
using UnityEngine;

[RequireComponent(typeof(TweenScale))]
public class GUI_BattleB_BaseWindow : MonoBehaviour {

#region VARIABLE

	private GUI_BattleB_Properties _guiBattleBProps = null;
	
	protected GUI_BattleB_Properties _props {
		get {
			if(_guiBattleBProps == null) {
				_guiBattleBProps = GUI_BattleB_Properties.Instance;
			}
			return _guiBattleBProps;
		}
	}

#endregion


#region SERIALIZE

	[SerializeField]
	private TweenScale			_tweenScale;
#endregion


	protected virtual void OnEnable()
	{
	}

#region OVERRIDE METHODS

	protected virtual void OnDisable()
	{
		// Rewinding and re-enabling the tween on disable makes the next enable replay the pop-in
		// from its start.
		_tweenScale.ResetToBeginning();
		_tweenScale.enabled = true;
	}
#endregion


#region PRIVATE METHODS

	private void OnValidate()
	{
		// Runs in the editor; the RequireComponent attribute keeps a TweenScale on the object.
		_tweenScale = GetComponent<TweenScale>();
		_tweenScale.from = new Vector3(0.8f, 0.8f, 1f);
		_tweenScale.to = new Vector3(1f, 1f, 1f);
	}

#endregion
}
