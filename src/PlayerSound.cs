/*
 * Plays the footstep clip on the shared AudioSource at fixed intervals. It does so only while the
 * PlayerMovement on this object reports running on the ground and not dead.
 */
using UnityEngine;

public class PlayerSound : MonoBehaviour
{
    [SerializeField]
    float FootstepTime = 0.2f;

    [SerializeField]
    AudioClip Clip;

    float footstep_time;
    PlayerMovement player_movement;
    AudioSource audio;

    // Start is called before the first frame update
    void Start()
    {
        player_movement = GetComponent<PlayerMovement>();
        audio = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (player_movement.IsRunning == true && player_movement.IsInAir == false && player_movement.IsDead == false)
        {
            footstep_time += Time.deltaTime;
            // The timer pauses rather than resets when running stops, so a step can sound soon
            // after running resumes.
            if (footstep_time > FootstepTime)
            {
                footstep_time = 0;
                audio.PlayOneShot(Clip);
            }
        }
    }
}
