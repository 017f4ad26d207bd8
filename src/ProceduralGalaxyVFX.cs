/*
 * Fills instanced particle systems with a procedural galaxy, writing every particle's position,
 * velocity, colour, size and lifetime directly instead of letting the system emit them. Awake
 * supplies default gradients and a size curve, then Start spawns the first copy. Update spins this
 * transform, spawns up to three more copies 12 seconds apart while orbital drift is on, and
 * removes copies that are no longer alive. Each copy is parented to this transform, so the
 * rotation in Update turns all of them together. Inside GenerateGalaxy, stars go into one array in
 * three passes: bulge, spiral disk, then halo.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProceduralGalaxyVFX : MonoBehaviour
{
    [Header("System Reference")]
    [Tooltip("Particle System prefab (use GalaxyPrefabCreator tool)")]
    public ParticleSystem galaxyPrefab;

    [Header("Scale & Population")]
    public float galaxyRadius = 15f;
    public int totalStars = 4000;
    [Range(0,1)] public float bulgeFraction = 0.12f;
    [Range(0,1)] public float diskFraction = 0.78f;
    [Range(0,1)] public float haloFraction = 0.10f;

    [Header("Spiral Structure")]
    public int armCount = 4;
    [Range(5,25)] public float pitchAngle = 12f;
    [Range(0.1f, 1f)] public float armWidth = 0.25f;
    [Range(0,1)] public float armClumping = 0.4f;
    [Range(0,1)] public float densityWaveModulation = 0.3f;

    [Header("Vertical & Noise")]
    public float diskScaleHeight = 0.6f;
    public float bulgeScaleHeight = 1.2f;
    public float noiseClumpStrength = 0.35f;
    public float noiseFrequency = 0.8f;
    public int noiseOctaves = 3;

    public float starSizeBase = 0.08f;
    public float starSizeRange = 0.15f;
    [Header("Stellar Appearance")]
    public AnimationCurve sizeDistribution;
    public Gradient bulgeColorGradient;
    public Gradient armColorGradient;

    [Header("Dynamics")]
    public float rotationSpeed = 2.5f;
    public float velocityDispersion = 0.15f;
    public bool enableOrbitalDrift = true;

    [Header("Quick Presets")]
    public GalaxyType applyPreset = GalaxyType.None;
    public enum GalaxyType { None, MilkyWay, Andromeda, Whirlpool, Elliptical, DwarfIrregular }

    private readonly List<ParticleSystem> _activeSystems = new List<ParticleSystem>();
    /// <summary>
    /// Starting far in the past makes the very first Update pass the 12-second check, so a second
    /// copy appears right after the one from Start.
    /// </summary>
    private float _lastSpawnTime = -1000f;
    /// <summary>
    /// Only spawns from Update are counted, so there can be four copies in total. SpawnGalaxy reads
    /// this for the name before Update increments it, so the first two copies share the suffix 0.
    /// </summary>
    private int _spawnCount = 0;

    void Awake()
    {
        if (bulgeColorGradient == null || bulgeColorGradient.colorKeys.Length == 0)
            bulgeColorGradient = CreateStellarGradient(Color.yellow, Color.white, new Color(1f, 0.65f, 0f));  // G→A→K dwarfs

        if (armColorGradient == null || armColorGradient.colorKeys.Length == 0)
            armColorGradient = CreateStellarGradient(Color.cyan, Color.white, Color.blue);  // O/B-type young stars

        if (sizeDistribution == null || sizeDistribution.keys.Length == 0)
            sizeDistribution = AnimationCurve.EaseInOut(0f, 1f, 1f, 0.2f);  // Larger bulge stars, smaller in disk
    }

    void Start() => SpawnGalaxy();

    void Update()
    {
        transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime, Space.World);

        // The count still rises when SpawnGalaxy returns early because no prefab is set.
        if (enableOrbitalDrift && Time.time - _lastSpawnTime > 12f && _spawnCount < 3)
        {
            SpawnGalaxy();
            _lastSpawnTime = Time.time;
            _spawnCount++;
        }

        CleanupDead();
    }

    void SpawnGalaxy()
    {
        if (galaxyPrefab == null)
        {
            return;
        }

        // Parenting to this transform with local simulation space keeps the particles turning with
        // the Rotate call in Update.
        ParticleSystem container = Instantiate(galaxyPrefab, transform.position, transform.rotation, transform);
        container.name = $"ProceduralGalaxy_{_spawnCount}";
        var main = container.main;
        main.playOnAwake = false;
        main.simulationSpace = ParticleSystemSimulationSpace.Local;

        GenerateGalaxy(container);
        container.Play();
        _activeSystems.Add(container);
    }

    void GenerateGalaxy(ParticleSystem ps)
    {
        // particleIndex counts the filled slots and is shared by all three passes.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[totalStars];
        int particleIndex = 0;

        // With the defaults, 4000 stars split into 480 bulge, 3120 disk and 400 halo. If the
        // fractions add up to more than 1, haloCount goes negative and the halo pass never runs.
        int bulgeCount = Mathf.RoundToInt(totalStars * bulgeFraction);
        int diskCount = Mathf.RoundToInt(totalStars * diskFraction);
        int haloCount = totalStars - bulgeCount - diskCount;

        // ===== 1. CENTRAL BULGE: Density ∝ exp(-r/Rb), Vertical ∝ exp(-|z|/hb) =====
        for (int i = 0; i < bulgeCount && particleIndex < totalStars; particleIndex++, i++)
        {
            Vector3 pos = ExponentialSphere(galaxyRadius * 0.3f, bulgeScaleHeight);
            Vector3 vel = KeplerVelocity(pos, 0.8f);  // Mild rotation
            Color col = EvaluateStellarColor(pos.magnitude / galaxyRadius, bulgeColorGradient);
            // The curve is sampled at 1 − r/R, so stars at the centre read the curve's end at t≈1.
            // With the default curve that is 0.2 × starSizeBase, and stars near the rim get about
            // 1.0 × starSizeBase.
            float size = starSizeBase * sizeDistribution.Evaluate(1f - pos.magnitude / galaxyRadius);

            SetParticle(ref particles[particleIndex], pos, vel, col, size);
        }

        // ===== 2. SPIRAL DISK: Logarithmic spiral + noise-driven density contrast =====
        for (int i = 0; i < diskCount && particleIndex < totalStars; particleIndex++, i++)
        {
            // Radial: exponential disk (realistic falloff)
            float r = galaxyRadius * Mathf.Sqrt(-Mathf.Log(Random.value));
            // sqrt(−ln u) goes above 1 whenever u < e⁻¹ (about 37% of draws). For example, u = 0.1
            // gives 1.52R, and such stars are placed at 0.95R.
            if (r > galaxyRadius) r = galaxyRadius * 0.95f;

            // Angular: spiral arm position via logarithmic spiral + pitch angle
            // Spiral equation: s(r) = (1/tan(i)) * ln(r/a) where i ≈ pitch angle
            float theta = Random.value * Mathf.PI * 2f;
            float pitchRad = pitchAngle * Mathf.Deg2Rad;
            // With a pitch of 12°, tan is about 0.2126, so at r = 15 the phase is ln(10)/0.2126 ≈
            // 10.8 rad. Below r = 1.5 the phase is negative.
            float spiralPhase = (Mathf.Log(r / 1.5f) / Mathf.Tan(pitchRad));
            
            // Distance from nearest spiral arm peak
            float phaseOffset = Mathf.Round((theta - spiralPhase) * armCount / (Mathf.PI * 2f));
            float armCenterPhase = spiralPhase + phaseOffset * (Mathf.PI * 2f / armCount);
            float dAngle = theta - armCenterPhase;
            
            // Gaussian arm profile + discrete spiral waves
            float armDensity = Mathf.Exp(-0.5f * (dAngle / armWidth) * (dAngle / armWidth));
            // This factor ranges from 1 − modulation to 1 + modulation, so the density can go
            // above 1, and then the star is always accepted.
            armDensity *= (1f + densityWaveModulation * Mathf.Sin(r * 2f));  // Spiral shock wave propagation

            // Perlin noise for galactic clumping & dust lanes
            Vector2 noiseCoord = new Vector2(r * noiseFrequency, theta * noiseFrequency);
            float noiseVal = LayeredPerlin(noiseCoord, noiseOctaves, 2f, 0.5f);
            // The noise lies between 0 and 1, so this scales the density by somewhere between 1 −
            // armClumping and 1.
            armDensity *= (1f - armClumping + armClumping * noiseVal);

            // Probabilistic acceptance: spiral arms are star-forming regions
            if (Random.value < armDensity)
            {
                // Accepted stars drop their drawn angle and land within ±armWidth/2 radians of the
                // arm centre.
                theta = armCenterPhase + Random.Range(-armWidth, armWidth) * 0.5f;  // Snap to arm center
                
                // Radial color from the arm gradient
                float radialT = r / galaxyRadius;
                Color col = EvaluateStellarColor(radialT, armColorGradient);
                float size = starSizeBase * sizeDistribution.Evaluate(1f - r / galaxyRadius);

                // Vertical: exponential disk profile
                float z = Random.Range(-diskScaleHeight, diskScaleHeight) * Mathf.Exp(-r / galaxyRadius);
                // The vertical spread shrinks with radius: at r = R the factor is e⁻¹ ≈ 0.37 of
                // diskScaleHeight.
                Vector3 pos = PolarToCartesian(r, theta, z);
                
                // Kepler rotation: v ∝ 1/√r
                Vector3 vel = KeplerVelocity(pos, 1f) + Random.insideUnitSphere * velocityDispersion;

                SetParticle(ref particles[particleIndex], pos, vel, col, size);
            }
            else
            {
                // Interarm disk stars: sparse, older, lower metallicity
                Color col = EvaluateStellarColor(r / galaxyRadius, bulgeColorGradient);  // More reddish
                float size = starSizeBase * 0.6f;
                
                // Rejected stars are kept as interarm stars, not discarded. They use half the disk
                // height with no radial falloff, the bulge gradient and a fixed 0.6 size factor.
                float z = Random.Range(-diskScaleHeight, diskScaleHeight) * 0.5f;
                Vector3 pos = PolarToCartesian(r, theta, z);
                Vector3 vel = KeplerVelocity(pos, 0.7f) + Random.insideUnitSphere * velocityDispersion * 0.5f;
                
                SetParticle(ref particles[particleIndex], pos, vel, col, size);
            }
        }

        // ===== 3. STELLAR HALO: Sparse, dim, highly dispersed =====
        for (int i = 0; i < haloCount && particleIndex < totalStars; particleIndex++, i++)
        {
            // The cube root of a uniform value spreads halo stars evenly through a ball of radius
            // 1.5R.
            float r = galaxyRadius * Mathf.Pow(Random.value, 1f / 3f) * 1.5f;
            Vector3 dir = Random.onUnitSphere;
            Vector3 pos = dir * r;
            
            Color col = new Color(0.8f, 0.5f, 0.3f, 0.6f);  // Red giants, old stars
            float size = starSizeBase * 0.4f;
            // Halo velocity points straight out along the star's direction instead of around the
            // axis.
            Vector3 vel = dir * velocityDispersion * 0.8f;
            
            SetParticle(ref particles[particleIndex], pos, vel, col, size);
        }

        // Only the filled slots are handed to the system.
        ps.SetParticles(particles, particleIndex);
    }

    // ===== PHYSICS & MATH UTILITIES =====
    Vector3 ExponentialSphere(float scaleR, float scaleH)
    {
        // Radius follows an exponential distribution with mean scaleR. Because PolarToCartesian
        // puts r in the XZ plane, the bulge is a flattened disk with its own vertical falloff.
        float r = scaleR * -Mathf.Log(Random.value);
        // Log(u) is never positive, so the height has an exponential magnitude with mean scaleH,
        // and the coin flip picks its sign.
        float z = scaleH * (Random.value > 0.5f ? 1f : -1f) * Mathf.Log(Random.value);
        float theta = Random.value * Mathf.PI * 2f;
        return PolarToCartesian(r, theta, z);
    }

    /// <summary>
    /// Y is up, so the disk lies in the XZ plane that Update rotates around.
    /// </summary>
    Vector3 PolarToCartesian(float r, float theta, float z) =>
        new Vector3(r * Mathf.Cos(theta), z, r * Mathf.Sin(theta));

    Vector3 KeplerVelocity(Vector3 pos, float curveFactor)
    {
        // The 0.01 offset keeps the division finite for stars on the axis. On the axis the
        // direction normalizes to zero, so the velocity there is zero.
        float rXZ = Mathf.Sqrt(pos.x * pos.x + pos.z * pos.z) + 0.01f;
        float vMag = curveFactor / Mathf.Sqrt(rXZ);  // v ∝ 1/√r
        Vector3 vDir = new Vector3(-pos.z, 0, pos.x).normalized;  // Tangential to orbit
        return vDir * vMag;
    }

    Color EvaluateStellarColor(float t, Gradient grad)
    {
        Color c = grad.Evaluate(t);
        // Replaces the gradient's alpha: t = 0 gives 0.9 and t = 1 gives 0.3. Lerp clamps t, so
        // halo stars beyond R stay at 0.3.
        c.a = Mathf.Lerp(0.9f, 0.3f, t);  // Fade outer stars
        return c;
    }

    void SetParticle(ref ParticleSystem.Particle p, Vector3 pos, Vector3 vel, Color col, float size)
    {
        p.position = pos;
        p.startSize = size;
        p.startColor = col;
        p.velocity = vel;
        // Once these 8–20 second lifetimes run out and nothing else keeps the system alive,
        // CleanupDead destroys the copy.
        p.remainingLifetime = Random.Range(8f, 20f);
        p.startLifetime = p.remainingLifetime;
        p.rotation = Random.Range(0f, 360f);
        p.randomSeed = (uint)(pos.x * 1000f + pos.z * 100f + pos.y);  // Deterministic per-particle seed
    }

    float LayeredPerlin(Vector2 pos, int octaves, float lacunarity, float persistence)
    {
        float total = 0f, freq = 1f, amp = 1f, maxVal = 0f;
        for (int i = 0; i < octaves; i++)
        {
            total += Mathf.PerlinNoise(pos.x * freq, pos.y * freq) * amp;
            maxVal += amp;
            amp *= persistence;
            freq *= lacunarity;
        }
        // Dividing by the sum of amplitudes keeps the result in the noise's 0–1 range. For
        // example, 3 octaves at persistence 0.5 give a sum of 1.75.
        return total / maxVal;
    }

    Gradient CreateStellarGradient(Color c1, Color c2, Color c3)
    {
        Gradient g = new Gradient();
        // The alpha keys make no difference to the stars, because EvaluateStellarColor overwrites
        // alpha.
        g.SetKeys(new[] {
            new GradientColorKey(c1, 0f),
            new GradientColorKey(c2, 0.4f),
            new GradientColorKey(c3, 1f)
        }, new[] {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(0.2f, 1f)
        });
        return g;
    }

    void CleanupDead()
    {
        // Walking backwards lets RemoveAt run without skipping the next entry.
        for (int i = _activeSystems.Count - 1; i >= 0; i--)
        {
            // Unity's == treats destroyed objects as null, so a copy destroyed elsewhere is only
            // dropped from the list.
            if (_activeSystems[i] == null || !_activeSystems[i].IsAlive())
            {
                if (_activeSystems[i] != null) Destroy(_activeSystems[i].gameObject);
                _activeSystems.RemoveAt(i);
            }
        }
    }
}
