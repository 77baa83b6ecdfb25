/*
 * Shows a character sprite and two dark magenta background objects while the main menu is up, and
 * picks the animation from the selected profile's progress. UpdateState moves between Idle and
 * Activated as the menu manager's game state enters or leaves MainMenu. ChangeState applies the
 * visuals for the new state and then passes it to the base class through ChangeBaseState, which
 * subclasses can override.
 */
using UnityEngine;

public class VD_LogicBornMainMenu : VD_Logic {
	protected VD_GraphicsSpriteWithMultipleAtlas sprite;
	VD_ProfileManager profileManager;
	VD_MenuManager menuManager;
	VD_TextManager textManager;
	GameObject magenta1, magenta2;
	
	public override void Initialize() {
		// A child named "BornSprite" must exist. Its sprite receives Initialize via SendMessage,
		// which raises no error if nothing handles it.
		sprite = (transform.FindChild("BornSprite") as Transform).GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
		gameWorldManager = VD_GameWorldManager.Instance;
		menuManager = VD_MenuManager.Instance;
		textManager = VD_TextManager.Instance;
		profileManager = VD_ProfileManager.Instance;
		magenta1 = GameObject.Find("BackgroundMagentaDark1");
		magenta2 = GameObject.Find("BackgroundMagentaDark2");
		// base.Initialize runs last, after every manager and background object has been looked up.
		base.Initialize();
	}
	
	public override void Pause() {
		sprite.Pause();
		base.Pause();
	}
	public override void Unpause() {
		sprite.Unpause();
		base.Unpause();
	}
	
	public void Hide() {
		sprite.Disable();
	}
	
	protected virtual void SetAnimation(string animation, bool isLookingRight, bool reverseAnimation) {
		sprite.SetAnimation(animation, isLookingRight, reverseAnimation);
	}
		
	protected virtual void SetAnimation(string animation, bool isLookingRight) {
		SetAnimation (animation, isLookingRight, false);
	}
	
	/// <summary>
	/// Idle becomes Activated when the game state is MainMenu, and Activated falls back to Idle
	/// when it is not. Any other state is returned unchanged.
	/// </summary>
	protected override LogicState UpdateState() {
		switch(currentState) {
			case LogicState.Idle:
			if (menuManager.GetGameState() == GameState.MainMenu) {
				return LogicState.Activated;	
			}
			break;
			case LogicState.Activated:
			if (menuManager.GetGameState() != GameState.MainMenu) {
				return LogicState.Idle;	
			}
			break;
		}
		
		return currentState;
	}
	
	public override void UpdateLogic() {
		base.UpdateLogic();
	}
	
	/// <summary>
	/// The sprite shows only for a selected profile that is neither empty nor corrupted. The
	/// branches are tested in order: the Internet language with both events gives "IdleAwesome",
	/// the cleared-level event alone gives "Idle", StartedGame alone gives "IdleBabyBorn", and
	/// otherwise the sprite and backgrounds are hidden. For example, a profile that has started but
	/// has not cleared that level gets "IdleBabyBorn".
	/// </summary>
	protected override void ChangeState(LogicState newState) {
		switch(newState) {
			case LogicState.Idle: 
			sprite.Disable();
			magenta1.renderer.enabled = false;
			magenta2.renderer.enabled = false;
			break;
			
			case LogicState.Activated: 
			if (!profileManager.IsProfileEmpty(profileManager.GetSelectedProfileNumber()) && !profileManager.IsProfileCorrupted(profileManager.GetSelectedProfileNumber())) {
				if (textManager.GetSelectedLanguage() == Language.Internet && gameWorldManager.EventHappened(GameEvent.ClearedLevelWithBabyBornTransform) && gameWorldManager.EventHappened(GameEvent.StartedGame)) {
					sprite.Enable();
					SetAnimation("IdleAwesome", true);	
					magenta1.renderer.enabled = true;
					magenta2.renderer.enabled = true;
				}
				else if (gameWorldManager.EventHappened(GameEvent.ClearedLevelWithBabyBornTransform)) {
					sprite.Enable();
					SetAnimation("Idle", true);
					magenta1.renderer.enabled = true;
					magenta2.renderer.enabled = true;
				}
				else if (gameWorldManager.EventHappened(GameEvent.StartedGame)) {
					sprite.Enable();
					SetAnimation("IdleBabyBorn", true);
					magenta1.renderer.enabled = true;
					magenta2.renderer.enabled = true;
				}
				else {
					sprite.Disable();
					magenta1.renderer.enabled = false;
					magenta2.renderer.enabled = false;	
				}
			}
			else {
				sprite.Disable();
				magenta1.renderer.enabled = false;
				magenta2.renderer.enabled = false;	
			}
			break;
		}
		
		// The visuals are set before the state change reaches the base class.
		ChangeBaseState(newState);
	}
	
	protected virtual void ChangeBaseState(LogicState newState) {
		base.ChangeState(newState);
	}
}
