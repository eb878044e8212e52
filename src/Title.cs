using UnityEngine;

public class Title : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer Sprite;
    [SerializeField]
    PlayerMovement Player;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(Player.IsBuried == false)
        {
            var c = Sprite.color;
            // Alpha drops per frame, not per second, so the fade speed depends on frame rate; at
            // 60 fps it clears in about a third of a second.
            c.a -= 0.05f;
            Sprite.color = c;
        }
    }
}
