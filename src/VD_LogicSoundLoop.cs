/*
 * Keeps a looping sound running on this object's fx object. Reset stops the clip and starts it
 * again, and each state update restarts it if it is not playing. The clip name comes from the
 * VD_AudioComponent that Initialize requires on the object.
 */
using UnityEngine;

public class VD_LogicSoundLoop : VD_Logic
{
    public bool ignorePosition;
	private string soundName;
	
	#region Initialization
	public override void Initialize()
	{
		base.Initialize();

		VD_AudioComponent audioPlayedWhenCreated = GetComponent<VD_AudioComponent>();
		soundName = audioPlayedWhenCreated.clipName;
	}
	
	public override void Reset ()
	{
        gameWorldManager.StopFx(soundName, GetFxGameObject(), ignorePosition);

        gameWorldManager.PlayFx(soundName, GetFxGameObject(), ignorePosition, true);
		
		base.Reset ();
	}
	
	private void PlaySound()
	{
        if (!gameWorldManager.IsFxPlaying(soundName, GetFxGameObject()))
            gameWorldManager.PlayFx(soundName, GetFxGameObject(), ignorePosition, true);
	}

    protected override LogicState UpdateState()
    {
		PlaySound();
        return base.UpdateState();
    }
	#endregion
}
