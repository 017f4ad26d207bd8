/*
 * Animates the first material's _Cutoff each frame as sin(t × speed), cycling between -1 and 1
 * every 2π/speed seconds, about 12.6 s at the default 0.5.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class U10PS_DissolveOverTime : MonoBehaviour
{
    private MeshRenderer meshRenderer;

    public float speed = 0.5f;
    private float t;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        Material[] tempMaterial = meshRenderer.materials;
        tempMaterial[0].SetFloat("_Cutoff", Mathf.Sin(t * speed));
        t += Time.deltaTime;

        meshRenderer.materials = tempMaterial;
    }
}
