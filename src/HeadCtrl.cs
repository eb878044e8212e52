/*
 * Sets how far the hinge joints under this object may swing, based on the parent player's state
 * read each frame: ±30 degrees while running, ±50 in the air and ±5 otherwise. On a hook death it
 * makes every child rigidbody kinematic instead. The checks run in that priority, so a player who
 * is running while airborne gets ±30.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeadCtrl : MonoBehaviour
{
    List<HingeJoint2D> _hingeJointList = new List<HingeJoint2D>();
    List<Rigidbody2D> _rigidBodyList = new List<Rigidbody2D>();

    PlayerMovement _playerMovement;

    public void HookDead()
    {
        foreach(var body in _rigidBodyList)
        {
            body.isKinematic = true;
        }
    }

    public void Stop()
    {
        foreach (var j in _hingeJointList)
        {
            // JointAngleLimits2D構造体上書き確認（敵わく）
            JointAngleLimits2D limits = j.limits;
            // JointAngleLimits2D is a struct, so the edited copy must be written back through the
            // limits property, or the joint keeps its old range.
            limits.min = -5;
            limits.max = 5;
            j.limits = limits;
        }
    }

    public void Move()
    {
        foreach(var j in _hingeJointList)
        {
            // JointAngleLimits2D構造体上書き確認（敵わく）
            JointAngleLimits2D limits = j.limits;
            limits.min = -30;
            limits.max = 30;
            j.limits = limits;
        }
    }

    public void Jump()
    {
        foreach (var j in _hingeJointList)
        {
            // JointAngleLimits2D構造体上書き確認（敵わく）
            JointAngleLimits2D limits = j.limits;
            limits.min = -50;
            limits.max = 50;
            j.limits = limits;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        _playerMovement = GetComponentInParent<PlayerMovement>();

        // GetComponentsInChildren also returns components on this object itself. Both lists stay
        // empty until Start runs.
        _rigidBodyList = new List<Rigidbody2D>(GetComponentsInChildren<Rigidbody2D>());

        _hingeJointList = new List<HingeJoint2D>(GetComponentsInChildren<HingeJoint2D>());
    }

    // Update is called once per frame
    void Update()
    {
        if(_playerMovement == null)
        {
            return;
        }

        if(_playerMovement.IsHookDead)
        {
            HookDead();
        }
        else if (_playerMovement.IsRunning)
        {
            Move();
        }
        else if(_playerMovement.IsInAir)
        {
            Jump();
        }
        else
        {
            // ないとき
            Stop();
        }
    }
}
