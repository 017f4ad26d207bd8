/*
 * Draws an equirectangular sky image on the CPU and installs it as the scene skybox through a
 * panoramic-shader material. Initialize seeds one System.Random from seed and draws from it first
 * for a 64-cubed value-noise table and then for the four event lists, so one seed gives one table
 * and one set of starting events. In play mode each frame, UpdateEvents advances every event by
 * the scaled frame delta, then GenerateFrame turns every pixel into a unit direction, layers
 * nebula, dust, stars and the four event kinds onto it, and uploads the buffer. Regenerate picks a
 * new seed and rebuilds it all.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CosmicEventSkybox : MonoBehaviour
{
    [Header("Cosmic Parameters")]
    [Tooltip("Seed for procedural generation")]
    public int seed = 847291;

    /// <summary>
    /// The size is fixed at Initialize; each frame costs one full evaluation per pixel, which is
    /// 2048 × 1024 = 2,097,152 pixels at the defaults, each with several noise lookups per FBM
    /// octave.
    /// </summary>
    [Range(512, 4096)] public int textureWidth = 2048;
    [Range(256, 2048)] public int textureHeight = 1024;

    [Header("Nebula & Gas")]
    public Color deepSpaceColor = new Color(0.01f, 0.005f, 0.02f);
    public Color nebulaColor1 = new Color(0.3f, 0.05f, 0.4f);
    public Color nebulaColor2 = new Color(0.1f, 0.3f, 0.6f);
    public Color dustColor = new Color(0.02f, 0.01f, 0.03f);

    [Range(0.5f, 3f)] public float nebulaScale = 1.8f;
    [Range(0.5f, 2f)] public float dustScale = 1.2f;

    [Header("Star Formation")]
    [Range(1000, 15000)] public int starCount = 6000;
    [Range(0.5f, 3f)] public float starBrightness = 1.5f;
    public Color hotStarColor = new Color(1f, 0.95f, 0.85f);
    public Color youngStarColor = new Color(0.7f, 0.8f, 1f);

    [Header("Dynamic Events")]
    [Range(0f, 0.2f)] public float eventSpeed = 0.05f;
    /// <summary>
    /// These counts are the exact numbers of events InitializeEvents creates; changing them takes
    /// effect at the next Initialize.
    /// </summary>
    [Range(0, 10)] public int maxSupernovae = 4;
    [Range(0, 6)] public int maxBlackHoles = 2;
    [Range(0, 8)] public int maxGammaBursts = 3;
    [Range(0, 5)] public int maxEnergyBeams = 4;

    [Header("High-Energy Effects")]
    public Color xrayColor = new Color(0.6f, 0.8f, 1f);
    public Color gammaColor = new Color(0.9f, 0.95f, 1f);
    public Color beamColor = new Color(0.8f, 0.3f, 0.9f);
    [Range(0.5f, 3f)] public float energyIntensity = 1.5f;

    private Texture2D skyTexture;
    private Material skyMaterial;
    /// <summary>
    /// One shared generator: the noise table and event constructors draw from it in sequence, so
    /// the order of those calls decides which values each part gets.
    /// </summary>
    private System.Random rng;
    /// <summary>
    /// Row-major buffer of width × height, indexed y * width + x, reused every frame.
    /// </summary>
    private Color32[] pixels;
    /// <summary>
    /// 64 × 64 × 64 = 262,144 values in [0,1), indexed x + y * 64 + z * 4096.
    /// </summary>
    private float[] noise3D;

    // Event tracking
    private List<SupernovaEvent> supernovae = new List<SupernovaEvent>();
    private List<BlackHoleEvent> blackHoles = new List<BlackHoleEvent>();
    private List<GammaBurstEvent> gammaBursts = new List<GammaBurstEvent>();
    private List<BeamEvent> beams = new List<BeamEvent>();
    /// <summary>
    /// Period of the noise lattice; both the table size and the wrap in Noise3D use it, so it must
    /// hold its value before GenerateNoiseTable runs.
    /// </summary>
    private int noiseSize = 64;

    /// <summary>
    /// A supernova is placed on the unit sphere, given a fixed size and lifetime, and triggered
    /// straight away, so every one starts active and glowing.
    /// </summary>
    [Serializable]
    public class SupernovaEvent
    {
        public Vector3 position;
        public float radius;
        public float brightness;
        public float expansionRadius;
        public float age;
        public float lifetime;
        public bool active;

        public SupernovaEvent(System.Random rng)
        {
            // Random position on sphere
            float u = (float)rng.NextDouble();
            float v = (float)rng.NextDouble();
            float theta = 2f * Mathf.PI * u;
            // Acos(2v − 1) rather than v × PI spreads points evenly over the sphere instead of
            // bunching them at the poles; y = cos(phi) puts the poles on the Y axis, so v = 0.5
            // gives phi = PI/2 and a point on the equator.
            float phi = Mathf.Acos(2f * v - 1f);

            position = new Vector3(
                Mathf.Sin(phi) * Mathf.Cos(theta),
                Mathf.Cos(phi),
                Mathf.Sin(phi) * Mathf.Sin(theta)
            );

            // Radius lands in 0.3–0.8 and lifetime in 5–15 event-time units; at eventSpeed 0.05, a
            // lifetime of 5 lasts 100 real seconds.
            radius = 0.3f + (float)rng.NextDouble() * 0.5f;
            brightness = 0.5f + (float)rng.NextDouble() * 1.5f;
            lifetime = 5f + (float)rng.NextDouble() * 10f;
            active = false;
            // Trigger draws brightness again, replacing the value drawn two lines above.
            Trigger(rng);
        }

        public void Trigger(System.Random rng)
        {
            active = true;
            age = 0f;
            expansionRadius = 0f;
            brightness = 0.5f + (float)rng.NextDouble() * 1.5f;
        }

        public void Update(float time)
        {
            if (!active)
            {
                // Random chance to trigger
                if (UnityEngine.Random.value < 0.001f)
                {
                    // Once inactive, a supernova re-triggers with about a 0.1% chance per frame.
                    // Re-triggering resets age and expansion and draws a fresh brightness.
                    Trigger(new System.Random());
                }
                return;
            }

            // The time passed in from UpdateEvents is the frame's delta scaled by eventSpeed.
            age += time;
            // The shell grows 0.5 per unit of event time while brightness drops 0.1, so a start of
            // 1.5 reaches 0.5 after 10 units; the shell is drawn only inside radius, so it passes
            // out of sight after about 1.6 units at the largest radius.
            expansionRadius += time * 0.5f;
            brightness = Mathf.Max(0f, brightness - time * 0.1f);

            if (age > lifetime)
            {
                active = false;
            }
        }
    }

    [Serializable]
    public class BlackHoleEvent
    {
        public Vector3 position;
        public float radius;
        public float intensity;
        public float rotationSpeed;
        public float mergePhase;

        /// <summary>
        /// Radius 0.2–0.5, intensity 0.5–1.5, rotationSpeed 0.5–2.5 and a starting mergePhase in
        /// 0..2π.
        /// </summary>
        public BlackHoleEvent(System.Random rng)
        {
            float u = (float)rng.NextDouble();
            float v = (float)rng.NextDouble();
            float theta = 2f * Mathf.PI * u;
            float phi = Mathf.Acos(2f * v - 1f);

            position = new Vector3(
                Mathf.Sin(phi) * Mathf.Cos(theta),
                Mathf.Cos(phi),
                Mathf.Sin(phi) * Mathf.Sin(theta)
            );

            radius = 0.2f + (float)rng.NextDouble() * 0.3f;
            intensity = 0.5f + (float)rng.NextDouble() * 1f;
            rotationSpeed = 0.5f + (float)rng.NextDouble() * 2f;
            mergePhase = (float)rng.NextDouble() * Mathf.PI * 2f;
        }

        public void Update(float time)
        {
            // MergePhase grows by rotationSpeed per unit of event time.
            mergePhase += time * rotationSpeed;
        }
    }

    [Serializable]
    public class GammaBurstEvent
    {
        public Vector3 position;
        public float radius;
        public float intensity;
        public float pulsePhase;

        /// <summary>
        /// Radius 0.1–0.2, a starting phase in 0..2π and an intensity of 1–3 that the first Update
        /// replaces.
        /// </summary>
        public GammaBurstEvent(System.Random rng)
        {
            float u = (float)rng.NextDouble();
            float v = (float)rng.NextDouble();
            float theta = 2f * Mathf.PI * u;
            float phi = Mathf.Acos(2f * v - 1f);

            position = new Vector3(
                Mathf.Sin(phi) * Mathf.Cos(theta),
                Mathf.Cos(phi),
                Mathf.Sin(phi) * Mathf.Sin(theta)
            );

            radius = 0.1f + (float)rng.NextDouble() * 0.2f;
            intensity = 1f + (float)rng.NextDouble() * 2f;
            pulsePhase = (float)rng.NextDouble() * Mathf.PI * 2f;
        }

        public void Update(float time)
        {
            pulsePhase += time * 3f;
            // Phase advances 3 radians per unit, so intensity swings between 0.5 and 1.5.
            intensity = 1f + Mathf.Sin(pulsePhase) * 0.5f;
        }
    }

    [Serializable]
    public class BeamEvent
    {
        public Vector3 direction;
        public float intensity;
        public float width;

        /// <summary>
        /// Direction is a uniform unit vector drawn the same way as the event positions; intensity
        /// 0.5–2, width 0.02–0.07.
        /// </summary>
        public BeamEvent(System.Random rng)
        {
            float u = (float)rng.NextDouble();
            float v = (float)rng.NextDouble();
            float theta = 2f * Mathf.PI * u;
            float phi = Mathf.Acos(2f * v - 1f);

            direction = new Vector3(
                Mathf.Sin(phi) * Mathf.Cos(theta),
                Mathf.Cos(phi),
                Mathf.Sin(phi) * Mathf.Sin(theta)
            );

            intensity = 0.5f + (float)rng.NextDouble() * 1.5f;
            width = 0.02f + (float)rng.NextDouble() * 0.05f;
        }

        public void Update(float time)
        {
            // Slowly rotate beam direction
            float angle = time * 0.1f;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            float newX = direction.x * cos - direction.z * sin;
            float newZ = direction.x * sin + direction.z * cos;

            direction = new Vector3(newX, direction.y, newZ).normalized;
        }
    }

    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// ExecuteInEditMode makes Start build the sky in the editor too, but it is only animated and
    /// redrawn while playing.
    /// </summary>
    void Update()
    {
        if (Application.isPlaying)
        {
            UpdateEvents();
            GenerateFrame();
        }
    }

    /// <summary>
    /// Order matters: the noise table takes the first 262,144 draws and the events take the rest,
    /// so moving either call gives different results for the same seed.
    /// </summary>
    void Initialize()
    {
        rng = new System.Random(seed);
        pixels = new Color32[textureWidth * textureHeight];

        // Generate 3D noise table
        GenerateNoiseTable();

        // Initialize events
        InitializeEvents();

        // Create texture
        skyTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGBA32, false, true);
        skyTexture.filterMode = FilterMode.Bilinear;
        skyTexture.wrapMode = TextureWrapMode.Clamp;

        // Create material
        skyMaterial = new Material(Shader.Find("Skybox/Panoramic"));
        skyMaterial.SetTexture("_MainTex", skyTexture);
        RenderSettings.skybox = skyMaterial;

        GenerateFrame();
    }

    void GenerateNoiseTable()
    {
        noise3D = new float[noiseSize * noiseSize * noiseSize];

        for (int z = 0; z < noiseSize; z++)
        {
            for (int y = 0; y < noiseSize; y++)
            {
                for (int x = 0; x < noiseSize; x++)
                {
                    noise3D[x + y * noiseSize + z * noiseSize * noiseSize] = (float)rng.NextDouble();
                }
            }
        }
    }

    /// <summary>
    /// Trilinear value noise over the table, repeating every 64 units on each axis, with values in
    /// [0,1). C# % keeps the sign, so x = −0.5 floors to −1, % 64 gives −1, and the fix-up below
    /// makes it 63 with xf = 0.5.
    /// </summary>
    float Noise3D(float x, float y, float z)
    {
        int xi = Mathf.FloorToInt(x) % noiseSize;
        int yi = Mathf.FloorToInt(y) % noiseSize;
        int zi = Mathf.FloorToInt(z) % noiseSize;

        if (xi < 0) xi += noiseSize;
        if (yi < 0) yi += noiseSize;
        if (zi < 0) zi += noiseSize;

        float xf = x - Mathf.Floor(x);
        float yf = y - Mathf.Floor(y);
        float zf = z - Mathf.Floor(z);

        // Smoothstep
        xf = xf * xf * (3f - 2f * xf);
        yf = yf * yf * (3f - 2f * yf);
        zf = zf * zf * (3f - 2f * zf);

        int c000 = xi + yi * noiseSize + zi * noiseSize * noiseSize;
        // (xi + 1) % noiseSize wraps the far corner, so cell 63 blends with cell 0.
        int c100 = ((xi + 1) % noiseSize) + yi * noiseSize + zi * noiseSize * noiseSize;
        int c010 = xi + ((yi + 1) % noiseSize) * noiseSize + zi * noiseSize * noiseSize;
        int c110 = ((xi + 1) % noiseSize) + ((yi + 1) % noiseSize) * noiseSize + zi * noiseSize * noiseSize;
        int c001 = xi + yi * noiseSize + ((zi + 1) % noiseSize) * noiseSize * noiseSize;
        int c101 = ((xi + 1) % noiseSize) + yi * noiseSize + ((zi + 1) % noiseSize) * noiseSize * noiseSize;
        int c011 = xi + ((yi + 1) % noiseSize) * noiseSize + ((zi + 1) % noiseSize) * noiseSize * noiseSize;
        int c111 = ((xi + 1) % noiseSize) + ((yi + 1) % noiseSize) * noiseSize + ((zi + 1) % noiseSize) * noiseSize * noiseSize;

        float x000 = noise3D[c000];
        float x100 = noise3D[c100];
        float x010 = noise3D[c010];
        float x110 = noise3D[c110];
        float x001 = noise3D[c001];
        float x101 = noise3D[c101];
        float x011 = noise3D[c011];
        float x111 = noise3D[c111];

        // Blends along x first, then y, then z, from the eight corners to one value.
        float x00 = Mathf.Lerp(x000, x100, xf);
        float x10 = Mathf.Lerp(x010, x110, xf);
        float x01 = Mathf.Lerp(x001, x101, xf);
        float x11 = Mathf.Lerp(x011, x111, xf);

        float xx0 = Mathf.Lerp(x00, x10, yf);
        float xx1 = Mathf.Lerp(x01, x11, yf);

        return Mathf.Lerp(xx0, xx1, zf);
    }

    /// <summary>
    /// Sums octaves at doubling frequency and halving amplitude; with 5 octaves the weights 0.5 +
    /// 0.25 + 0.125 + 0.0625 + 0.03125 cap the result below 0.97, and 4 octaves below 0.94.
    /// </summary>
    float FBM(float x, float y, float z, int octaves)
    {
        float total = 0f;
        float frequency = 1f;
        float amplitude = 0.5f;

        for (int i = 0; i < octaves; i++)
        {
            total += amplitude * Noise3D(x * frequency, y * frequency, z * frequency);
            frequency *= 2f;
            amplitude *= 0.5f;
        }

        return total;
    }

    /// <summary>
    /// The lists are cleared first, so each Regenerate replaces the events with a fresh set.
    /// </summary>
    void InitializeEvents()
    {
        supernovae.Clear();
        blackHoles.Clear();
        gammaBursts.Clear();
        beams.Clear();

        // Initialize supernovae
        for (int i = 0; i < maxSupernovae; i++)
        {
            supernovae.Add(new SupernovaEvent(rng));
        }

        // Initialize black holes
        for (int i = 0; i < maxBlackHoles; i++)
        {
            blackHoles.Add(new BlackHoleEvent(rng));
        }

        // Initialize gamma bursts
        for (int i = 0; i < maxGammaBursts; i++)
        {
            gammaBursts.Add(new GammaBurstEvent(rng));
        }

        // Initialize energy beams
        for (int i = 0; i < maxEnergyBeams; i++)
        {
            beams.Add(new BeamEvent(rng));
        }
    }

    void UpdateEvents()
    {
        // Every event kind gets the same scaled step, so changing eventSpeed speeds all of them up
        // or slows them down together.
        float time = Time.deltaTime * eventSpeed;

        // Update supernovae
        foreach (var sn in supernovae)
        {
            sn.Update(time);
        }

        // Update black holes
        foreach (var bh in blackHoles)
        {
            bh.Update(time);
        }

        // Update gamma bursts
        foreach (var gb in gammaBursts)
        {
            gb.Update(time);
        }

        // Update energy beams
        foreach (var beam in beams)
        {
            beam.Update(time);
        }
    }

    void GenerateFrame()
    {
        // Uses absolute scaled time for nebula drift, twinkle and disk spin, while the events add
        // up their own deltas in UpdateEvents.
        float time = Time.time * eventSpeed;
        // The size the texture and pixels were made with; a new size takes effect at Initialize.
        int width = skyTexture.width;
        int height = skyTexture.height;

        // Clear
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = deepSpaceColor;
        }

        for (int y = 0; y < height; y++)
        {
            float v = (float)y / height;
            // Latitude runs from -PI/2 at the bottom row to PI/2 at the top.
            float phi = v * Mathf.PI - Mathf.PI / 2f; // -PI/2 to PI/2

            float cosPhi = Mathf.Cos(phi);
            float sinPhi = Mathf.Sin(phi);

            for (int x = 0; x < width; x++)
            {
                float u = (float)x / width;
                // Longitude runs the full circle across the width, so x = 0 maps to theta 0 and
                // the last column stops one step short of 2π.
                float theta = u * Mathf.PI * 2f;

                // Spherical to cartesian
                float cosTheta = Mathf.Cos(theta);
                float sinTheta = Mathf.Sin(theta);

                // Unit direction with Y up; at theta 0 and phi 0 it is (1, 0, 0).
                float px = cosTheta * cosPhi;
                float py = sinPhi;
                float pz = sinTheta * cosPhi;

                Color pixelColor = deepSpaceColor;

                // Base nebula
                float nebulaNoise = FBM(px * nebulaScale + time * 0.1f, py * nebulaScale, pz * nebulaScale + time * 0.05f, 5);
                float dustNoise = FBM(px * dustScale + 5.3f, py * dustScale + 2.1f, pz * dustScale + 7.9f, 4);

                // Mix nebula colors
                Color nebulaBase = Color.Lerp(nebulaColor1, nebulaColor2, Noise3D(px * 2f, py * 2f, pz * 2f));

                // Apply nebula
                float nebulaStrength = Mathf.Pow(nebulaNoise, 1.5f) * 0.8f;
                // Dust weight is 0 below noise 0.3, 0.5 at 0.7 and above, and eased in between.
                float dustStrength = Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.3f, 0.7f, dustNoise)) * 0.5f;

                pixelColor += nebulaBase * nebulaStrength;
                pixelColor -= dustColor * dustStrength;

                // Stars
                float starNoise = Noise3D(px * 200f, py * 200f, pz * 200f);
                if (starNoise > 0.98f)
                {
                    float starBrightnessVal = Mathf.Pow((starNoise - 0.98f) * 50f, 0.8f) * starBrightness;
                    // Twinkle swings between 0.6 and 1.0, with a phase that differs per star
                    // through starNoise.
                    float twinkle = 0.8f + 0.2f * Mathf.Sin(time * 3f + starNoise * 100f);
                    Color starCol = Mathf.Sin(time + starNoise * 50f) > 0f ? hotStarColor : youngStarColor;
                    pixelColor += starCol * starBrightnessVal * twinkle;
                }

                // Supernovae
                foreach (var sn in supernovae)
                {
                    float dist = Vector3.Distance(new Vector3(px, py, pz), sn.position);
                    // Glow is zero beyond one radius, so only pixels inside it get light: with
                    // radius 0.5, a pixel 0.25 away gets a glow of 0.5 × brightness.
                    if (dist < sn.radius * 3f)
                    {
                        float glow = Mathf.Max(0f, 1f - dist / sn.radius);
                        glow *= sn.brightness;

                        // Expanding shell
                        float shell = Mathf.Exp(-Mathf.Pow((dist - sn.expansionRadius) * 15f, 2f));

                        pixelColor += new Color(1f, 0.6f, 0.3f) * shell * glow * 2f;
                        pixelColor += Color.white * glow * 1.5f; // Core glow
                    }
                }

                // Black holes
                foreach (var bh in blackHoles)
                {
                    float dist = Vector3.Distance(new Vector3(px, py, pz), bh.position);
                    if (dist < bh.radius * 4f)
                    {
                        // Accretion disk
                        float disk = Mathf.Sin(Mathf.Atan2(py - bh.position.y, px - bh.position.x) * 5f + dist * 10f + time) * 0.5f + 0.5f;
                        // InverseLerp with reversed edges rises from 0 at 3×radius to 1 at radius
                        // and stays 1 inside it; SmoothStep eases it.
                        float diskFactor = Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(bh.radius * 3f, bh.radius, dist));

                        Color diskColor = Color.Lerp(new Color(0.3f, 0.1f, 0.5f), new Color(0.8f, 0.4f, 0.9f), disk);
                        pixelColor += diskColor * diskFactor * bh.intensity;

                        // Event horizon darkening
                        float horizon = Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(bh.radius * 0.5f, 0f, dist));
                        pixelColor -= deepSpaceColor * horizon * 0.5f;
                    }
                }

                // Gamma ray bursts
                foreach (var gb in gammaBursts)
                {
                    float dist = Vector3.Distance(new Vector3(px, py, pz), gb.position);
                    if (dist < gb.radius)
                    {
                        // Exp(−20 × dist) falls to about 0.135 at dist 0.1.
                        float glow = Mathf.Exp(-dist * 20f) * gb.intensity;
                        pixelColor += gammaColor * glow * 3f;
                        pixelColor += xrayColor * glow * 1.5f;
                    }
                }

                // Energy beams
                foreach (var beam in beams)
                {
                    // A dot above 0.8 means within about 37 degrees of the beam axis.
                    float dot = Vector3.Dot(new Vector3(px, py, pz), beam.direction);
                    if (dot > 0.8f)
                    {
                        float coneWeight = Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.8f, 1f, dot)) * beam.intensity;
                        // The Gaussian on (dot − 1) × 50 keeps the beam narrow: dot 0.98 gives
                        // exp(−1), about 0.37, and dot 0.9 gives almost nothing.
                        float intensity = Mathf.Exp(-Mathf.Pow((dot - 1f) * 50f, 2f));
                        pixelColor += beamColor * coneWeight * intensity * 2f;
                    }
                }

                // The implicit Color-to-Color32 conversion clamps each channel to 0..1 before
                // scaling to 255, so the negative and above-1 sums above saturate there.
                pixels[y * width + x] = pixelColor;
            }
        }

        skyTexture.SetPixels32(pixels);
        // Uploads to the GPU without rebuilding mipmaps and keeps the CPU copy readable for the
        // next frame.
        skyTexture.Apply(false, false);
    }

    [ContextMenu("Regenerate All")]
    public void Regenerate()
    {
        // Range with int bounds excludes the upper bound, giving seeds from 1 to 999999.
        seed = UnityEngine.Random.Range(1, 1000000);
        // Frees the old texture and material before Initialize makes new ones.
        OnDestroy();
        Initialize();
    }

    void OnDestroy()
    {
        // DestroyImmediate works in edit mode as well as play mode, which matters because the
        // component also runs in the editor.
        if (skyTexture != null) DestroyImmediate(skyTexture);
        if (skyMaterial != null) DestroyImmediate(skyMaterial);
    }
}
