/*
 * Spins the object every frame at Rot degrees per second about its own local axes.
 */
using UnityEngine;

public class AsteroidRotation : MonoBehaviour
{
    public Vector3 Rot;

    void Update()
    {
        transform.Rotate(Rot * Time.deltaTime);
    }
}
