/*
 * Drives a black-hole shader through the renderer's shared material, so every renderer using that
 * material asset changes with it. Start caches the material and pushes all inspector values to it.
 * ConsumeEnergy arms a timer, and Update plays that timer as a shrink-then-flare pulse before
 * restoring the base values. SetDiscTilt rewrites only the tilt vector and needs Start to have
 * cached the material first.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class BlackHole3DController : MonoBehaviour
{
    public float eventHorizonRadius = 1f;
    public float lensingStrength = 0.8f;
    public float discBrightness = 2f;
    public float discRotationSpeed = 0.3f;
    public Vector3 discTilt = new Vector3(0, 1, 0);
    public float hawkingGlow = 0.15f;
    public int raySteps = 64;

    private Material mat;
    private float consumeTimer;

    void Start()
    {
        mat = GetComponent<Renderer>().sharedMaterial;
        UpdateProperties();
    }

    void Update()
    {
        // Consume animation
        if (consumeTimer > 0)
        {
            consumeTimer -= Time.deltaTime;
            // t stays 1 while more than 0.5 s remain, then falls to 0. With amount 1 the timer
            // starts at 3 s: the radius sits at 70% for 2.5 s, then over the last half second it
            // grows back to 100% while brightness climbs to 2.5x.
            float t = Mathf.Clamp01(consumeTimer * 2f);
            
            // Temporary expansion
            mat.SetFloat("_EventHorizonRadius", eventHorizonRadius * (0.7f + 0.3f * (1f - t)));
            mat.SetFloat("_DiscBrightness", discBrightness * (1f + 1.5f * (1f - t)));
            
            // On the last frame the unscaled base values are written back, so brightness drops
            // straight from its peak to discBrightness.
            if (consumeTimer <= 0)
                UpdateProperties();
        }
    }

    void UpdateProperties()
    {
        mat.SetFloat("_EventHorizonRadius", eventHorizonRadius);
        mat.SetFloat("_LensingStrength", lensingStrength);
        mat.SetFloat("_DiscBrightness", discBrightness);
        mat.SetFloat("_DiscRotationSpeed", discRotationSpeed);
        mat.SetVector("_DiscTilt", new Vector4(discTilt.x, discTilt.y, discTilt.z, 0));
        mat.SetFloat("_HawkingGlow", hawkingGlow);
        mat.SetInt("_Steps", raySteps);
    }

    public void ConsumeEnergy(float amount)
    {
        // Taking the max keeps a smaller call from cutting short a longer pulse that is already
        // running; for example, amount 0.5 gives 1.5 s.
        consumeTimer = Mathf.Max(consumeTimer, amount * 3);
    }

    public void SetDiscTilt(Vector3 axis, float angle)
    {
        Quaternion rot = Quaternion.AngleAxis(angle, axis.normalized);
        // Rotates world up by angle degrees about axis, so axis (1,0,0) with angle 90 gives
        // (0,0,1). Storing the result in discTilt keeps it through a later UpdateProperties.
        discTilt = rot * Vector3.up;
        mat.SetVector("_DiscTilt", new Vector4(discTilt.x, discTilt.y, discTilt.z, 0));
    }
}
