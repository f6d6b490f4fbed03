/*
 * Moves this object toward a target plus an offset, easing its speed up toward maximumSpeed, and
 * once within lockDistance sticks exactly to the target each frame until the target changes.
 * Running in LateUpdate means it reads target positions after that frame's Update calls.
 */
using UnityEngine;

public class TargetTracker : BaseBehavior {

    //target
    public GameObject target;
    public Vector3 offset;
    private GameObject previousTarget;
    private bool lockedOn = false;

    //movement
    private float speed = 0;
    public float minimumSpeed = 1;
    public float maximumSpeed = 5;
    public float acceleration = 20;
    public float lockDistance = 0.25f;
    public float distanceToTarget
    {
        get
        {
            if (target == null)
            {
                // With no target the distance is the largest float, so CheckLock never locks on.
                return float.MaxValue;
            }
            else
            {
                Vector3 targetPos = target.transform.position + offset;
                return (targetPos - transform.position).magnitude;
            }
            
        }
    }

	// Use this for initialization
	void Start () {
        if (target != null)
        {
            SnapToTarget();
        }
	}
	
	// Update is called once per frame
	void LateUpdate () {
        CheckLock();
        if (lockedOn)
        {
            speed = 0;
            SnapToTarget();
        }
        else
        {
            // Speed eases up from zero after a lock ends: with acceleration 20 and a 0.02 s frame,
            // the factor 0.4 takes speed from 0 to 2 toward a maximum of 5, and MoveTowardsTarget
            // clamps it into minimumSpeed..maximumSpeed.
            speed = Mathf.Lerp(speed, maximumSpeed, acceleration * localDeltaTime);
            MoveTowardsTarget();
        }

        //prep for next run
        previousTarget = target;
	}

    private void CheckLock()
    {
        if (lockedOn)
        {
            // Any change of target, including to null, drops the lock; locking again waits for the
            // next frame.
            if (target != previousTarget)
            {
                lockedOn = false;
            }
        }
        else
        {
            if (!lockedOn && target != null)
            {
                if (distanceToTarget < lockDistance)
                {
                    lockedOn = true;
                }
            } 
        }

    }

    private void MoveTowardsTarget(){
        if (target != null)
        {
            Vector3 targetPos = target.transform.position + offset;
            transform.position = Vector3.Lerp(transform.position, targetPos, localDeltaTime * Mathf.Clamp(speed, minimumSpeed, maximumSpeed));
        }
    }

    private void SnapToTarget()
    {
        if (target != null)
        {
            Vector3 targetPos = target.transform.position + offset;
            transform.position = targetPos;
        }
    }
}
