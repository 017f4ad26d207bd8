/*
 * Builds a flat disc mesh in the XZ plane at Start and assigns it to the MeshFilter. Vertices are
 * laid out ring by ring: the ring index sets the radius and the segment index sets the angle. Each
 * ring except the last is stitched to the next ring outward with a band of quads.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Galaxy3DMeshGenerator : MonoBehaviour
{
    public int resolution = 128;
    public int rings = 40;
    public float galaxyRadius = 20f;

    private Mesh mesh;

    void Start()
    {
        GenerateMesh();
    }

    void GenerateMesh()
    {
        mesh = new Mesh();
        mesh.name = "ProceduralGalaxy";
        
        // With the defaults this is 5120 vertices. Unity's default 16-bit index format caps the
        // count at 65535. rings must be at least 1, because the triangle array is sized from rings
        // - 1.
        int vertexCount = resolution * rings;
        Vector3[] vertices = new Vector3[vertexCount];
        Vector2[] uv = new Vector2[vertexCount];
        // Each quad between two rings needs 6 indices; with the defaults that is 39·128·6 = 29952.
        int[] triangles = new int[(rings - 1) * resolution * 6];

        int v = 0;
        int t = 0;

        for (int ring = 0; ring < rings; ring++)
        {
            // Ring 0 has radius 0, so all of its vertices sit at the center. The outer ring lands
            // at (rings-1)/rings·galaxyRadius, which is 19.5 with the defaults, so the rings never
            // reach galaxyRadius.
            float radius = (float)ring / rings * galaxyRadius;
            float angleStep = (2f * Mathf.PI) / resolution;

            for (int seg = 0; seg < resolution; seg++)
            {
                float angle = seg * angleStep;
                float x = Mathf.Cos(angle) * radius;
                float z = Mathf.Sin(angle) * radius;
                
                vertices[v] = new Vector3(x, 0, z);
                // u is the radial fraction, 0 to 0.975 with the defaults. v is the angle fraction,
                // which stays below 1 because the seam reuses segment 0.
                uv[v] = new Vector2(radius / galaxyRadius, angle / (2f * Mathf.PI));
                v++;
            }

            if (ring < rings - 1)
            {
                int ringStart = ring * resolution;
                for (int seg = 0; seg < resolution; seg++)
                {
                    int current = ringStart + seg;
                    // The modulo wraps the last segment back to segment 0, which closes the ring
                    // without a duplicate seam vertex.
                    int next = ringStart + (seg + 1) % resolution;
                    int down = current + resolution;
                    int downNext = next + resolution;

                    // Two triangles per quad: current, next and down, then next, downNext and
                    // down.
                    triangles[t++] = current;
                    triangles[t++] = next;
                    triangles[t++] = down;
                    triangles[t++] = next;
                    triangles[t++] = downNext;
                    triangles[t++] = down;
                }
            }
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        GetComponent<MeshFilter>().mesh = mesh;
    }
}
