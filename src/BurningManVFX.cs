/*
 * Feeds inspector-tuned fire, glow, distortion and colour values into the material on this
 * object's MeshRenderer. Start either takes the renderer's existing material or builds one from
 * the VFX/ProceduralBurningMan shader. After that, Update can animate burnProgress and then writes
 * every value to the material each frame, so inspector edits show while playing. The public
 * methods let other scripts set or drive burnProgress; Extinguish, FullBurn and SetBurnProgress
 * push the values at once, while StartBurning and StopBurning only change the animation state that
 * Update reads.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class BurningManVFX : MonoBehaviour
{
    [Header("Fire Parameters")]
    [Range(0f, 1f)] public float burnProgress = 0.5f;
    [Range(0f, 3f)] public float fireHeight = 1.5f;
    [Range(0f, 2f)] public float fireIntensity = 1f;
    [Range(0f, 5f)] public float fireSpeed = 2f;
    [Range(0.5f, 5f)] public float fireDensity = 2f;

    [Header("Glow Parameters")]
    [Range(0f, 3f)] public float glowIntensity = 1.5f;
    [Range(0.01f, 0.3f)] public float outlineWidth = 0.12f;
    [Range(0f, 3f)] public float outlinePulse = 1.2f;

    [Header("Distortion")]
    [Range(0f, 0.5f)] public float heatDistortion = 0.15f;
    [Range(0f, 5f)] public float rippleSpeed = 2f;
    [Range(0f, 3f)] public float burnRipple = 1f;

    [Header("Auto Animation")]
    public bool autoAnimate = true;
    public float animationSpeed = 0.3f;
    public float minBurn = 0.2f;
    public float maxBurn = 1f;
    public bool pingPong = true;
    /// <summary>
    /// Ping-pong direction: true moves burnProgress up toward maxBurn, false moves it down toward
    /// minBurn.
    /// </summary>
    private bool burningUp = true;

    [Header("Colors")]
    public Color coreColor = new Color(1f, 0.1f, 0f, 1f);
    public Color midColor = new Color(1f, 0.4f, 0f, 1f);
    public Color outerColor = new Color(1f, 0.8f, 0.1f, 1f);
    public Color smokeColor = new Color(0.5f, 0.1f, 0f, 1f);

    private Material material;

    void Start()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();

        // Reading renderer.material gives this renderer its own material instance, so the property
        // writes below change only this object and not the shared asset.
        if (renderer.material == null || renderer.material.shader == null)
        {
            Shader shader = Shader.Find("VFX/ProceduralBurningMan");
            if (shader != null)
            {
                material = new Material(shader);
                renderer.material = material;
            }
            else
            {
                Debug.LogError("ProceduralBurningMan shader not found!");
            }
        }
        else
        {
            material = renderer.material;
        }

        UpdateMaterialProperties();
    }

    void Update()
    {
        if (autoAnimate)
        {
            AnimateBurnProgress();
        }

        UpdateMaterialProperties();
    }

    void AnimateBurnProgress()
    {
        if (pingPong)
        {
            // Linear step: with animationSpeed 0.3, going from minBurn 0.2 to maxBurn 1 takes 0.8
            // / 0.3, or about 2.7 seconds, whatever the frame rate.
            burnProgress += (burningUp ? animationSpeed : -animationSpeed) * Time.deltaTime;

            if (burnProgress >= maxBurn)
            {
                burnProgress = maxBurn;
                burningUp = false;
            }
            else if (burnProgress <= minBurn)
            {
                burnProgress = minBurn;
                burningUp = true;
            }
        }
        else
        {
            // Eases toward maxBurn by a share of the remaining gap: at 60 fps with speed 0.3, t is
            // about 0.005, so each frame covers 0.5% of what is left, and the snap below ends the
            // approach once within 0.01.
            burnProgress = Mathf.Lerp(burnProgress, maxBurn, animationSpeed * Time.deltaTime);

            if (burnProgress > maxBurn - 0.01f)
            {
                burnProgress = maxBurn;
            }
        }

        // Keeps the shader input in 0..1 even when minBurn or maxBurn are set outside that range.
        burnProgress = Mathf.Clamp(burnProgress, 0f, 1f);
    }

    void UpdateMaterialProperties()
    {
        // Material stays null if the shader was not found or Start has not run yet, and every
        // caller then does nothing to the material.
        if (material == null) return;

        // Fire properties
        material.SetFloat("_FireHeight", fireHeight);
        material.SetFloat("_FireIntensity", fireIntensity);
        material.SetFloat("_FireSpeed", fireSpeed);
        material.SetFloat("_FireDensity", fireDensity);

        // Glow properties
        material.SetFloat("_GlowIntensity", glowIntensity);
        material.SetFloat("_OutlineWidth", outlineWidth);
        material.SetFloat("_OutlinePulse", outlinePulse);

        // Distortion properties
        material.SetFloat("_HeatDistortion", heatDistortion);
        material.SetFloat("_RippleSpeed", rippleSpeed);
        material.SetFloat("_BurnProgress", burnProgress);
        material.SetFloat("_BurnRipple", burnRipple);

        // Colors
        material.SetColor("_CoreColor", coreColor);
        material.SetColor("_MidColor", midColor);
        material.SetColor("_OuterColor", outerColor);
        material.SetColor("_SmokeColor", smokeColor);
    }

    /// <summary>
    /// Clamp01 turns 1.4 into 1 and -0.2 into 0; with autoAnimate on, the next Update carries on
    /// animating from this value.
    /// </summary>
    public void SetBurnProgress(float value)
    {
        burnProgress = Mathf.Clamp01(value);
        UpdateMaterialProperties();
    }

    /// <summary>
    /// Keeps the current burnProgress and only resumes the upward ping-pong from there.
    /// </summary>
    public void StartBurning()
    {
        autoAnimate = true;
        burningUp = true;
    }

    /// <summary>
    /// Freezes burnProgress, but Update still pushes the other values each frame.
    /// </summary>
    public void StopBurning()
    {
        autoAnimate = false;
    }

    public void Extinguish()
    {
        autoAnimate = false;
        burnProgress = 0f;
        UpdateMaterialProperties();
    }

    public void FullBurn()
    {
        autoAnimate = false;
        burnProgress = 1f;
        UpdateMaterialProperties();
    }

    /// <summary>
    /// Runs on inspector edits; the material exists only after Start, so edits made outside play
    /// mode are not sent here.
    /// </summary>
    void OnValidate()
    {
        if (material != null)
        {
            UpdateMaterialProperties();
        }
    }
}
