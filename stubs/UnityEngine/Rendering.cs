// Stand-in for Unity's engine API: shaders, materials, meshes, textures and particles keep what they are given; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader carrying that name in this stub, while Unity's Shader.Find
        /// returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.values) values[kv.Key] = kv.Value is Vector4[] a ? a.Clone() : kv.Value;
        }

        T Get<T>(string name) => values.TryGetValue(name, out var v) ? (T)v : default;
        /// <summary>
        /// Always true in this stub, whatever the shader, while Unity answers whether the
        /// material's shader declares the property.
        /// </summary>
        public bool HasProperty(string name) => true;
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetInt(string name, int value) => values[name] = value;
        public int GetInt(string name) => Get<int>(name);
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(name);
        public void SetColor(string name, Color value) => values[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetTexture(string name, Texture value) => values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void SetVectorArray(string name, Vector4[] values) => this.values[name] = values.Clone();
        public Vector4[] GetVectorArray(string name) => Get<Vector4[]>(name);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out var v) ? (float)v : 0f;
        public void SetColor(string name, Color value) => values[name] = value;
        public Color GetColor(string name) => values.TryGetValue(name, out var v) ? (Color)v : default;
    }

    public abstract class Renderer : Component
    {
        internal Material[] list = new Material[0];
        bool own;
        internal readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public Material sharedMaterial
        {
            get => list.FirstOrDefault();
            set { list = new[] { value }; own = false; }
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set { list = new[] { value }; own = true; }
        }

        public Material[] materials
        {
            get
            {
                // Copies made here keep the source's name, while Unity adds an (Instance) suffix
                // to each material it instances for a renderer.
                if (!own) list = list.Select(m => m == null ? null : new Material(m)).ToArray();
                own = true;
                return (Material[])list.Clone();
            }
            set { list = (Material[])value.Clone(); own = true; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => Copy(block, properties);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => Copy(properties, block);

        static void Copy(MaterialPropertyBlock from, MaterialPropertyBlock to)
        {
            to.values.Clear();
            foreach (var kv in from.values) to.values[kv.Key] = kv.Value;
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];

        public void RecalculateNormals()
        {
            var sums = new Vector3[vertices.Length];
            for (int i = 0; i < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var n = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                sums[a] += n;
                sums[b] += n;
                sums[c] += n;
            }
            normals = sums.Select(n => n.normalized).ToArray();
        }
    }

    public enum TextureFormat { RGBA32 }
    public enum FilterMode { Bilinear }
    public enum TextureWrapMode { Clamp, Repeat }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>
        /// The format, mip chain and linear flags are ignored here.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height) { }

        /// <summary>
        /// Every pixel here is a default Color32, zero in all channels, unlike Unity's
        /// whiteTexture, which is white.
        /// </summary>
        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4) { name = "white" };

        public void SetPixels(Color[] colors) => pixels = colors.Select(c => (Color32)c).ToArray();
        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        /// <summary>
        /// Does nothing in this stub, while Unity's Apply uploads the pixel data to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public static class DynamicGI
    {
        public static void UpdateEnvironment() { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Records a line through GUI.Record instead of drawing the texture as Unity does.
        /// </summary>
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) =>
            GUI.Record("Texture", $"{texture.name} {texture.width}x{texture.height} with {mat.name}");
    }

    public sealed class Camera : Behaviour { }

    public enum RenderMode { ScreenSpaceOverlay }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
    }

    public sealed class Font : Object { }

    public static class Resources
    {
        /// <summary>
        /// Any path gives a new object named after that path, while Unity loads an actual built-in
        /// asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
    }

    public enum ParticleSystemSimulationSpace { Local, World }

    public sealed class ParticleSystem : Component
    {
        internal List<Particle> particles = new List<Particle>();
        internal bool playOnAwake = true, playing;
        internal ParticleSystemSimulationSpace simulationSpace;
        internal MinMaxCurve startSpeed, startLifetime, rateOverTime;
        internal MinMaxGradient startColor;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public int particleCount => particles.Count;
        public void SetParticles(Particle[] particles, int size) => this.particles = particles.Take(size).ToList();
        public void Play() => playing = true;
        /// <summary>
        /// Counts only living particles, while Unity's IsAlive is also true as long as the system
        /// is still emitting.
        /// </summary>
        public bool IsAlive() => particles.Count > 0;

        internal void Age(float dt)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                var p = particles[i];
                p.remainingLifetime -= dt;
                p.position += p.velocity * dt;
                particles[i] = p;
            }
            particles.RemoveAll(p => p.remainingLifetime <= 0f);
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public bool playOnAwake { get => system.playOnAwake; set => system.playOnAwake = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => system.simulationSpace; set => system.simulationSpace = value; }
            public MinMaxCurve startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) => this.system = system;
            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) => constantMin = constantMax = constant;
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constant => constantMax;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) => this.color = color;
        }

        public struct Particle
        {
            public Vector3 position, velocity;
            public float startSize, remainingLifetime, startLifetime, rotation;
            public Color32 startColor;
            public uint randomSeed;
        }
    }
}
