using UnityEngine;


///---------------------------------------------------------------------------------------
/// <summary>
/// Delete Profile button.
/// Activates/Disactivates the delete mode.
/// </summary>
//---------------------------------------------------------------------------------------- 
public class VD_HudButtonDeleteProfile : VD_HudButton 
{
	//---------------------- Public Atributes --------------------//
	public static VD_HudButtonDeleteProfile Instance;
	public Mesh selectedMeshB;
	//---------------------- Atributes --------------------//
	private bool deleteModeActivated;//is delete mode activated or not
	private VD_HudText selectProfileTitle;//delete profile text for the delete mode

	//---------------------- Public Methods --------------------//	
	void Awake()
	{
		Instance = this;
	}
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Initialize the button
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void Initialize()
	{
		selectProfileTitle = GameObject.Find("SelectProfileTitle").GetComponent(typeof(VD_HudText)) as VD_HudText;

		base.Initialize();
	}

	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Called when added to the HUD menu.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager ();
		hudManager.AddHudElement("SelectProfileTitle");//adds the HUD text for the delete mode title
		SetDeleteModeActivated(false);
	}

	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Called when removed from the HUD menu.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void OnRemovedFromHudManager()
	{
		base.OnRemovedFromHudManager ();
		hudManager.RemoveHudElement("SelectProfileTitle");//removes the HUD Text for the delete mode title
	}
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Determine if delete mode is activated or not.
	/// </summary>
	/// <returns>
	/// <c>true</c> if delete mode is activated, else <c>false</c>.
	/// </returns>
	//---------------------------------------------------------------------------------------- 
	public bool IsDeleteModeActivated()
	{
		return deleteModeActivated;
	}
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Sets the delete mode to activated or not.
	/// </summary>
	/// <param name='activated'>
	/// The new state of the delete mode (activated or not)
	/// </param>
	//---------------------------------------------------------------------------------------- 
	public void SetDeleteModeActivated(bool activated)
	{
		deleteModeActivated = activated;//sets the new state of the mode
		SetTouched(activated);//sets the touched state (this button visible state)
		if(activated)//if the delete mode is activated then shows the delete profile text
		{
			selectProfileTitle.textID = "deleteprofile";
		}
		else
		{
			selectProfileTitle.textID = "selectprofile";
		}
		selectProfileTitle.UpdateText();
	}
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Sets the touched state of this element.
	/// Normally when an element is selected or touched this state changes its mesh and color.
	/// </summary>
	/// <param name='touched'>
	/// The touched state
	/// </param>
	//---------------------------------------------------------------------------------------- 
	public override void SetTouched(bool touched)
	{
		//apply the pressed or touched mesh and behavior
		if(touched)
		{
			if(!isTouched)
			{
				meshFilter.sharedMesh = touchedMesh;
				if(touchedMesh != null)
				{
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		//if it was pressed down reset the mesh for selected or normal, depending of the selection state
		else 
		{		
			if(isTouched)
			{
				if(isSelected)
				{
					if(deleteModeActivated)
					{
						meshFilter.sharedMesh = selectedMeshB;
					}
					else
					{
						meshFilter.sharedMesh = selectedMesh;
					}
				}
				else
				{
					meshFilter.sharedMesh = normalMesh;
				}
				if(meshFilter.sharedMesh != null)
				{
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}			
		}
		isTouched=touched;
	}

	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Sets the selected state of this element.
	/// Normally when an element is selected or touched this state changes its mesh and color.
	/// </summary>
	/// <param name='selected'>
	/// The selected state
	/// </param>
	//---------------------------------------------------------------------------------------- 
	public override void SetSelected(bool selected)
	{
		if(!isTouched)
		{
			if(selected)
			{
				if(!isSelected)
				{
					meshFilter.sharedMesh = selectedMesh;
					if(meshFilter.sharedMesh != null)
					{
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}
			}
			else
			{
				if(isSelected)
				{
					meshFilter.sharedMesh = normalMesh;
					if(meshFilter.sharedMesh != null)
					{
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}	
				}
			}
		}
		else
		{
			if(isSelected)
			{
				if(deleteModeActivated)
				{
					meshFilter.sharedMesh = selectedMeshB;
				}
			}
			else
			{
				if(deleteModeActivated)
				{
					meshFilter.sharedMesh = touchedMesh;
				}
			}
			if(meshFilter.sharedMesh != null)
			{
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
		isSelected = selected;
	}
	
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// This element effects.
	/// Activates/Disactivates the delete mode.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void ApplyHudElementEffects()
	{
		if(isElementPressUpAndFingerReleased())//toggle between delete and normal mode whern pressed
		{
			SetDeleteModeActivated(!deleteModeActivated);
		}
		else if(!deleteModeActivated)//change visual state only if the delete mode is not activated
		{
			if(isElementPressDown())//set touched if pressed
			{
				SetTouched(true);
			}
			if(isElementPressUp())//reset touched state if relased
			{
				SetTouched(false);
			}
		}
		if(isElementPressDown())//play sound if pressed
		{
			PlaySound();
		}
	}
}
