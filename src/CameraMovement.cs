using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    [SerializeField]
    GameObject player;
    [SerializeField]
    float offset_x;

    PlayerMovement player_movement;

    // Start is called before the first frame update
    void Start()
    {
        player_movement = GetComponent<PlayerMovement>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Only x follows the player; y and z keep the camera's own values, so jumps never move the
        // view vertically.
        float x = player.transform.position.x;
        Vector3 pos = transform.position;
        pos.x = x + offset_x;
        transform.position = pos;
    }
}
