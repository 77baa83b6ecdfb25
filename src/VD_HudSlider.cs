/*
 * Movement slider for the TwoFingers HUD mode: a press on the left or right half starts moving
 * that way, dragging past changeDirectionEdge of the element's width the other way reverses the
 * direction, and releasing stops. Every frame the chosen direction goes to Move on the object
 * returned by gameWorldManager.GetBorn(), and the foil mesh is shown while the element is touched.
 * Initialize picks the tablet or phone meshes and, on tablets, scales the horizontal offsets by
 * iPadHudFactor and raises the vertical ones before the base layout runs.
 */
using UnityEngine;

public class VD_HudSlider : VD_HudHideByAlpha
{
	float displacement;

	MoveDirection direction;

	/// <summary>
	/// Relative x where the current direction started; displacement is measured from it, and each
	/// reversal moves this anchor to the finger's position.
	/// </summary>
	float displacementInitClickPositionX;
	MoveDirection lastMovingDirection;
	
	public Mesh foilMeshIphone;
	public Mesh normalMeshIphone;

	public Mesh foilMeshIpad;
	public Mesh normalMeshIpad;

	Mesh foilMesh;
	Mesh normalMesh;

	public Vector3 oneFingerLeftModePosition;
	public Vector3 oneFingerRightModePosition;
	public Vector3 twoFingerModePosition;

	bool isFoil;

	public float iPadPositionYDisplacement = 20f;

	//percentage of displacement to indicate move
	public float changeDirectionEdge = 0.3f;
	
	VD_GameWorldManager gameWorldManager;

	public static VD_HudSlider Instance;

	void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		lastMovingDirection	= MoveDirection.Left;

		gameWorldManager	= VD_GameWorldManager.Instance;
		hudManager			= VD_HudManager.Instance;

		VD_Device device = hudManager.GetDevice();
		if (device == VD_Device.IPad || device == VD_Device.AndroidTablet)
		{
			foilMesh = foilMeshIpad;
			normalMesh = normalMeshIpad;

			// These offsets are changed before base.Initialize so the base layout and click quad
			// are built from the tablet values.
			positionOffsetX *= hudManager.iPadHudFactor;

			clickQuadOffsetLeft *= hudManager.iPadHudFactor;
			clickQuadOffsetRight *= hudManager.iPadHudFactor;

			positionOffsetY += iPadPositionYDisplacement;

			clickQuadOffsetBottom += iPadPositionYDisplacement;						
		}
		else if (device == VD_Device.IPhone || device == VD_Device.Android)		
		{
			foilMesh = foilMeshIphone;
			normalMesh = normalMeshIphone;
		}

		GetComponent<MeshFilter>().sharedMesh = normalMesh;

		base.Initialize();

		SetFoil(false);
	}

	/// <summary>
	/// Left empty so that HUD mode changes do not reposition or alter this element.
	/// </summary>
	public override void SetHudMode(HudMode mode)
	{
	}

	public void SetNewDirectionInit(MoveDirection newDirection)
	{
		direction = newDirection;

		displacement = 0f;
		displacementInitClickPositionX	= relativeClickPosition.x;

		lastMovingDirection = direction;
	}
				
	public void SetFoil(bool foil)
	{
		if (foil)
		{
			if (isFoil == false)
			{
				GetComponent<MeshFilter>().sharedMesh = foilMesh;
				meshDimensions = CalculateMeshDimensions();	
				RecalculateHudQuad();					
			}
		}
		else
		{					
			if (isFoil == true)
			{
				GetComponent<MeshFilter>().sharedMesh = normalMesh;
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
		
		isFoil = foil;
	}

	public override void ApplyHudElementEffects()
	{
		if (isElementPressDown()) 
		{
			// Relative x below 0.5 means the left half of the element.
			if (relativeClickPosition.x < 0.5) 
			{
				SetNewDirectionInit(MoveDirection.Left);				
			}
			else 
			{
				SetNewDirectionInit(MoveDirection.Right);				
			}
		}
		else if (isElementActivated())
		{
			// Start minus current, so a positive value means the finger moved left. Example:
			// started Right at 0.7 with edge 0.3; at 0.35 the displacement is 0.35 > 0.3, so the
			// direction becomes Left and the anchor moves to 0.35.
			displacement = displacementInitClickPositionX - relativeClickPosition.x;
			
			if (lastMovingDirection == MoveDirection.Left)
			{
				if (displacement < -changeDirectionEdge) 
				{
					SetNewDirectionInit(MoveDirection.Right);
				}
				else
				{
					direction = MoveDirection.Left;
				}
			}
			else if (lastMovingDirection == MoveDirection.Right)
			{
				if (displacement > changeDirectionEdge)
				{
					SetNewDirectionInit(MoveDirection.Left);
				}
				else
				{
					direction = MoveDirection.Right;
				}
			}
		}
		else
		{
			// Stop is still passed to Move below, so lifting the finger halts movement on the same
			// frame.
			direction = MoveDirection.Stop;
		}

		SetFoil(isElementActivated());

		gameWorldManager.GetBorn().Move (direction);
	}
}
