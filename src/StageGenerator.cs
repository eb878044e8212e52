/*
 * Builds the level once at Start: the start block at the origin, then BlockCount blocks picked at
 * random from StageBlocks, then the goal block. Each block is placed at the summed Width of all
 * blocks before it.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageGenerator : MonoBehaviour
{
    [SerializeField]
    int BlockCount = 1;
    [SerializeField]
    List<GameObject> StageBlocks;
    [SerializeField]
    GameObject StartStageBlock;
    [SerializeField]
    GameObject GoalStageBlock;
    [SerializeField]
    float y = 0;

    // Start is called before the first frame update
    void Start()
    {
        // スタートブロック生成
        var tmp = GameObject.Instantiate(StartStageBlock);
        tmp.transform.position = Vector3.zero;

        int width = tmp.GetComponent<StageBlock>().Width;
        float totalWidth = width;
        for(int i = 0; i < BlockCount; ++i)
        {
            var block = StageBlocks[Random.Range(0, StageBlocks.Count)];
            var obj = GameObject.Instantiate(block);
            // For example, a start Width of 10 and picked widths 8 and 12 put the blocks at x 10
            // and 18 and the goal at 30.
            obj.transform.position = new Vector3(totalWidth, 0, 0);

            width = obj.GetComponent<StageBlock>().Width;
            totalWidth += width;
        }

        // ゴールブロック生成
        tmp = GameObject.Instantiate(GoalStageBlock);
        tmp.transform.position = new Vector3(totalWidth, 0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
