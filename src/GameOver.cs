/*
 * Drives a two-phase game-over screen. After a 2-second lockout, a Jump press starts a 5-second
 * phase that fades the sprite out and the text in, then reloads MainScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class GameOver : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI Text;
    [SerializeField]
    SpriteRenderer Sprite;

    float _timer;
    int _progress;

    // Start is called before the first frame update
    void Start()
    {
        _timer = 2;
        _progress = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (_progress == 0)
        {
            _timer -= Time.deltaTime;
            if(_timer < 0)
            {
                // Presses made before the lockout ends are never checked, so they are ignored
                // rather than queued.
                if(Input.GetButtonDown("Jump"))
                {
                    _timer = 5;
                    _progress = 1;
                }
            }
        }
        else
        {
            var c = Sprite.color;
            // Alpha changes by 1 per second, so a full 0-to-1 fade takes one of the five seconds.
            c.a -= 1.0f * Time.deltaTime;
            Sprite.color = c;
            c = Text.color;
            c.a += 1.0f * Time.deltaTime;
            Text.color = c;

            _timer -= Time.deltaTime;
            if(_timer < 0)
            {
                SceneManager.LoadScene("MainScene");
            }
        }
    }
}
