/*
 * When the inherited trigger activates, records an easter egg on the next LateUpdate. Each
 * configured art-gallery unlock is reported to the world manager. The unviewed-gallery events are
 * added only if at least one of those calls returned true. The easter egg achievement is set in
 * either case.
 */
using UnityEngine;

public class VD_LogicUnlockEasterEgg : VD_LogicBornTrigger
{
	public bool hasBeenActivated;
	public UnlockedArtGallery [] extrasUnlockedEventstoAddWhenLevelIsCleared;
	public ExtrasUnviewedArtGalleryEvents[] extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared;

    public override void Initialize()
    {
        base.Initialize();
        hasBeenActivated = false;
    }

    public override void Reset()
    {
		hasBeenActivated = false;
        base.Reset();
    }

    public override void OnActivated()
    {
        // Only raises the flag; the saving work runs afterwards in LateUpdate.
        DoUnlock();
    }

    private void DoUnlock()
    {
		hasBeenActivated = true;
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
		if (hasBeenActivated)
		{
			hasBeenActivated = false; // para que desencadane una unica vez
			
			/* Guardar cosas del easter egg */
			bool newUnlockedArtGalleryHappened = false;
	        for (int j = 0; j < extrasUnlockedEventstoAddWhenLevelIsCleared.Length; j++)
			{
	            if (gameWorldManager.SetUnlockedArtGalleryHappened(extrasUnlockedEventstoAddWhenLevelIsCleared[j]))
					newUnlockedArtGalleryHappened = true;
        	}
			
	        if (newUnlockedArtGalleryHappened)
	        {
    	        for (int k = 0; k < extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared.Length; k++)
        	    {
            	    gameWorldManager.SetUnviewedArtGallery(extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared[k]);
	            }
			}
			/* Fin de Guardar cosas del easter egg */
			
			Achievements achivement = Achievements.EASTER_EGG;
            // Set on every activation, whether or not a new gallery unlock happened.
            gameWorldManager.SetAchievement(achivement);
		}
	}
}
