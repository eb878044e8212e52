using UnityEngine;

public class StageBlock : MonoBehaviour
{
    /// <summary>
    /// Horizontal length in world units; StageGenerator places the next block this far to the
    /// right.
    /// </summary>
    public int Width;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
