using UnityEngine;

public class Ring3side : MonoBehaviour
{
    public bool RingEnable ;

    public float speedX = 0.1f;
    public float speedY = 0.1f;
    public float speedZ = 0.1f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Not scaled by deltaTime: 0.1° per frame is 6°/s at 60 fps but 14.4°/s at 144.
        transform.Rotate(new Vector3(speedX, speedY, speedZ));
    }
}
