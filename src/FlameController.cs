/*
 * Pushes a set of inspector-tuned flame, plasma and energy parameters into the shader of the
 * attached renderer every frame, in edit mode as well as play mode. Start caches the renderer and
 * a reusable MaterialPropertyBlock. Update then copies every public field into that block, so a
 * change made in the inspector, by SetMode or by a preset method reaches the shader on the next
 * Update.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class FlameController : MonoBehaviour
{
    [Header("Geometry Mode")]
    [Range(0, 4)]
    public int geometryMode = 0;

    [Header("Colors")]
    public Color coreColor = new Color(1f, 0.9f, 0.1f);
    public Color midColor = new Color(1f, 0.5f, 0f);
    public Color outerColor = new Color(1f, 0.2f, 0f);
    public Color edgeColor = new Color(0.1f, 0.6f, 1f);
    public Color electricColor = new Color(0.3f, 0.7f, 1f);

    [Header("Geometry Displacement")]
    [Range(0f, 2f)]
    public float displacementStrength = 0.8f;

    [Range(0f, 10f)]
    public float displacementSpeed = 3f;

    [Range(0.5f, 20f)]
    public float displacementFrequency = 5f;

    [Header("Flame Settings")]
    [Range(0.1f, 5f)]
    public float flameHeight = 2f;

    [Range(1, 20)]
    public int flameTongues = 8;

    [Range(0f, 5f)]
    public float flameFlicker = 4f;

    [Header("Plasma/Energy")]
    [Range(0f, 5f)]
    public float plasmaFlow = 2f;

    [Range(0f, 5f)]
    public float plasmaSwirl = 2f;

    [Range(0f, 3f)]
    public float electricArcs = 1.5f;

    [Range(0f, 5f)]
    public float energyPulse = 2f;

    [Header("Surface")]
    [Range(1f, 50f)]
    public float noiseScale = 10f;

    [Range(0f, 5f)]
    public float rimIntensity = 2f;

    [Range(0.5f, 5f)]
    public float rimPower = 2f;

    [Header("Alpha")]
    [Range(0f, 1f)]
    public float coreAlpha = 0.9f;

    [Range(0f, 1f)]
    public float glowAlpha = 0.8f;

    private Renderer rend;
    /// <summary>
    /// Reused every frame, so each Update writes into one block instead of allocating a new one.
    /// Per-renderer values set through it leave the shared material asset unchanged.
    /// </summary>
    private MaterialPropertyBlock propBlock;

    void Start()
    {
        rend = GetComponent<Renderer>();
        propBlock = new MaterialPropertyBlock();
        UpdateShaderProperties();
    }

    void Update()
    {
        UpdateShaderProperties();
    }

    void UpdateShaderProperties()
    {
        // Without a cached renderer nothing is written.
        if (rend == null) return;

        // Reading the current block first keeps any other properties already set on this renderer.
        // Only the names below are overwritten.
        rend.GetPropertyBlock(propBlock);

        propBlock.SetFloat("_GeometryMode", geometryMode);
        propBlock.SetColor("_CoreColor", coreColor);
        propBlock.SetColor("_MidColor", midColor);
        propBlock.SetColor("_OuterColor", outerColor);
        propBlock.SetColor("_EdgeColor", edgeColor);
        propBlock.SetColor("_ElectricColor", electricColor);
        propBlock.SetFloat("_DisplacementStrength", displacementStrength);
        propBlock.SetFloat("_DisplacementSpeed", displacementSpeed);
        propBlock.SetFloat("_DisplacementFrequency", displacementFrequency);
        propBlock.SetFloat("_FlameHeight", flameHeight);
        // The int tongue count is sent as a float, so 12 becomes 12.0.
        propBlock.SetFloat("_FlameTongues", flameTongues);
        propBlock.SetFloat("_FlameFlicker", flameFlicker);
        propBlock.SetFloat("_PlasmaFlow", plasmaFlow);
        propBlock.SetFloat("_PlasmaSwirl", plasmaSwirl);
        propBlock.SetFloat("_ElectricArcs", electricArcs);
        propBlock.SetFloat("_EnergyPulse", energyPulse);
        propBlock.SetFloat("_NoiseScale", noiseScale);
        propBlock.SetFloat("_RimIntensity", rimIntensity);
        propBlock.SetFloat("_RimPower", rimPower);
        propBlock.SetFloat("_CoreAlpha", coreAlpha);
        propBlock.SetFloat("_GlowAlpha", glowAlpha);

        rend.SetPropertyBlock(propBlock);
    }

    public void SetMode(int mode)
    {
        // Out-of-range requests are pinned to the nearest end: SetMode(7) gives 4 and SetMode(-1)
        // gives 0.
        geometryMode = Mathf.Clamp(mode, 0, 4);
    }

    public void SetFirePreset()
    {
        // Presets only assign fields, and the shader sees them on the next Update. Fields a preset
        // leaves out keep whatever values they had, so the result depends on what was set before.
        // Here electricColor and the plasma and energy settings are left untouched.
        geometryMode = 1;
        coreColor = new Color(1f, 0.9f, 0.1f);
        midColor = new Color(1f, 0.5f, 0f);
        outerColor = new Color(1f, 0.2f, 0f);
        edgeColor = new Color(0.5f, 0.1f, 0f);
        displacementStrength = 1.2f;
        flameHeight = 2.5f;
        flameTongues = 12;
        flameFlicker = 5f;
    }

    public void SetEnergyPreset()
    {
        // Apart from the colors, only displacement, arcs, pulse and rim intensity change. Flame
        // and plasma fields keep their earlier values.
        geometryMode = 4;
        coreColor = new Color(0.8f, 0.9f, 1f);
        midColor = new Color(0.3f, 0.7f, 1f);
        outerColor = new Color(0.1f, 0.4f, 1f);
        edgeColor = new Color(0.5f, 0.9f, 1f);
        electricColor = new Color(0.6f, 0.8f, 1f);
        displacementStrength = 0.6f;
        electricArcs = 2f;
        energyPulse = 3f;
        rimIntensity = 3f;
    }

    public void SetPlasmaPreset()
    {
        // Only the colors (but not electricColor), displacement and the two plasma fields change.
        // Flame and energy fields keep their earlier values.
        geometryMode = 0;
        coreColor = new Color(1f, 0.8f, 0.3f);
        midColor = new Color(1f, 0.4f, 0.1f);
        outerColor = new Color(0.8f, 0.2f, 0f);
        edgeColor = new Color(0.3f, 0.6f, 1f);
        displacementStrength = 1f;
        plasmaFlow = 3f;
        plasmaSwirl = 2.5f;
    }
}
