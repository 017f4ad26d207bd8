using UnityEngine;

/// <summary>
/// Runs in the editor too, so _Center follows the object while editing. Every user of this shared
/// material gets the same centre.
/// </summary>
[ExecuteInEditMode]
public class BlackHoleSphere : MonoBehaviour
{
    private Material mat;
    private Transform m_transform;
    // Start is called before the first frame update
    void Start()
    {
        mat = GetComponent<MeshRenderer>().sharedMaterial;
        m_transform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        mat.SetVector("_Center", 
            new Vector4(m_transform.position.x, m_transform.position.y, m_transform.position.z, 1));
    }
}
