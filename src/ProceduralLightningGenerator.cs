/*
 * Grows random branching trees of line segments on the unit sphere and uploads them to a skybox
 * material as three parallel vector arrays. Regenerate runs on Start or from the context menu. It
 * starts RootCount trees through recursive BuildBranch calls, pads the arrays to 256 entries, and
 * writes them to _SegStart, _SegEnd and _SegProp.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProceduralLightningGenerator : MonoBehaviour
{
    [Header("Tree Settings")]
    [Range(3, 8)] public int RootCount = 6;
    [Range(3, 6)] public int RecursionDepth = 5;
    [Range(0.3f, 0.9f)] public float BranchChance = 0.65f;
    [Range(15f, 45f)] public float BranchAngle = 30f;
    [Range(0.5f, 0.9f)] public float LengthDecay = 0.7f;

    [Header("Appearance")]
    [Range(0.05f, 0.25f)] public float BaseWidth = 0.12f; // Core intensity
    [Range(0.5f, 5f)] public float JitterAmount = 2f; // Controls electricity sharpness

    [Header("Setup")]
    public Material skyboxMaterial;

    [ContextMenu("Regenerate Lightning")]
    public void Regenerate()
    {
        if (skyboxMaterial == null)
        {
            Debug.LogError("⚠️ Assign Skybox Material in Inspector!");
            return;
        }

        // The three lists stay index-aligned: entry k in each describes segment k. The prop entry
        // holds the colour in xyz and the width in w.
        List<Vector4> starts = new List<Vector4>();
        List<Vector4> ends = new List<Vector4>();
        List<Vector4> props = new List<Vector4>();
        
        Color[] palette = {
            new Color(0.2f, 0.6f, 1f),  // Electric Blue
            new Color(0.3f, 0.9f, 1f),  // Cyan
            new Color(0.6f, 0.2f, 0.9f), // Violet
            new Color(0.9f, 0.2f, 0.8f), // Magenta
            new Color(0.95f, 0.95f, 1f)  // Cosmic White
        };

        for (int i = 0; i < RootCount; i++)
        {
            Vector3 startDir = Random.onUnitSphere;
            Vector3 dir = Random.onUnitSphere;
            // Each root starts at a random point on the sphere and heads in an unrelated random
            // direction, with a first segment length of 0.15.
            BuildBranch(startDir, dir, BaseWidth, 0.15f, RecursionDepth, palette, starts, ends, props);
        }

        // Pad to 256 for stable shader array
        while (starts.Count < 256) {
            // Zero vectors fill the unused slots. Lists that are already 256 or longer are passed
            // on unchanged, so the log shows at least 256 whatever the real count.
            starts.Add(Vector4.zero); ends.Add(Vector4.zero); props.Add(Vector4.zero);
        }

        // Safety check before assigning
        if (!skyboxMaterial.HasProperty("_SegStart"))
        {
            Debug.LogError("⚠️ Material doesn't have _SegStart property. Check shader assignment.");
            return;
        }

        skyboxMaterial.SetVectorArray("_SegStart", starts.ToArray());
        skyboxMaterial.SetVectorArray("_SegEnd", ends.ToArray());
        skyboxMaterial.SetVectorArray("_SegProp", props.ToArray());
        Debug.Log($"✅ Generated {starts.Count} lightning segments.");
    }

    void BuildBranch(Vector3 start, Vector3 dir, float width, float length, int depth,
                     Color[] palette, List<Vector4> s, List<Vector4> e, List<Vector4> p)
    {
        // Width shrinks by 0.75 per level, so even the lowest BaseWidth of 0.05 needs 9 levels to
        // fall under 0.005. Within the inspector ranges, depth always runs out first.
        if (depth <= 0 || width < 0.005f) return;

        // Jitter direction for organic electricity look
        Vector3 jitter = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), Random.Range(-1f,1f)) * JitterAmount * length;
        Vector3 end = start + dir * length + jitter;
        // Jitter grows with segment length. Normalizing pulls every end point back onto the unit
        // sphere, so child segments also start on it.
        end = end.normalized; // Keep on unit sphere

        Color col = palette[Random.Range(0, palette.Length)];
        s.Add(start);
        e.Add(end);
        p.Add(new Vector4(col.r, col.g, col.b, width));

        if (Random.value < BranchChance)
        {
            // The children rotate about an axis perpendicular to both dir and up. When dir is
            // nearly vertical, the cross product vanishes and X is used instead.
            Vector3 cross = Vector3.Cross(dir, Vector3.up);
            if (cross.magnitude < 0.01f) cross = Vector3.right;
            
            Quaternion r1 = Quaternion.AngleAxis(BranchAngle, cross.normalized);
            Quaternion r2 = Quaternion.AngleAxis(-BranchAngle, cross.normalized);
            Vector3 d1 = (r1 * dir).normalized;
            Vector3 d2 = (r2 * dir).normalized;
            
            float nextLen = length * LengthDecay;
            float nextW = width * 0.75f;
            
            // Two mirrored children at ±BranchAngle both start from this segment's end. A full
            // tree of depth 5 holds up to 31 segments.
            BuildBranch(end, d1, nextW, nextLen, depth - 1, palette, s, e, p);
            BuildBranch(end, d2, nextW, nextLen, depth - 1, palette, s, e, p);
        }
    }

    void Start() => Regenerate();
}
