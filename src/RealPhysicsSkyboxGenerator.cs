/*
 * Generates random lightning trees, beams and expanding waves and uploads them to a skybox
 * material as four parallel arrays. A holds segment starts and B their ends. C holds an RGB color
 * with a type code in w (1 tree, 2 beam, 3 wave). D holds a seed or phase in x and a width or
 * speed in w. Generate runs at Start and from the context menu, and it pads the arrays to 256
 * entries before upload.
 */
using System.Collections.Generic;
using UnityEngine;

public class RealPhysicsSkyboxGenerator : MonoBehaviour
{
    [Header("Setup")]
    public Material skyboxMaterial; 
    
    [Header("Lightning Trees")]
    [Range(2, 5)] public int TreeCount = 3;
    [Range(3, 6)] public int TreeDepth = 4;
    [Range(0.4f, 0.8f)] public float BranchChance = 0.6f;
    [Range(15, 40)] public float BranchAngle = 25.0f; 
    [Range(0.02f, 0.08f)] public float TreeWidth = 0.04f;
    
    [Header("Laser Beams")]
    [Range(3, 8)] public int BeamCount = 5;
    [Range(0.01f, 0.05f)] public float BeamWidth = 0.02f;
    public Color BeamColor = new Color(0.2f, 0.8f, 1.0f);
    
    [Header("Force Waves")]
    [Range(2, 5)] public int WaveCount = 3;
    [Range(0.2f, 1f)] public float WaveSpeed = 0.5f;
    public Color WaveColor = new Color(0.4f, 0.3f, 0.9f);

    [ContextMenu("Generate Physics Skybox")]
    public void Generate()
    {
        if (skyboxMaterial == null) { Debug.LogError("Assign Material!"); return; }

        var listStart = new List<Vector4>();
        var listEnd = new List<Vector4>();
        var listCol = new List<Vector4>();
        var listData = new List<Vector4>();

        // 1. Build Trees (FRACTALS showing log growth)
        for (int i = 0; i < TreeCount; i++)
        {
            // Trees start on the unit sphere, and every segment end is normalized, so each tree
            // point lies at radius 1.
            Vector3 start = Random.onUnitSphere;
            Vector3 dir = Random.onUnitSphere;
            BuildTree(start, dir, TreeWidth, TreeDepth, listStart, listEnd, listCol, listData);
        }

        // 2. Build Laser Beams intersecting space
        for (int i = 0; i < BeamCount; i++)
        {
            Vector3 p = Random.onUnitSphere * 0.9f;
            Vector3 dir = Random.onUnitSphere;
            Vector3 p2 = p + dir * (1.5f + Random.value); // Pushed far away
            // Only p2's direction is kept, and it is rescaled to radius 1.2, so each beam runs
            // from the 0.9 shell to the 1.2 shell.
            p2 = p2.normalized * 1.2f;
            
            listStart.Add(p); listEnd.Add(p2);
            listCol.Add(new Vector4(BeamColor.r, BeamColor.g, BeamColor.b, 2));
            // D.x is the seed and D.w the beam width; C.w = 2 marks a beam.
            listData.Add(new Vector4(Random.value, 0, 0, BeamWidth));
        }

        // 3. Build Force Waves expanding forever
        for (int i = 0; i < WaveCount; i++)
        {
            // Waves sit at radius 0.5 with their end left at zero. D.x is a phase from 0 to 10,
            // D.w is WaveSpeed, and C.w = 3 marks a wave.
            Vector3 p = Random.onUnitSphere * 0.5f;
            listStart.Add(p); listEnd.Add(Vector3.zero);
            listCol.Add(new Vector4(WaveColor.r, WaveColor.g, WaveColor.b, 3));
            listData.Add(new Vector4(Random.value * 10, 0, 0, WaveSpeed));
        }

        // 4. Sync with 256
        while (listStart.Count < 256)
        {
            // Padding entries are all zeros, so C.w is 0, and the lists are filled up to 256
            // entries.
            listStart.Add(Vector4.zero); listEnd.Add(Vector4.zero);
            listCol.Add(Vector4.zero); listData.Add(Vector4.zero);
        }

        // Index i in all four arrays describes the same segment, because the lists were always
        // appended together.
        skyboxMaterial.SetVectorArray("_A", listStart.ToArray());
        skyboxMaterial.SetVectorArray("_B", listEnd.ToArray());
        skyboxMaterial.SetVectorArray("_C", listCol.ToArray());
        skyboxMaterial.SetVectorArray("_D", listData.ToArray());
        DynamicGI.UpdateEnvironment();
        Debug.Log($"✅ Generated: {TreeCount} Trees, {BeamCount} Beams, {WaveCount} Waves");
    }

    /// <summary>
    /// Appends one segment, then with probability BranchChance recurses twice from its end. Each
    /// tree yields 1 to 2^depth - 1 segments, parents before children. With TreeWidth 0.02, the
    /// sixth level would have width about 0.0047, so that level is skipped.
    /// </summary>
    private void BuildTree(Vector3 start, Vector3 dir, float width, int depth, 
        List<Vector4> A, List<Vector4> B, List<Vector4> C, List<Vector4> D)
    {
        // HALTING CONDITION: When depth 0 is reached OR too thin to see
        if (depth <= 0 || width < 0.005f) return;

        // Length logic: Shrinks significantly with depth
        float len = 0.12f * Mathf.Pow(0.85f, (4 - depth)); 
        
        // Less jitter for smoother, more professional look
        Vector3 jitter = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), Random.Range(-1f,1f)) * 0.03f;
        // The length is 0.12 at depth 4, 0.102 at depth 3 and about 0.141 at depth 5. Jitter adds
        // up to ±0.03 on each axis. Normalizing then projects the end back onto the unit sphere.
        Vector3 end = (start + dir * len + jitter).normalized;

        Color c = new Color(
            0.3f + Random.value * 0.2f,
            0.5f + Random.value * 0.3f,
            0.9f + Random.value * 0.1f
        ); // Electric blue color palette

        A.Add(start); B.Add(end); 
        // Each channel is randomized within its own range: r 0.3–0.5, g 0.5–0.8 and b 0.9–1.0. w =
        // 1 marks a tree segment.
        C.Add(new Vector4(c.r, c.g, c.b, 1));

        // D.x = SEED (Critical for independent flicker)
        // D.w = WIDTH (Logarithmically decreases)
        D.Add(new Vector4(Random.value, 0, 0, width));

        if (Random.value < BranchChance && depth > 1)
        {
            // Generate Forks
            Vector3 axis = Vector3.Cross(dir, Vector3.up).normalized;
            // When dir is parallel to world up, the cross product is zero, so the axis falls back
            // to world right.
            if (axis.magnitude < 0.01f) axis = Vector3.right;
            
            // The children diverge by 2·BranchAngle, 50° with the defaults, in the plane
            // containing dir and world up.
            Quaternion rotLeft = Quaternion.AngleAxis(BranchAngle, axis);
            Quaternion rotRight = Quaternion.AngleAxis(-BranchAngle, axis);
            
            // RECURSE SMALLER: Log growth - each branch is 75% as thick
            BuildTree(end, (rotLeft * dir).normalized, width * 0.75f, depth - 1, A, B, C, D);
            BuildTree(end, (rotRight * dir).normalized, width * 0.75f, depth - 1, A, B, C, D);
        }
    }

    /// <summary>
    /// Runs Generate on entering play mode, so each run gets a different random layout.
    /// </summary>
    void Start() { Generate(); }
}
