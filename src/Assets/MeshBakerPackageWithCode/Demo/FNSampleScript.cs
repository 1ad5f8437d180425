/*
 * Holds prefab, material and texture references; its Start and Update are empty.
 */
using UnityEngine;

public class FNSampleScript : MonoBehaviour {
	public GameObject prefab;
	public Material material;
	public Texture texture;


	void Start() {
	}

	void Update() {
	}
}
