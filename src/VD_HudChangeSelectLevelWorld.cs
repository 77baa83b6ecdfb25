/*
 * A menu button that slides the level-select background to the centre, left or right when
 * released. When keyboard navigation lands on it, or tries to move focus past it, in the matching
 * direction, it clicks itself. That makes arrow keys page through worlds. AllLockedWorld reports,
 * in demo builds, whether no demo level belongs to this button's world.
 */
using UnityEngine;

public class VD_HudChangeSelectLevelWorld : VD_HudMenuButton
{
	/// <summary>
	/// Receives the move calls; its current direction gates the sideways moves.
	/// </summary>
	public VD_HudMenuBackgroundController menuBackgroundController;
	public BackgroundMoveDirection moveDirection;
	public bool force;
	public int levelNumber;
	
	private VD_GameWorldManager gameWorldManager;
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	//  This method has to be called at the begining of the game.
	public override void Initialize ()
	{
		gameWorldManager = VD_GameWorldManager.Instance;
		base.Initialize ();
	}
	
	/// <summary>
	/// Runs the base selection first. Then, if the selection came from a keyboard press whose last
	/// direction matches this button's side, it clicks at once.
	/// </summary>
	public override void SetSelected (bool selected)
	{
		base.SetSelected(selected);
		
		if(selected == true && hudManager.GetKeyboardPressed(true) == true)
		{
			if(moveDirection == BackgroundMoveDirection.ToLeftLevel && hudManager.GetLastDirectionMove() == THudDirections.Left)
			{
				DoClick(2);
			}
			if(moveDirection == BackgroundMoveDirection.ToRightLevel && hudManager.GetLastDirectionMove() == THudDirections.Right)
			{
				DoClick(2);
			}
		}
	}
	
	/// <summary>
	/// Same keyboard rule as SetSelected, applied when focus is already on this button and the
	/// player presses again.
	/// </summary>
	public override void OnTryToMoveFocus ()
	{
		base.OnTryToMoveFocus();
		if(isSelected == true && hudManager.GetKeyboardPressed(true) == true)
		{
			if(moveDirection == BackgroundMoveDirection.ToLeftLevel && hudManager.GetLastDirectionMove() == THudDirections.Left)
			{
				DoClick(2);
			}
			if(moveDirection == BackgroundMoveDirection.ToRightLevel && hudManager.GetLastDirectionMove() == THudDirections.Right)
			{
				DoClick(2);
			}
		}
	}

	/// <summary>
	/// Applies the hud element effects.
	/// </summary>
	//  This method is called in DoSpecialEffects and implements concrete effects on the element.
	public override void ApplyHudElementEffects()
	{
		if(isElementPressUpAndFingerReleased() == true)
		{
			switch(moveDirection)
			{
			case BackgroundMoveDirection.ToCenter:
				menuBackgroundController.MoveToCenter(force, TransitionInfo.Complete, menuBackgroundController.CalculateTransitionTimeToReturnToCenter());
				break;
			case BackgroundMoveDirection.ToLeftLevel:
				// Sideways moves start only from the centre, so a second press while already moved
				// does nothing.
				if(menuBackgroundController.GetBackgroundMoveDirection() == BackgroundMoveDirection.ToCenter)
				{
					menuBackgroundController.MoveToLeft(force, menuBackgroundController.defaultTransitionTime);
				}
				break;
			case BackgroundMoveDirection.ToRightLevel:
				if(menuBackgroundController.GetBackgroundMoveDirection() == BackgroundMoveDirection.ToCenter)
				{
					menuBackgroundController.MoveToRight(force, menuBackgroundController.defaultTransitionTime);
				}
				break;
			default: break;
			}
		}
	}

	/// <summary>
	/// Outside the demo this always returns false. In the demo, levelNumber picks a world by
	/// hundreds, and a demo level in that world returns false. Example: levelNumber 305 checks for
	/// entries where value/100 == 3, so 312 would return false. levelNumber 100 or below skips
	/// every loop and returns true.
	/// </summary>
	private bool AllLockedWorld ()
	{
		if(!gameWorldManager.isDemo)
			return false;
		
		if(levelNumber > 500)
		{
			for(int i=0; i<gameWorldManager.demoLevels.Length; i++)
			{
				if(gameWorldManager.demoLevels[i]/100 == 5)
					return false;
			}
		}else if(levelNumber > 400)
		{
			for(int i=0; i<gameWorldManager.demoLevels.Length; i++)
			{
				if(gameWorldManager.demoLevels[i]/100 == 4)
					return false;
			}
		}else if(levelNumber > 300)
		{
			for(int i=0; i<gameWorldManager.demoLevels.Length; i++)
			{
				if(gameWorldManager.demoLevels[i]/100 == 3)
					return false;
			}
		}else if(levelNumber > 200)
		{
			for(int i=0; i<gameWorldManager.demoLevels.Length; i++)
			{
				if(gameWorldManager.demoLevels[i]/100 == 2)
					return false;
			}
		}else if(levelNumber > 100)
		{
			for(int i=0; i<gameWorldManager.demoLevels.Length; i++)
			{
				if(gameWorldManager.demoLevels[i]/100 == 1)
					return false;
			}
		}
		return true;
	}
}
