/*
 * Turns this object every frame to face the Target's world position.
 */
using UnityEngine;

public class LookAt : AutoBehaviour
{
    public Transform Target;
    private void Update()
    {
        transform.LookAt(Target.position);
    }
}
