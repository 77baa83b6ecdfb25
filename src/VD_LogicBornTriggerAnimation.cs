/*
 * When the trigger activates, it can restart a sprite animation once and play a named clip on each
 * listed Animation once, with a sound and a rumble. Reset returns every listed Animation to
 * "Idle", hides the sprite, and rearms both one-shot flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class VD_LogicBornTriggerAnimation : VD_LogicBornTrigger {
	public List<Animation> packeds;
	public string animationToPlay;
	bool activatedOneTime;
	
	public bool haveToActivateAPackedAnimation;
	public string animName;
	[NonSerialized]
	public bool animDone;
	VD_GraphicsSprite sprite;
	
	public float timeToRumbleDelay = 0.3f;
	public bool longRocks;
	/// <summary>
	/// This stays empty unless an audio component on the object supplies a clip name in Initialize.
	/// </summary>
	string soundToPlay = string.Empty;
	
	public bool ignorePositionForPlayingSound = true;
	public bool doRumble = true;
	
	public override void Initialize() {
		if (haveToActivateAPackedAnimation) {
			sprite = GetComponent(typeof(VD_GraphicsSprite)) as VD_GraphicsSprite;
		}
		
		VD_AudioComponent a = GetComponent<VD_AudioComponent>();
		if (a != null) {
			soundToPlay = a.clipName;
		}

		base.Initialize();
	}
	
	public override void OnActivated() {
		base.OnActivated();
		// sprite is fetched only when haveToActivateAPackedAnimation is set, so the same flag
		// guards its use here. Calling Disable and then Enable restarts the sprite before the new
		// animation is set.
		if (haveToActivateAPackedAnimation && animDone == false) {
			sprite.Disable();
			sprite.Enable();
			sprite.SetAnimation(animName);		
			gameWorldManager.PlayFx(soundToPlay, GetFxGameObject(), ignorePositionForPlayingSound);
			animDone = true;
		}
		
		for(int i = 0; i < packeds.Count; i++) {
			// activatedOneTime becomes true only at the last index, so a single pass plays every
			// clip. With 3 entries it stays false at i=0 and i=1 and turns true at i=2. The sound
			// plays at i=0, and the rumble fires only if PlayFx returned true and doRumble is set:
			// Fire starts immediately and Rocks (or Rocks2 when longRocks is set) follows after
			// timeToRumbleDelay.
			if (!activatedOneTime) {
				packeds[i].animation.Play(animationToPlay);
				activatedOneTime = (i == packeds.Count - 1);
				if (i == 0 && gameWorldManager.PlayFx(soundToPlay, GetFxGameObject(), ignorePositionForPlayingSound) && doRumble) {
					if (!longRocks) {
						gameWorldManager.ActivateRamble(RambleType.Fire, true, true, 0);
						gameWorldManager.ActivateRamble(RambleType.Rocks, true, true, timeToRumbleDelay);
					}
					else {
						gameWorldManager.ActivateRamble(RambleType.Fire, true, true, 0);
						gameWorldManager.ActivateRamble(RambleType.Rocks2, true, true, timeToRumbleDelay);
					}
				}
			}
		}
	}
	
	public override void OnDisactivated() {
		base.OnDisactivated();
	}
	
	public override void Reset() {
		if (haveToActivateAPackedAnimation) {
			sprite.Disable();
		}
		
		for(int i = 0; i < packeds.Count; i++) {
			packeds[i].animation.Play("Idle");
		}
		
		activatedOneTime = false;
		animDone = false;
		
		base.Reset();
	}
}
