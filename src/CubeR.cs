using UnityEngine;

public class CubeR : MonoBehaviour
{
    public float speed = 5f;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Rotation is per frame with no deltaTime, so the spin rate follows the frame rate.
        transform.Rotate(Vector3.down * speed);
    }
}
