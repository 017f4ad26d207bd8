/*
 * Drives a black-hole shader from inspector values. Start uses blackHoleMat if one is assigned,
 * otherwise the renderer's shared material, and writes all values to it. ConsumeEnergy arms a
 * timer that Update plays as a shrink-then-flare pulse before restoring the base values.
 * SetDiscTilt changes only the tilt.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class BlackHoleController : MonoBehaviour
{
    public float eventHorizonRadius = 0.15f;
    public float lensingStrength = 0.8f;
    public float discBrightness = 1.0f;
    public float discRotationSpeed = 0.5f;
    public Vector3 discTilt = new Vector3(0, 1, 0);
    public float hawkingGlow = 0.15f;

    public Material blackHoleMat;
    private float consumeEffectTimer = 0f;

    void Start()
    {
        // If no material is assigned, the renderer's shared material is edited, which changes
        // every renderer that uses that asset.
        if (!blackHoleMat)
            blackHoleMat = GetComponent<Renderer>().sharedMaterial;

        UpdateProperties();
    }

    void Update()
    {
        // Consume effect
        if (consumeEffectTimer > 0)
        {
            consumeEffectTimer -= Time.deltaTime;
            // t stays 1 until the last 0.5 s. With amount 1 the timer starts at 2 s: the radius
            // holds at 70% for 1.5 s, then recovers while brightness rises to 3x.
            float t = Mathf.Clamp01(consumeEffectTimer * 2f);
            
            // Temporary disc brightness boost
            blackHoleMat.SetFloat("_EventHorizonRadius", eventHorizonRadius * (0.7f + 0.3f * (1f - t)));
            blackHoleMat.SetFloat("_DiscBrightness", discBrightness * (1f + 2f * (1f - t)));
            
            if (consumeEffectTimer <= 0)
                UpdateProperties();
        }
    }

    void UpdateProperties()
    {
        blackHoleMat.SetFloat("_EventHorizonRadius", eventHorizonRadius);
        blackHoleMat.SetFloat("_LensingStrength", lensingStrength);
        blackHoleMat.SetFloat("_DiscBrightness", discBrightness);
        blackHoleMat.SetFloat("_DiscSpeed", discRotationSpeed);
        // The Vector3 converts to a Vector4 with w = 0. Normalizing sends a unit vector whatever
        // length the inspector value has.
        blackHoleMat.SetVector("_DiscTilt", discTilt.normalized);
        blackHoleMat.SetFloat("_HawkingGlow", hawkingGlow);
    }

    public void ConsumeEnergy(float amount)
    {
        // Taking the max means a weaker call never shortens a pulse already in progress.
        consumeEffectTimer = Mathf.Max(consumeEffectTimer, amount * 2f);
    }

    public void SetDiscTilt(Vector3 axis, float angle)
    {
        Quaternion rot = Quaternion.AngleAxis(angle, axis.normalized);
        discTilt = rot * Vector3.up;
        blackHoleMat.SetVector("_DiscTilt", discTilt.normalized);
    }
}
