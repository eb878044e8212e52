/*
 * Runs the player through its states on one Rigidbody2D. The player starts buried with physics off
 * and rises 0.1 per Jump press until above ReleaseY, then is launched. Horizontal input sets
 * velocity in FixedUpdate, trigger tags set the death, stone and goal flags, and each death flag
 * leads to a game-over scene after a delay. Other components read the public flags every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerMovement : MonoBehaviour
{
    [SerializeField]
    float Speed = 1.0f;
    [SerializeField]
    float MaxSpeed = 10.0f;
    [SerializeField]
    float JumpPower = 1.0f;

    [SerializeField]
    AudioClip se_jump;
    [SerializeField]
    AudioClip se_nuka;

    [Header("Hook")]
    [SerializeField]
    Vector3 hook_offset;
    [SerializeField]
    AudioClip se_hook;

    [Header("Guillotine")]
    [SerializeField]
    GameObject GuillotineParts;
    [SerializeField]
    AudioClip se_guillotine;

    [Header("Stone")]

    [Header("Start")]
    [SerializeField]
    float BuriedY = 1.67f;
    [SerializeField]
    float ReleaseY = 2.48f;
    [SerializeField]
    AudioClip start_kyu;
    [SerializeField]
    AudioClip start_pon;

    [Header("Goal")]
    [SerializeField]
    float GoalSpeed = 1.0f;
    [SerializeField]
    AudioClip se_goal;

    [SerializeField]
    GameObject FlowerSprite1;
    [SerializeField]
    GameObject FlowerSprite2;
    [SerializeField]
    GameObject FlowerSprite3;
    [SerializeField]
    GameObject HeadSprite1;
    [SerializeField]
    GameObject HeadSprite2;
    [SerializeField]
    GameObject HeadSprite3;

    [Header("Check Flag")]
    public bool IsRunning;
    public bool IsInAir;
    public bool IsDead;
    public bool IsHookDead;
    public bool IsNukaDead;
    public bool IsStone;
    public bool IsGuillotineDead;
    public bool IsClear;
    public bool IsClearBuried;
    /// <summary>
    /// The player begins buried, and Update returns early every frame until release.
    /// </summary>
    public bool IsBuried = true;

    new Rigidbody2D rigidbody;

    Vector2 input;

    Transform hook_transform;
    float dead_time;
    float nuka_y_start;
    float stone_time;

    AudioSource audio;

    // Start is called before the first frame update
    void Start()
    {
        audio = GetComponent<AudioSource>();

        rigidbody = GetComponent<Rigidbody2D>();

        var pos = transform.position;
        pos.y = BuriedY;
        transform.position = pos;
        // Physics is off while buried, so gravity does not pull down the position set here or the
        // 0.1 steps.
        rigidbody.isKinematic = true;
        rigidbody.simulated = false;
    }

    // Update is called once per frame
    void Update()
    {
        input = new Vector2(Input.GetAxis("Horizontal"), 0);
        // Zeroed input also makes the running check below clear IsRunning and stop horizontal
        // sliding for a dead player who is not stoned.
        if(IsDead == true || IsStone == true)
        {
            input = Vector2.zero;
        }

        if (IsBuried)
        {
            if(Input.GetButtonDown("Jump"))
            {
                transform.position += new Vector3(0, 0.1f, 0);
                audio.PlayOneShot(start_kyu);
            }

            if (transform.position.y > ReleaseY)
            {
                IsBuried = false;
                rigidbody.isKinematic = false;
                rigidbody.simulated = true;
                rigidbody.AddForce(new Vector2(0.0f, JumpPower * 3.0f));
                audio.PlayOneShot(start_pon);
            }
            return;
        }
        // The goal disabled physics, so the body is moved by hand here. It sinks GoalSpeed units
        // per second until below BuriedY, then shows the flowers and plays the goal sound once;
        // after that, only a Jump press, which reloads MainScene, is handled.
        if (IsClear)
        {
            if (IsClearBuried)
            {
                if(Input.GetButtonDown("Jump"))
                {
                    SceneManager.LoadScene("MainScene");
                }
            }
            else
            {
                var pos = transform.position;
                pos.y -= GoalSpeed * Time.deltaTime;
                transform.position = pos;
                if (pos.y < BuriedY)
                {
                    Debug.Log("Clear!!!");

                    IsClearBuried = true;
                    audio.PlayOneShot(se_goal);

                    FlowerSprite1.SetActive(true);
                    FlowerSprite2.SetActive(true);
                    FlowerSprite3.SetActive(true);
                    HeadSprite1.SetActive(false);
                    HeadSprite2.SetActive(false);
                    HeadSprite3.SetActive(false);
                }
            }
            return;
        }

        // Grounded state comes only from trigger contacts. A stoned player can still jump.
        if (IsInAir == false && Input.GetButtonDown("Jump") && IsDead == false)
        {
            Debug.Log("Jump");
            rigidbody.AddForce(new Vector2(0.0f, JumpPower));
            audio.PlayOneShot(se_jump);
        }

        // The stone check keeps the body sliding on its own velocity after the knock-back instead
        // of being zeroed; a stoned body does not count as running.
        if (Mathf.Abs(input.x) < 0.01 && IsStone == false)
        {
            IsRunning = false;
            rigidbody.velocity = new Vector2(0, rigidbody.velocity.y);
        }
        else
        {
            IsRunning = IsStone == false;
        }

        if (IsHookDead)
        {
            // The body is re-pinned every frame so it follows a moving hook. FixedUpdate skips
            // hook death, so velocity does not fight this.
            transform.position = hook_transform.position + hook_offset;

            dead_time += Time.deltaTime;
            if(dead_time > 3.0f)
            {
                Debug.Log("シーン遷移：Hook");
                SceneManager.LoadScene("GameOver1");
            }
        }

        if (IsNukaDead)
        {
            // At 0.1 units per second, the 1.3 drop takes 13 seconds before GameOver2 loads.
            transform.position -= new Vector3(0, 0.1f * Time.deltaTime, 0);
            if(transform.position.y < nuka_y_start - 1.3f)
            {
                Debug.Log("シーン遷移：沼にハマった");
                SceneManager.LoadScene("GameOver2");
            }
        }

        if (IsGuillotineDead)
        {
            // ちょっと待つ
            dead_time += Time.deltaTime;

            if (dead_time > 3.0f)
            {
                Debug.Log("SceneTransition : Guillotine");
                // The integer overload excludes the upper bound, giving 0, 1 or 2, so each of the
                // three scenes is equally likely.
                int r = Random.Range(0, 3);
                if(r == 0)
                {
                    SceneManager.LoadScene("GameOver5");
                }
                else if(r == 1)
                {
                    SceneManager.LoadScene("GameOver4");
                }
                else
                {
                    SceneManager.LoadScene("GameOver3");
                }
            }
        }

        // GameOver1 loads ten seconds after a stone hit, unless IsDead is set first and stops the
        // count.
        if (IsStone && IsDead == false)
        {
            stone_time += Time.deltaTime;
            if (stone_time > 10.0f)
            {
                SceneManager.LoadScene("GameOver1");
            }
        }
    }

    /// <summary>
    /// Only horizontal velocity is set; vertical velocity is kept, so gravity and jump forces still
    /// act.
    /// </summary>
    private void FixedUpdate()
    {
        if (IsHookDead) { return; }

        if (IsDead || IsStone)
        {
            return;
        }

        // 目標の速度
        var v = input * Speed;

        // 最大速度はMaxSpeed
        rigidbody.velocity = new Vector2(Mathf.Clamp(v.x, -MaxSpeed, MaxSpeed), rigidbody.velocity.y);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Any trigger counts as ground contact, hazards and the goal included.
        if (IsInAir == true)
        {
            IsInAir = false;
        }

        if (collision.CompareTag("Hook"))
        {
            Debug.Log("hit Hook");
            IsDead = true;
            IsHookDead = true;
            hook_transform = collision.transform;
            // Clears velocity so the body stops at the hook; from then on Update pins its
            // position.
            rigidbody.velocity = Vector2.zero;

            audio.PlayOneShot(se_hook);
        }

        if (collision.CompareTag("Nuka"))
        {
            IsDead = true;
            IsNukaDead = true;
            rigidbody.isKinematic = true;
            rigidbody.simulated = false;
            // Physics is turned off and the body dropped 0.2 units; the sink depth is measured
            // from this lowered y.
            transform.position -= new Vector3(0, 0.2f, 0);
            nuka_y_start = transform.position.y;
            audio.PlayOneShot(se_nuka);
        }

        // The guard and the disabled player collider keep a second contact from spawning more
        // parts.
        if (collision.CompareTag("Guillotine") && IsGuillotineDead == false)
        {
            IsDead = true;
            IsGuillotineDead = true;
            GetComponent<Collider2D>().enabled = false;
            // ギロチンでふっとぶ演出は作らず、
            // 「ギロチン」と「ちっちゃい～大」体が飛び散る感じにする

            var obj = Instantiate(GuillotineParts);
            obj.transform.position = transform.position;
            audio.PlayOneShot(se_guillotine);
        }

        if (collision.CompareTag("Stone"))
        {
            IsStone = true;

            rigidbody.freezeRotation = false;
            // Unfreezing rotation lets the torque spin the body. The force pushes up and to the
            // right, and the negative torque turns the body clockwise.
            rigidbody.AddForce(new Vector2(1.0f, 1.0f) * 10);
            rigidbody.AddTorque(-10);
        }

        if (collision.CompareTag("Goal"))
        {
            Debug.Log("Clear");
            IsClear = true;
            rigidbody.isKinematic = true;
            rigidbody.simulated = false;
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (IsInAir == true)
        {
            IsInAir = false;
        }
    }

    /// <summary>
    /// Leaving any trigger marks the player airborne even if another trigger still overlaps; the
    /// Stay callback sets it back while one remains.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (IsInAir == false)
        {
            IsInAir = true;
        }
    }
}
