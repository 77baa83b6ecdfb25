/*
 * Offsets the object from its starting position by device tilt on every LateUpdate. An
 * accelerometer axis is copied into currentScroll only when it differs from the stored value by
 * more than the input manager's threshold, which filters small jitter. MoveScroll maps the y
 * reading onto x and the x reading onto y, scaled by a depth factor and per-axis move factors.
 */
using UnityEngine;

public class VD_LogicScrollWithAccelerometer : VD_Logic {
	
	private VD_InputManager inputManager;
	private Vector3 currentScroll;
	private Vector3 initPos;
	
	

    public override void Initialize()
    {
		inputManager = VD_InputManager.Instance;
        initPos = transform.position;
		base.Initialize();
    }

    public override void Reset()
    {
        currentScroll = Vector2.zero;
        base.Reset();
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
		Vector3 acelerometerImput = inputManager.GetLastAccelerometerInput();
		if (Mathf.Abs(currentScroll.x - acelerometerImput.x) > inputManager.minDisplacementForScrollWithAccelerometer)
			currentScroll = new Vector3(acelerometerImput.x, currentScroll.y, currentScroll.z);  
		if (Mathf.Abs(currentScroll.y - acelerometerImput.y) > inputManager.minDisplacementForScrollWithAccelerometer)
			currentScroll = new Vector3(currentScroll.x, acelerometerImput.y, currentScroll.z);  
		if (Mathf.Abs(currentScroll.z - acelerometerImput.z) > inputManager.minDisplacementForScrollWithAccelerometer)
			currentScroll = new Vector3(currentScroll.x, currentScroll.y, acelerometerImput.z);  
        MoveScroll();
    }
	
	private void SetInitDisplacement()
	{
		initPos = transform.position;
	}

    private void MoveScroll()
    {
		float zfactor = GetZFactor();
        // Depth stays at the initial z; only x and y move around initPos.
        transform.position = new Vector3(currentScroll.y * zfactor * inputManager.scrollWithAccelerometerMoveFactorX + initPos.x,currentScroll.x * zfactor  * inputManager.scrollWithAccelerometerMoveFactorY + initPos.y, initPos.z );
    }
	
	private float GetZFactor()
	{
		// A depth factor of scrollWithAccelerometerZFactor / initPos.z makes larger z move less,
		// e.g. factor 10 gives 2 at z 5 and 0.5 at z 20; z 0 gives 0, so the object stays still.
		if(initPos.z == 0)
			return 0.0f;
		return 1.0f/initPos.z * inputManager.scrollWithAccelerometerZFactor;
	}
}
