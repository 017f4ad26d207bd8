/*
 * Adds mouse movement to an accumulated rotation and eases this transform toward it each frame.
 */
using UnityEngine;

public class MouseOrbit : MonoBehaviour
{
    Vector3 rot;

    void Update()
    {
        rot += new Vector3(-Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"), 0);
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(rot), Time.deltaTime * 5); // Smooth orbit
    }
}
