using UnityEngine;
using TMPro;

public class Rest : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI Text;
    [SerializeField]
    PlayerMovement Player;
    [SerializeField]
    GameObject Goal;

    // Start is called before the first frame update
    void Start()
    {
        Goal = GameObject.Find("Goal");
    }

    // Update is called once per frame
    void Update()
    {
        // The goal block is created at runtime by StageGenerator, so the lookup is retried each
        // frame until it exists.
        if(Goal == null)
        {
            Goal = GameObject.Find("Goal");
            return;
        }
        if (Player.IsBuried)
        {
            Text.text = "";
            return;
        }
        // Cast truncates toward zero, e.g. 12.9 gives 12, and a player past the goal shows a
        // negative count.
        int r = (int)(Goal.transform.position.x - Player.transform.position.x);
        Text.text = $"のこり {r}m";
    }
}
