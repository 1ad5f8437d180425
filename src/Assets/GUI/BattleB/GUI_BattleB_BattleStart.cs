/*
 * Destroys its own GameObject when SelfRemove is called.
 */
using UnityEngine;

public class GUI_BattleB_BattleStart : MonoBehaviour {
	
	public void SelfRemove() {
		Destroy(transform.gameObject);
	}
}
