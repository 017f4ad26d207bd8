/*
 * Builds spiral-galaxy particle systems and keeps them turning. Each spawn instantiates
 * particlePrefab as a child and sets its main module, then GenerateSpiral writes every particle
 * directly with SetParticles: a position along a widening curve per arm, a tangential velocity,
 * and a size and colour taken from distance along the arm. Update rotates this object about the
 * world up axis, spawns more systems on a timer up to maxInstances, and destroys systems that are
 * no longer alive. LoadPreset, ApplySettings and Randomize overwrite the fields and, when
 * respawning, clear all systems before spawning one fresh. Start snapshots the fields, including
 * Awake's defaults, for ResetToDefaults.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spiral : MonoBehaviour
{
    [Header("Particle System Reference")]
    [Tooltip("Assign the GalaxyParticlePrefab created by the Editor tool")]
    public ParticleSystem particlePrefab;

    [Header("Global Scale")]
    [Tooltip("Multiplies all distances & sizes. Increase for bigger galaxies at start.")]
    public float globalScale = 2f;

    [Header("Quick Presets")]
    [Tooltip("Select a preset to auto-fill values. Resets to 'None' after applying.")]
    public GalaxyPreset applyPreset = GalaxyPreset.None;

    [Header("Spiral Structure")]
    public int numberOfArms = 3;
    public int particlesPerArm = 300;
    public float particleSeparation = 0.04f;
    public float turnDistance = 1.0f;
    public float verticalTurnDistance = 0.05f;
    public float originOffset = 0.3f;
    [Range(0.5f, 3f)] public float armCurvature = 1f;

    [Header("Motion & Dynamics")]
    public float rotationSpeed = 5f;
    public float orbitalSpeedMultiplier = 2f;
    public float noiseStrength = 0.02f;
    public float noiseFrequency = 0.5f;
    [Range(0f, 1f)] public float colorFadePower = 0.5f;
    public bool enableColorOverLifetime = true;

    [Header("Visual Appearance")]
    public Gradient armColorGradient;
    public AnimationCurve sizeFalloff;

    [Header("Spawning")]
    public int maxInstances = 3;
    public float spawnRate = 6f;
    public bool autoSpawn = true;

    /// <summary>
    /// Starting at -1000 makes the first time check in Update pass at once when Start spawned nothing.
    /// </summary>
    private float _lastSpawnTime = -1000f;
    /// <summary>
    /// Counts only the timer spawns made in Update; it names new systems and is checked against
    /// maxInstances, and ClearAll resets it to 0 so the timer can spawn again.
    /// </summary>
    private int _spawnCount = 0;
    /// <summary>
    /// Every system this component spawned; CleanupDeadSystems and ClearAll destroy their
    /// GameObjects and drop the entries.
    /// </summary>
    private readonly List<ParticleSystem> _activeSystems = new List<ParticleSystem>();
    /// <summary>
    /// Captured in Start from the inspector values after Awake's defaults are in place, and
    /// replayed by ResetToDefaults.
    /// </summary>
    private GalaxySettings _defaultSettings;

    void Awake()
    {
        // A missing or empty gradient gets a yellow-to-blue default with alpha falling from 1 to
        // 0.2; doing this in Awake puts it in place before Start snapshots the settings.
        if (armColorGradient == null || armColorGradient.colorKeys.Length == 0)
        {
            armColorGradient = new Gradient();
            armColorGradient.SetKeys(
                new GradientColorKey[] {
                    new GradientColorKey(Color.yellow, 0f), new GradientColorKey(Color.white, 0.3f),
                    new GradientColorKey(Color.cyan, 0.7f), new GradientColorKey(Color.blue, 1f)
                },
                new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0.2f, 1f) }
            );
        }
        // The default size curve eases from 1 at the centre to 0.2 at the arm tip.
        if (sizeFalloff == null || sizeFalloff.keys.Length == 0)
            sizeFalloff = AnimationCurve.EaseInOut(0f, 1f, 1f, 0.2f);
    }

    void Start()
    {
        _defaultSettings = GetSettings();
        // The spawn in Start leaves _spawnCount at 0, so with spawnRate 6 and maxInstances 3,
        // Update adds systems at about 6, 12 and 18 seconds, four systems in all.
        if (autoSpawn) { SpawnGalaxy(); _lastSpawnTime = Time.time; }
    }

    void Update()
    {
        // Spins this object, and with it every spawned child, at rotationSpeed degrees per second
        // about the world up axis.
        transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime, Space.World);
        if (autoSpawn && Time.time - _lastSpawnTime >= spawnRate && _spawnCount < maxInstances)
        {
            SpawnGalaxy();
            _lastSpawnTime = Time.time;
            _spawnCount++;
        }
        CleanupDeadSystems();
    }

    void SpawnGalaxy()
    {
        // Without a prefab nothing is instantiated and nothing is added to the list.
        if (particlePrefab == null) return;
        // Parenting to this transform, together with Local simulation space below, makes the
        // particles follow the rotation applied in Update.
        var ps = Instantiate(particlePrefab, transform.position, transform.rotation, transform);
        ps.name = $"Galaxy_{_spawnCount}";
        var main = ps.main;
        main.simulationSpace = ParticleSystemSimulationSpace.Local;
        main.playOnAwake = false;
        main.startSpeed = 0f;
        main.startLifetime = new ParticleSystem.MinMaxCurve(10f, 20f);
        // Particles are written only here at spawn time, so later field changes affect only
        // systems spawned afterwards.
        GenerateSpiral(ps);
        ps.Play();
        _activeSystems.Add(ps);
    }

    void GenerateSpiral(ParticleSystem system)
    {
        // All particles go in one array of arms × particlesPerArm, which is 3 × 300 = 900 with the
        // defaults; with zero arms or zero particles the loops never run and SetParticles gets a
        // count of 0.
        int totalParticles = numberOfArms * particlesPerArm;
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[totalParticles];
        int idx = 0;
        float angleStep = (Mathf.PI * 2f) / numberOfArms;
        for (int arm = 0; arm < numberOfArms; arm++)
        {
            // Arms start evenly spaced around the circle, for example at 0, 120 and 240 degrees
            // for three arms.
            float armBaseAngle = arm * angleStep;
            // arclength serves both as the angle in radians added to the arm's start angle and as
            // the input to the radius, so every arm winds outward as it turns.
            float arclength = 0f;
            for (int p = 0; p < particlesPerArm && idx < totalParticles; p++)
            {
                // Use power-curved distance for stronger arm curvature
                float r = (originOffset + Mathf.Pow(turnDistance * arclength, armCurvature)) * globalScale;
                // With the defaults (offset 0.3, turnDistance 1, curvature 1, scale 2, separation
                // 0.04), particle 0 sits at r 0.6. Particle 100 is at arclength 4, so r is (0.3 +
                // 4) × 2 = 8.6 at about 229 degrees round, and since height rises 0.1 per particle
                // it is 10 units up.
                Vector3 position = new Vector3(
                    r * Mathf.Cos(arclength + armBaseAngle),
                    p * verticalTurnDistance * globalScale,
                    r * Mathf.Sin(arclength + armBaseAngle));
                // Perlin noise returns roughly 0..1, so it pushes x and z mostly in the positive
                // direction by up to noiseStrength × globalScale; the arm index times 7 gives each
                // arm its own noise row.
                if (noiseStrength > 0f)
                {
                    position.x += Mathf.PerlinNoise(arclength * noiseFrequency, arm * 7f) * noiseStrength * globalScale;
                    position.z += Mathf.PerlinNoise(arm * 7f, arclength * noiseFrequency) * noiseStrength * globalScale;
                }
                // Speed falls with the square root of radius, and the 0.1 keeps the divisor above
                // zero at r 0; at r 0.6 with multiplier 2 the speed is 2 / √0.7 ≈ 2.39.
                float orbitSpeed = orbitalSpeedMultiplier / Mathf.Sqrt(r + 0.1f);
                // (-z, 0, x) is the position turned 90 degrees in the x-z plane, so the velocity
                // is flat and tangent to the circle around the origin.
                Vector3 velocity = new Vector3(-position.z, 0f, position.x).normalized * orbitSpeed;
                // Distance along the arm is scaled to 0..1 over particlesPerArm × separation; with
                // 300 × 0.04 = 12, the last particle at arclength 11.96 gives about 0.997.
                float normDist = Mathf.InverseLerp(0f, particlesPerArm * particleSeparation, arclength);
                // Size comes from the falloff curve with ±10% jitter, then is scaled and halved; a
                // core particle with the default curve and scale 2 is about 1 unit.
                float size = sizeFalloff.Evaluate(normDist) * Random.Range(0.9f, 1.1f) * globalScale * 0.5f;
                Color color = armColorGradient.Evaluate(normDist);
                // Alpha is multiplied by (1 - normDist)^colorFadePower; at power 0.5 the last
                // particle keeps about √0.003 ≈ 5.5% of its gradient alpha.
                color.a *= Mathf.Pow(1f - normDist, colorFadePower);
                particles[idx].position = position;
                particles[idx].startSize = size;
                particles[idx].startColor = color;
                particles[idx].velocity = velocity;
                particles[idx].remainingLifetime = Random.Range(12f, 25f);
                // Equal start and remaining lifetimes make each particle begin at age 0 with 12 to
                // 25 seconds to live.
                particles[idx].startLifetime = particles[idx].remainingLifetime;
                particles[idx].rotation = Random.Range(0f, 360f);
                particles[idx].randomSeed = (uint)(idx * 31 + arm * 1000);
                idx++;
                arclength += particleSeparation;
            }
        }
        // idx counts the particles actually filled, which here equals the array length.
        system.SetParticles(particles, idx);
    }

    void CleanupDeadSystems()
    {
        // Walking backwards lets RemoveAt drop an entry without skipping the next one.
        for (int i = _activeSystems.Count - 1; i >= 0; i--)
        {
            // Entries destroyed elsewhere compare equal to null and are only removed from the
            // list; systems that report not alive are also destroyed with their GameObject.
            if (_activeSystems[i] == null || !_activeSystems[i].IsAlive())
            {
                if (_activeSystems[i] != null) Destroy(_activeSystems[i].gameObject);
                _activeSystems.RemoveAt(i);
            }
        }
    }

    public void LoadPreset(GalaxyPreset preset)
    {
        // Presets set only the arm count, particles per arm, turnDistance, rotationSpeed and the
        // gradient; None matches no case and changes nothing.
        switch (preset)
        {
            case GalaxyPreset.MilkyWay:
                numberOfArms = 4; particlesPerArm = 250; turnDistance = 0.45f; rotationSpeed = 3f;
                SetGradient(new Color(1f, 0.9f, 0.4f), Color.white, new Color(0.2f, 0.4f, 1f));
                break;
            case GalaxyPreset.Whirlpool:
                numberOfArms = 2; particlesPerArm = 400; turnDistance = 0.3f; rotationSpeed = 4f;
                SetGradient(Color.white, new Color(0.4f, 0.8f, 1f), new Color(0.4f, 0.1f, 0.8f));
                break;
            case GalaxyPreset.DwarfGalaxy:
                numberOfArms = 6; particlesPerArm = 120; turnDistance = 0.6f; rotationSpeed = 6f;
                SetGradient(new Color(1f, 0.85f, 0.2f), new Color(1f, 0.4f, 0.1f), new Color(0.7f, 0.1f, 0.1f));
                break;
            case GalaxyPreset.BlackHole:
                numberOfArms = 3; particlesPerArm = 300; turnDistance = 0.2f; rotationSpeed = 8f;
                SetGradient(Color.white, new Color(0.8f, 0.2f, 0.2f), new Color(0.1f, 0.05f, 0.1f));
                break;
        }
        // Respawning only in play mode keeps OnValidate from instantiating systems in the editor.
        if (Application.isPlaying) { ClearAll(); SpawnGalaxy(); _lastSpawnTime = Time.time; }
    }

    void SetGradient(Color core, Color mid, Color edge)
    {
        // A new gradient, so the settings kept for ResetToDefaults keep their colours.
        armColorGradient = new Gradient();
        armColorGradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(core, 0f), new GradientColorKey(mid, 0.4f), new GradientColorKey(edge, 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0.15f, 1f) }
        );
    }

    void OnValidate()
    {
        // Setting the field back to None makes a chosen preset apply once rather than on every
        // later validation.
        if (applyPreset != GalaxyPreset.None) { LoadPreset(applyPreset); applyPreset = GalaxyPreset.None; }
    }

    public GalaxySettings GetSettings()
    {
        return new GalaxySettings {
            numArms = numberOfArms, numParticlesPerArm = particlesPerArm, particleSeparation = particleSeparation,
            turnDistance = turnDistance, verticalTurnDistance = verticalTurnDistance, originOffset = originOffset,
            turnSpeed = rotationSpeed, orbitalSpeed = orbitalSpeedMultiplier, colorGradient = armColorGradient,
            sizeCurve = sizeFalloff, noiseStrength = noiseStrength, armCurvature = armCurvature
        };
    }

    public void ApplySettings(GalaxySettings settings, bool respawn = true)
    {
        // globalScale, colorFadePower, noiseFrequency and the spawning fields are not touched here
        // and keep their current values.
        numberOfArms = settings.numArms; particlesPerArm = settings.numParticlesPerArm;
        particleSeparation = settings.particleSeparation; turnDistance = settings.turnDistance;
        verticalTurnDistance = settings.verticalTurnDistance; originOffset = settings.originOffset;
        rotationSpeed = settings.turnSpeed; orbitalSpeedMultiplier = settings.orbitalSpeed;
        armColorGradient = settings.colorGradient; sizeFalloff = settings.sizeCurve; noiseStrength = settings.noiseStrength;
        armCurvature = settings.armCurvature;
        // With respawn false only the fields change, and existing systems keep the particles they
        // were built with.
        if (respawn) { ClearAll(); SpawnGalaxy(); _lastSpawnTime = Time.time; }
    }

    public void Randomize(bool respawn = true)
    {
        // Integer Random.Range excludes its upper bound, giving 1 to 6 arms and 100 to 399
        // particles per arm.
        numberOfArms = Random.Range(1, 7); particlesPerArm = Random.Range(100, 400);
        turnDistance = Random.Range(0.3f, 0.8f); rotationSpeed = Random.Range(2f, 12f);
        orbitalSpeedMultiplier = Random.Range(1f, 4f); noiseStrength = Random.Range(0f, 0.05f);
        armCurvature = Random.Range(0.7f, 1.8f);
        // The core leans warm (high red, low blue) and the edge leans cool (low red, high blue),
        // with white between them at 0.4.
        Color core = new Color(Random.Range(0.7f, 1f), Random.Range(0.5f, 1f), Random.Range(0f, 0.4f));
        Color edge = new Color(Random.Range(0f, 0.4f), Random.Range(0.3f, 0.7f), Random.Range(0.6f, 1f));
        SetGradient(core, Color.white, edge);
        if (respawn) { ClearAll(); SpawnGalaxy(); _lastSpawnTime = Time.time; }
    }

    public void ClearAll()
    {
        foreach (var ps in _activeSystems) if (ps != null) Destroy(ps.gameObject);
        // Resetting _spawnCount lets the timer in Update spawn up to maxInstances more systems.
        _activeSystems.Clear(); _spawnCount = 0;
    }

    /// <summary>
    /// Replays the snapshot taken in Start and always respawns.
    /// </summary>
    public void ResetToDefaults() { ApplySettings(_defaultSettings); }
}
