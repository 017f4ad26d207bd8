/*
 * Gives subclasses a transform property that looks up this object's Transform on first use and
 * then reuses the cached reference.
 */
using UnityEngine;

public class AutoBehaviour : MonoBehaviour
{
    private Transform _transform;

    protected Transform transform
    {
        get
        {
            return (_transform == null)
                ? _transform = GetComponent<Transform>()
                : _transform;
        }
    }
}
