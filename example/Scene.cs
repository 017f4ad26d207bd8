// The host's part: builds a scene from script names, plays it on the stand-in engine and takes typed commands.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The constructor builds the scene once; then each Command line acts on it, and all output goes to
/// the writer given at construction.
/// </summary>
public sealed class Scene
{
    /// <summary>
    /// run turns its seconds into a whole number of these fixed steps.
    /// </summary>
    const float FrameTime = 1f / 60f;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    readonly TextWriter output;
    /// <summary>
    /// Last value from a non-void call; the argument word result passes it back.
    /// </summary>
    object result;

    public static void Main(string[] args)
    {
        var scene = new Scene(Console.Out, args);
        string line;
        while ((line = Console.ReadLine()) != null) scene.Command(line);
    }

    public Scene(TextWriter output, params string[] names)
    {
        this.output = output;
        // Engine's object list is static, so roots left by an earlier Scene in the process are
        // destroyed, from a copy since destroying may change the list.
        foreach (var o in Engine.Objects.Where(o => o.transform.parent == null).ToArray()) Object.Destroy(o);
        RenderSettings.skybox = null;
        foreach (string name in names)
        {
            // Names are full type names in the assembly of AsteroidRotation; a name given twice
            // places one object, since Find sees the first.
            var type = typeof(AsteroidRotation).Assembly.GetType(name);
            if (type == null || !type.IsSubclassOf(typeof(MonoBehaviour))) output.WriteLine($"unknown script {name}");
            else if (Find(type) == null) Place(type);
        }
        // Wiring waits until all named scripts are placed, so a reference to one of them gets that
        // instance rather than a new one.
        foreach (var script in Engine.Objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray()) Wire(script);
    }

    public T Get<T>() where T : MonoBehaviour => (T)Find(typeof(T));

    static MonoBehaviour Find(Type type) => Engine.Objects.Select(o => o.GetComponent(type)).OfType<MonoBehaviour>().FirstOrDefault();

    /// <summary>
    /// A MeshRenderer with a Standard material is added so a script reading its renderer finds one.
    /// </summary>
    static MonoBehaviour Place(Type type)
    {
        var go = new GameObject(type.Name);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        return (MonoBehaviour)go.AddComponent(type);
    }

    static void Wire(MonoBehaviour script)
    {
        foreach (var f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // A field is kept unless it is null, an empty array, or a Unity object that compares
            // false as destroyed ones do; field types not handled below stay as they are.
            if (f.GetValue(script) is object value && !(value is Object o && !o) && !(value is Array a && a.Length == 0)) continue;
            // A script field reuses the first script of its type or places and wires a new one;
            // the recursion ends because placed scripts are found later, so two scripts referring
            // to each other give one object each.
            var t = f.FieldType;
            if (t == typeof(Material)) f.SetValue(script, new Material(Shader.Find("Standard")) { name = f.Name });
            else if (t == typeof(ParticleSystem)) f.SetValue(script, new GameObject(f.Name).AddComponent<ParticleSystem>());
            else if (t == typeof(Transform)) f.SetValue(script, new GameObject(f.Name).transform);
            else if (t == typeof(Text)) f.SetValue(script, new GameObject(f.Name).AddComponent<Text>());
            else if (t.IsSubclassOf(typeof(MonoBehaviour))) f.SetValue(script, Find(t) ?? Wired(Place(t)));
            else if (t == typeof(Example[])) f.SetValue(script, Enumerable.Range(1, 3).Select(ExampleSet).ToArray());
        }
    }

    static MonoBehaviour Wired(MonoBehaviour script)
    {
        Wire(script);
        return script;
    }

    /// <summary>
    /// For n = 2 this gives Example 2, holding the inactive objects Example 2 A and Example 2 B.
    /// </summary>
    static Example ExampleSet(int n)
    {
        var objects = new[] { new GameObject($"Example {n} A"), new GameObject($"Example {n} B") };
        foreach (var o in objects) o.SetActive(false);
        return new Example { name = $"Example {n}", objects = objects };
    }

    /// <summary>
    /// Text after # is dropped. For set and type the rest splits at the first space, or after a
    /// leading quote at the next quote and space: type "Player Name" Bob gives name Player Name and
    /// value Bob.
    /// </summary>
    public void Command(string line)
    {
        line = line.Split('#')[0].Trim();
        if (line == "") return;
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        string[] pair = rest.StartsWith('"') ? rest.Substring(1).Split("\" ", 2) : rest.Split(' ', 2);
        string name = pair[0], value = pair.Length > 1 ? pair[1] : "";
        try
        {
            switch (words[0])
            {
                case "set": Set(name, value); break;
                case "call": Call(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
                case "run": Run(float.Parse(rest, Inv)); break;
                // One frame lets Update and OnGUI see the input before Frame clears keys and
                // mouse.
                case "click": Engine.Click(rest); Run(FrameTime); break;
                case "type": Engine.Type(name, value); Run(FrameTime); break;
                case "key": Engine.Press(Enum.Parse<KeyCode>(rest)); Run(FrameTime); break;
                case "mouse": Engine.Move(float.Parse(name, Inv), float.Parse(value, Inv)); Run(FrameTime); break;
                case "show": Show(); break;
                default: output.WriteLine($"unknown command {words[0]}"); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidOperationException || e is IndexOutOfRangeException)
        {
            output.WriteLine($"cannot {line}: {e.Message}");
        }
    }

    /// <summary>
    /// At least one frame, rounded: run 0.5 plays 30. During a web request each frame also sleeps
    /// one step of real time, while game time still advances by exactly FrameTime.
    /// </summary>
    void Run(float seconds)
    {
        for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i < n; i++)
        {
            if (Engine.Waiting) Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
            Engine.Frame(FrameTime);
        }
    }

    /// <summary>
    /// Player.speed gives the first script whose short type name is Player, and member speed;
    /// without a dot member is empty.
    /// </summary>
    MonoBehaviour Script(string typeName, out string member)
    {
        string[] parts = typeName.Split('.', 2);
        member = parts.Length > 1 ? parts[1] : "";
        var script = Engine.Objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).FirstOrDefault(s => s.GetType().Name == parts[0]);
        if (script == null) output.WriteLine($"no script {parts[0]} in the scene");
        return script;
    }

    /// <summary>
    /// A Transform field is not replaced: the text, as x,y,z, moves the transform it holds. Then
    /// any OnValidate the script declares runs, as after an Inspector edit.
    /// </summary>
    void Set(string target, string text)
    {
        var script = Script(target, out string name);
        if (script == null) return;
        var field = script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
        if (field == null)
        {
            output.WriteLine($"{script.GetType().Name} has no field {name}");
            return;
        }
        if (field.FieldType == typeof(Transform)) ((Transform)field.GetValue(script)).position = (Vector3)Parse(text, typeof(Vector3));
        else field.SetValue(script, Parse(text, field.FieldType));
        script.GetType().GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
    }

    /// <summary>
    /// Takes the first public method of that name needing at most the given arguments and accepting
    /// at least as many; call Player.Hit 3 on Hit(int amount, bool crit = false) passes 3 and
    /// false. Void results print nothing and keep result.
    /// </summary>
    void Call(string[] words)
    {
        var script = Script(words[0], out string name);
        if (script == null) return;
        var method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= words.Length - 1 && m.GetParameters().Length >= words.Length - 1);
        if (method == null)
        {
            output.WriteLine($"{script.GetType().Name} has no method {name} taking {words.Length - 1} arguments");
            return;
        }
        var args = method.GetParameters().Select((p, i) => i + 1 < words.Length ? Parse(words[i + 1], p.ParameterType) : p.DefaultValue).ToArray();
        try
        {
            object value = method.Invoke(script, args);
            if (method.ReturnType == typeof(void)) return;
            result = value;
            output.WriteLine("→ " + Format(value));
        }
        catch (TargetInvocationException e) { output.WriteLine("Error: " + e.InnerException); }
    }

    /// <summary>
    /// result is checked first, so it wins for every type; null is taken only for reference types.
    /// Colour 1,0,0 gets alpha 1; the rest goes through Convert with the invariant culture.
    /// </summary>
    object Parse(string text, Type type)
    {
        if (text == "result") return result;
        if (text == "null" && !type.IsValueType) return null;
        float[] n() => text.Split(',').Select(s => float.Parse(s, Inv)).ToArray();
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(Vector3)) { var v = n(); return new Vector3(v[0], v[1], v[2]); }
        if (type == typeof(Color)) { var v = n(); return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f); }
        return Convert.ChangeType(text, type, Inv);
    }

    /// <summary>
    /// Floats show at most three decimals, so 1/3 prints 0.333; a struct not overriding ToString
    /// lists its public fields, each through Format again.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "null",
        Object o when !o => "null",
        Material m => Values(m.name, m.values),
        AudioSource a => $"{(a.isPlaying ? "playing" : "stopped")}, clip {(a.clip ? a.clip.length.ToString("0.##", Inv) + " s" : "none")}",
        Object o => o.name,
        string s => s,
        float f => f.ToString("0.###", Inv),
        Vector4[] a => $"{a.Length} entries, {a.Count(v => v != Vector4.zero)} set",
        Array a => $"{a.Length} items",
        _ when value.GetType().IsValueType && value.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(ValueType) =>
            "{ " + string.Join(", ", value.GetType().GetFields().Select(f => $"{f.Name} = {Format(f.GetValue(value))}")) + " }",
        _ => Convert.ToString(value, Inv),
    };

    /// <summary>
    /// Screen lines are those recorded in the last OnGUI pass plus active Text components.
    /// </summary>
    void Show()
    {
        foreach (string line in Engine.Screen) output.WriteLine(line);
        foreach (var o in Engine.Objects)
        {
            output.WriteLine($"{o.name}{(o.activeSelf ? "" : " (inactive)")} at {o.transform.position} rotation {o.transform.rotation.eulerAngles}");
            foreach (var c in o.components)
            {
                switch (c)
                {
                    case MonoBehaviour s:
                        foreach (var f in s.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                            output.WriteLine($"  {s.GetType().Name}.{f.Name} = {Format(f.GetValue(s))}");
                        break;
                    case Renderer r:
                        foreach (var m in r.list.Where(m => m)) output.WriteLine($"  material {Values(m.name, m.values)}");
                        if (r.block.values.Count > 0) output.WriteLine($"  property block {Values("", r.block.values)}");
                        break;
                    case ParticleSystem p:
                        output.WriteLine($"  particles {p.particleCount}{(p.playing ? " playing" : "")}, rate {Format(p.emission.rateOverTime.constant)}, start colour {p.main.startColor.color}");
                        break;
                    case MeshFilter f when f.mesh != null:
                        output.WriteLine($"  mesh {f.mesh.vertices.Length} vertices, {f.mesh.triangles.Length} indices, {f.mesh.normals.Length} normals");
                        break;
                }
            }
        }
        var sky = RenderSettings.skybox;
        output.WriteLine($"skybox: {(sky ? Values(sky.name, sky.values) : "none")}");
    }

    /// <summary>
    /// Textures show only their size, such as 256x256 texture.
    /// </summary>
    static string Values(string name, IDictionary values) =>
        name + " " + string.Join(", ", values.Keys.Cast<string>().Select(k => $"{k} = {(values[k] is Texture t ? $"{t.width}x{t.height} texture" : Format(values[k]))}"));
}
