using UnityEngine;

public class FlexibleTime : BaseBehavior {
    
    //
    //  this class solves the problem of controlling the passage of time in a stopwatch style way
    //  without touching the core Unity Time methods.
    //  
    //  allows the buildup of chained time effects.
    //
    //  best paired with a rigidbody or physics object.
    //  in Update use: this.transform.Translate( velocity * local.deltaTime );
    //  in FixedUpdate use: rigidBody.velocity( velocity * local.fixedDeltaTime );

    private FlexibleTime parentTime;
    public float localTimeScale;
    private float storedEffectiveTimeScale;
    private float storedDeltaTime;
    private float storedFixedDeltaTime;

    public float effectiveTimeScale {
        get { return storedEffectiveTimeScale; }
    }

    public float localDeltaTime {
        get { return storedDeltaTime; }
    }

    public float localFixedDeltaTime {
        get { return storedFixedDeltaTime; }
    }

    void Awake()
    {
        //precache the parent chrono for fast iteration
        if (transform.parent != null)
        {
            parentTime = transform.parent.GetComponent<FlexibleTime>();
        }
    }

	// Update is called once per frame
	void Update () {
        //recalculate
        storedEffectiveTimeScale = localTimeScale * appLogic.masterFlexibleTimeScale;
        if (parentTime != null)
        {
            storedEffectiveTimeScale *= parentTime.effectiveTimeScale;
        }
        storedDeltaTime = Time.deltaTime * storedEffectiveTimeScale;
        storedFixedDeltaTime = Time.fixedDeltaTime * storedEffectiveTimeScale;
    }
}
