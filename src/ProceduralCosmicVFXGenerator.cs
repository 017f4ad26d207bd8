/*
 * Generates random lightning trees, beams and expanding waves as line segments and uploads them to
 * a skybox material as three parallel arrays. Entry i of s, e and d describes one segment: its
 * start, its end, and a data vector. In the data vector, x is a type code (1 tree, 2 beam, 3
 * wave), y is a width or speed, and z is a random seed or phase. Generate runs at Start and from
 * the context menu, and each call replaces the arrays with a new random set. BuildTree recurses
 * into the same lists, so a parent segment always comes before its children.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProceduralCosmicVFXGenerator : MonoBehaviour
{
    [Header("Setup")]
    public Material skyboxMaterial; 

    [Header("Distance Control")]
    [Tooltip("How close structures appear to the camera")]
    [Range(0.8f, 2.0f)] public float MinDistance = 1.0f;
    
    [Tooltip("How far structures extend into the sky")]
    [Range(1.5f, 5.0f)] public float MaxDistance = 2.5f;

    [Header("Lightning Trees")]
    [Range(1, 8)] public int TreeCount = 4;
    [Range(3, 6)] public int TreeDepth = 4;
    [Range(0.3f, 0.8f)] public float BranchChance = 0.6f;
    [Range(0.02f, 0.06f)] public float TreeWidth = 0.035f;
    
    [Header("Laser Beams")]
    [Range(2, 10)] public int BeamCount = 5;
    [Range(0.01f, 0.04f)] public float BeamWidth = 0.02f;
    public Color BeamColor = new Color(0.2f, 0.8f, 1.0f);

    [Header("Force Waves")]
    [Range(2, 6)] public int WaveCount = 3;
    [Range(0.3f, 1f)] public float WaveSpeed = 0.5f;
    public Color WaveColor = new Color(0.4f, 0.3f, 0.9f);

    [ContextMenu("Generate Cosmic VFX")]
    public void Generate()
    {
        if (!skyboxMaterial)
        {
            Debug.LogError("Assign Skybox Material!");
            return;
        }

        List<Vector4> s = new List<Vector4>();
        List<Vector4> e = new List<Vector4>();
        List<Vector4> d = new List<Vector4>();

        // Helper function to ensure points stay within MinDistance and MaxDistance
        Vector3 ClampDist(Vector3 x) {
            // Keeps the direction and clamps the distance: (0,0,3) with MaxDistance 2.5 becomes
            // (0,0,2.5). A zero vector stays zero, because its normalized form is zero.
            return x.normalized * Mathf.Clamp(x.magnitude, MinDistance, MaxDistance);
        }

        // 1. Build Trees (FRACTALS showing log growth) closer to camera
        for (int i = 0; i < TreeCount; i++)
        {
            // Start points spread across the sphere surface within range
            Vector3 start = ClampDist(Random.onUnitSphere * Random.Range(MinDistance, MaxDistance));
            Vector3 dir = Random.onUnitSphere;
            // Each tree adds between 1 and 2^TreeDepth - 1 segments depending on branching; at
            // depth 4 that is up to 15.
            BuildTree(start, dir, TreeWidth, TreeDepth, s, e, d, ClampDist);
        }

        // 2. Build Laser Beams intersecting space
        for (int i = 0; i < BeamCount; i++)
        {
            Vector3 p = ClampDist(Random.onUnitSphere * Random.Range(MinDistance, MaxDistance));
            Vector3 dir = Random.onUnitSphere;
            // The raw beam length is 0.5 to 2. Clamping pulls the end back into the
            // MinDistance–MaxDistance shell, so the final beam can be shorter.
            Vector3 p2 = ClampDist(p + dir * Random.Range(0.5f, 2.0f));
            
            s.Add(p); e.Add(p2);
            // x = 2 marks a beam, y carries its width and z a random seed.
            d.Add(new Vector4(2, BeamWidth, Random.value, 0));
        }

        // 3. Build Force Waves expanding forever
        for (int i = 0; i < WaveCount; i++)
        {
            // With the defaults the raw radius is 0.6 to 2.0. The clamp raises anything below
            // MinDistance to 1.0, so waves end up between 1.0 and 2.0.
            Vector3 p = ClampDist(Random.onUnitSphere * Random.Range(MinDistance * 0.6f, MaxDistance * 0.8f));
            s.Add(p); e.Add(Vector3.zero);
            // The end is left at zero; y carries WaveSpeed and z a phase from 0 to 10.
            d.Add(new Vector4(3, WaveSpeed, Random.value * 10, 0));
        }

        // 4. Sync with 512
        while (s.Count < 512)
        {
            // Padding entries are all zeros, so their type code is 0, and the lists are filled up
            // to 512 entries.
            s.Add(Vector4.zero); 
            e.Add(Vector4.zero); 
            d.Add(Vector4.zero);
        }

        // Upload parameters to Skybox Shader
        skyboxMaterial.SetVectorArray("_SegStart", s.ToArray());
        skyboxMaterial.SetVectorArray("_SegEnd", e.ToArray());
        skyboxMaterial.SetVectorArray("_SegData", d.ToArray());
        
        // Refreshes environment lighting from the skybox so it reflects the new segments.
        DynamicGI.UpdateEnvironment();
        Debug.Log($"✅ Generated {TreeCount} trees, {BeamCount} beams, {WaveCount} waves at {MinDistance:F1}-{MaxDistance:F1} distance");
    }

    private void BuildTree(Vector3 start, Vector3 dir, float width, int depth, 
        List<Vector4> s, List<Vector4> e, List<Vector4> d, System.Func<Vector3, Vector3> clamp)
    {
        // Stops at depth 0 or once width falls below 0.005. For example, TreeWidth 0.02 reaches
        // 0.02·0.75^5 ≈ 0.0047 at the sixth level, so a depth-6 tree then yields at most five
        // levels.
        if (depth <= 0 || width < 0.005f) return;

        // Length shrinks with depth
        float len = 0.15f * Mathf.Pow(0.8f, 4 - depth);
        
        // Less jitter for smoother trees
        Vector3 jitter = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 0.04f;
        // The length is 0.15 at depth 4, 0.12 at depth 3 and about 0.234 at depth 6. Jitter adds
        // up to 0.04 on each axis, and the clamp keeps the end inside the shell.
        Vector3 end = clamp(start + dir * len + jitter);

        Color c = new Color(
            0.3f + Random.value * 0.2f,
            0.5f + Random.value * 0.3f,
            0.9f + Random.value * 0.1f
        ); // Electric blue color palette

        s.Add(start); e.Add(end);
        // x = 1 marks a tree segment, y carries its width and z a random seed.
        d.Add(new Vector4(1, width, Random.value, 0));

        // If the random check fails, this branch ends here. The depth > 1 test skips child calls
        // that would return at once.
        if (Random.value < BranchChance && depth > 1)
        {
            // Crossing with world up gives an axis perpendicular to dir, so both children turn 25°
            // each way in the plane containing dir and up, 50° apart.
            Vector3 axis = Vector3.Cross(dir, Vector3.up).normalized;
            if (axis.sqrMagnitude < 0.001f) axis = Vector3.right; // Fallback for exact vertical alignment
            
            Quaternion rotLeft = Quaternion.AngleAxis(25f, axis);
            Quaternion rotRight = Quaternion.AngleAxis(-25f, axis);
            
            // Log growth - each branch is 75% as thick
            BuildTree(end, (rotLeft * dir).normalized, width * 0.75f, depth - 1, s, e, d, clamp);
            BuildTree(end, (rotRight * dir).normalized, width * 0.75f, depth - 1, s, e, d, clamp);
        }
    }

    /// <summary>
    /// Runs Generate on entering play mode, so each run gets a different random layout.
    /// </summary>
    void Start() { Generate(); }
}
