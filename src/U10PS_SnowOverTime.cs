/*
 * Animates the first material's _SnowAmount between 0 and 1 as (sin(totalTime × speed) + 1) / 2,
 * completing one full cycle every 2π/speed seconds.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class U10PS_SnowOverTime : MonoBehaviour
{
    private MeshRenderer meshRenderer;

    public float speed = 0.6f;
    private float totalTime;

    void Start()
    {
        meshRenderer = gameObject.GetComponent<MeshRenderer>();
        // Starting at 4.71/speed puts the sine near 3π/2, where it is -1, so the snow amount
        // begins at about 0 and rises.
        totalTime = ((1.0f / speed) * 4.71f);
    }

    // Update is called once per frame
    void Update ()
    {
        Material[] tempMaterial = meshRenderer.materials;

        var amount = (Mathf.Sin(totalTime * speed) + 1.0f) / 2.0f;

        tempMaterial[0].SetFloat("_SnowAmount", amount);
        totalTime += Time.deltaTime;

        meshRenderer.materials = tempMaterial;
    }
}
