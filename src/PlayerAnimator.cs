/*
 * Animates the player sprite from the PlayerMovement flags on the parent object. It cycles four
 * running frames on the ground, swaps to a swaying hook sprite, bobs the sprite on Jump presses
 * while sinking, and hides it after a guillotine death. The checks run in order each frame, so a
 * later state's sprite overrides a running frame set earlier.
 */
using UnityEngine;

public class PlayerAnimator : MonoBehaviour
{
    [Header("Running")]
    [SerializeField]
    float RunningDuration = 0.5f;
    [SerializeField]
    Sprite Running01;
    [SerializeField]
    Sprite Running02;
    [SerializeField]
    Sprite Running03;
    [SerializeField]
    Sprite Running04;
    int current_running_sprite = 1;

    [Header("Gimmic")]
    [SerializeField]
    Sprite HookDead;

    PlayerMovement player_movement;

    float time;
    SpriteRenderer renderer;

    float nuka_time;
    bool nuka_flag;

    // Start is called before the first frame update
    void Start()
    {
        player_movement = transform.parent.GetComponent<PlayerMovement>();
        renderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // time keeps growing while the player is idle, so the first frame change after running
        // resumes can happen at once.
        time += Time.deltaTime;
        if (player_movement.IsRunning == true && player_movement.IsInAir == false && time > RunningDuration)
        {
            time = 0;
            if(current_running_sprite == 1)
            {
                renderer.sprite = Running02;
                current_running_sprite = 2;
            }
            else if(current_running_sprite == 2)
            {
                renderer.sprite = Running03;
                current_running_sprite = 3;
            }
            else if (current_running_sprite == 3)
            {
                renderer.sprite = Running04;
                current_running_sprite = 4;
            }
            else if (current_running_sprite == 4)
            {
                renderer.sprite = Running01;
                current_running_sprite = 1;
            }
        }
        if (player_movement.IsHookDead == true)
        {
            renderer.sprite = HookDead;

            // sin(2t) in [-1,1] is mapped to [0,1] and then to [0,-40] degrees. The sprite
            // therefore swings between upright and 40 degrees clockwise, with a period of about
            // 3.14 seconds.
            var t1 = Mathf.Sin(Time.time * 2.0f);
            t1 = t1 * 0.5f + 0.5f;
            t1 *= -40;
            transform.rotation = Quaternion.Euler(0, 0, t1);
        }
        if (player_movement.IsNukaDead == true)
        {
            nuka_time += Time.deltaTime;

            // nuka_flag blocks a second press while the sprite is raised; the sprite drops back
            // 0.2 s later.
            if(Input.GetButtonDown("Jump") && nuka_flag == false)
            {
                nuka_time = 0;
                nuka_flag = true;
                transform.position += new Vector3(0, 0.1f, 0);
            }

            if(nuka_time > 0.2f && nuka_flag == true)
            {
                nuka_time = 0;
                nuka_flag = false;
                transform.position -= new Vector3(0, 0.1f, 0);
            }
        }
        if (player_movement.IsGuillotineDead == true)
        {
            renderer.enabled = false;
        }
    }
}
