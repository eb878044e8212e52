using UnityEngine;

public class Kumo : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        var pos = transform.localPosition;
        pos.x -= 0.1f * Time.deltaTime;
        // Wraps across a 24-unit span, from -12 back to 12 in local space, so clouds drift left
        // forever.
        if(pos.x < -12)
        {
            pos.x += 24;
        }
        transform.localPosition = pos;
    }
}
