/*
 * Animates a binary black-hole skybox shader on this renderer's own material copy. Start clones
 * the material and writes the three colors once, so editing the colors later has no effect until a
 * restart. Each Update advances a private clock and writes orbit positions, pulsing masses, a
 * varying stream speed and a time-scale factor. When a section is switched off, it simply stops
 * writing, and the material keeps its last values.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class BlackHoleSkyboxController : MonoBehaviour
{
    [Header("Black Hole Animation")]
    public bool animateBlackHoles = true;
    public float orbitRadius = 0.4f;
    public float orbitSpeed = 0.3f;
    public float orbitTilt = 15f; // degrees

    [Header("Stream Animation")]
    public float streamSpeed = 1.5f;
    public float streamSpeedVariation = 0.5f;

    [Header("Dynamic Effects")]
    public float massPulsation = 0.2f; // 0-1, how much black holes "breathe"
    public float massPulseSpeed = 2f;
    public bool enableTimeDilation = true;
    
    [Header("Colors")]
    public Color streamColor1 = new Color(0.8f, 0.9f, 1f, 1);
    public Color streamColor2 = new Color(0.6f, 0.8f, 1f, 1);
    public Color glowColor = new Color(0.9f, 0.95f, 1f, 1);

    private Material skyboxMat;
    private float time;

    void Start()
    {
        Renderer rend = GetComponent<Renderer>();
        if (rend != null)
        {
            // Renderer.material returns an instance owned by this renderer, so the material asset
            // itself is left unchanged.
            skyboxMat = rend.material;
            skyboxMat.SetColor("_StreamColor1", streamColor1);
            skyboxMat.SetColor("_StreamColor2", streamColor2);
            skyboxMat.SetColor("_GlowColor", glowColor);
        }
        else
        {
            Debug.LogError("No Renderer found! Attach this to the Skybox material.");
        }
    }

    void Update()
    {
        // If no material was obtained at Start, every animated property is left alone.
        if (skyboxMat == null) return;

        time += Time.deltaTime;

        // Animate black holes in orbital motion
        if (animateBlackHoles)
        {
            // At time 0 with the defaults, bh1 sits at (-0.4, 0.026, 0). The tilt only adds a
            // constant vertical offset: sin(15°)·0.1 ≈ 0.026.
            float angle = time * orbitSpeed;
            float tiltRad = orbitTilt * Mathf.Deg2Rad;
            
            // Orbital motion with slight vertical oscillation
            Vector3 bh1Pos = new Vector3(
                -Mathf.Cos(angle) * orbitRadius,
                Mathf.Sin(angle * 0.7f) * orbitRadius * 0.3f + Mathf.Sin(tiltRad) * 0.1f,
                -Mathf.Sin(angle) * orbitRadius
            );
            
            // Because cos(a+π) = -cos a and sin(a+π) = -sin a, bh2's horizontal position is bh1's
            // scaled by 0.8. At time 0 that gives (-0.32, -0.013, 0).
            Vector3 bh2Pos = new Vector3(
                Mathf.Cos(angle + Mathf.PI) * orbitRadius * 0.8f,
                Mathf.Sin(angle * 0.7f + Mathf.PI) * orbitRadius * 0.2f - Mathf.Sin(tiltRad) * 0.05f,
                Mathf.Sin(angle + Mathf.PI) * orbitRadius * 0.8f
            );
            
            skyboxMat.SetVector("_BH1Pos", bh1Pos);
            skyboxMat.SetVector("_BH2Pos", bh2Pos);
        }

        // Mass pulsation (gravitational wave effect simulation)
        if (massPulsation > 0)
        {
            // The 1.5 rad offset makes the two masses peak at different moments. With the defaults
            // each mass swings between 0.8 and 1.2 every 2π/2 ≈ 3.1 s.
            float bh1Mass = 1f + massPulsation * Mathf.Sin(time * massPulseSpeed);
            float bh2Mass = 1f + massPulsation * Mathf.Sin(time * massPulseSpeed + 1.5f);
            
            skyboxMat.SetFloat("_BH1Mass", bh1Mass);
            skyboxMat.SetFloat("_BH2Mass", bh2Mass);
        }

        // Dynamic stream speed
        float streamSpeed = this.streamSpeed + streamSpeedVariation * Mathf.Sin(time * 0.5f);
        // The local variable shadows the field, so this.streamSpeed reads the inspector value.
        // With the defaults the result swings between 1.0 and 2.0 over about 12.6 s.
        skyboxMat.SetFloat("_StreamSpeed", streamSpeed);

        // Time dilation effect
        if (enableTimeDilation)
        {
            // Swings between 0.8 and 1.2 with a period of about 20.9 s.
            float timeScale = 1f + 0.2f * Mathf.Sin(time * 0.3f);
            skyboxMat.SetFloat("_TimeScale", timeScale);
        }
    }
}
