/*
 * Spins its object about the local z axis by length degrees every frame.
 */
using UnityEngine;

public class GUI_Rotater : MonoBehaviour
{
    public float length;
    private void Start()
    {
    }

    private void Update()
    {
        transform.Rotate(Vector3.forward * length);
    }
}
