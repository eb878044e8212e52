/*
 * Patrols this object along waypoints built once in Start, each being the starting position plus
 * posOffset. ParamList and _posList share indices, so entry i supplies both the target and the
 * speed and pause for reaching it. After the last waypoint the index wraps to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MoveCtrl : MonoBehaviour
{
    [Serializable]
    public class Param
    {
        public float speed;
        public float stopTime;
        public Vector3 posOffset = Vector3.zero;
    }

    [SerializeField]
    List<Param> ParamList = new List<Param>();

    int _currentIndex;

    List<Vector3> _posList = new List<Vector3>();

    float _stopTimer;

    // Start is called before the first frame update
    void Start()
    {
        foreach (var p in ParamList)
        {
            _posList.Add(transform.position + p.posOffset);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(_posList.Count == 0)
        {
            return;
        }

        var param = ParamList[_currentIndex];
        var pos = _posList[_currentIndex];

        float speed = param.speed * Time.deltaTime;
        var v = pos - this.transform.position;

        if (v.magnitude < speed)
        {
            transform.position = pos;

            // 停止時間
            _stopTimer -= Time.deltaTime;
            // The arrival frame already counts down once, so a stopTime of 0 or less moves on in
            // the same frame the object arrives.
            if(_stopTimer <= 0)
            {
                // 目標更新
                ++_currentIndex;
                if (_posList.Count <= _currentIndex)
                {
                    _currentIndex = 0;
                }
            } 
        }
        else
        {
            // 移動先座標を計算する
            var dir = v.normalized;

            // The step length is speed times frame time, so travel per second does not depend on
            // frame rate.
            Vector3 movedPos = transform.position + dir * speed;

            // 移動さ
            transform.position = movedPos;

            // 停止時間
            _stopTimer = param.stopTime;
        }
    }
}
