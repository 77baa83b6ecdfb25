using UnityEngine;

public class VD_HudTextArtGallery : VD_HudText
{
	private VD_HudButtonArtGalleryLowResolution mArtGalleryImages;
	public int Page;															//En que pagina se encuentra
	public int ElementInPage;													//Elemento en concreto
	public UnlockedArtGallery ExtrasEventToUnlock;								//Evento al que esta asociada esta imagen para su desbloqueo
	public ExtrasUnviewedArtGalleryEvents UnviewedArtGalleryEventToClear;		//Evento al que esta asociada esta imagen para eliminar el icono de nueva
	private GameObject mNewContent;
	
	public Color isLockedColor = new Color(0.21875f,0.21875f,0.21875f,1.0f);										//Color si esta bloqueada
	
	private VD_GameWorldManager mWorldManager;									//Para acceder a los eventos que desbloquean una galeria
	
	private bool mLocked;														//Para diferenciar si esta bloqueado o no
	
	private bool hasUnviewed;													//Para que, en caso de visualizarse el icono de "nueva" desaparezca al ir a otra pagina y dejar esta imagen 
																				//sin marcar y esta vuelva a aparecer cuando se regrese a esta pagina
	
	// Use this for initialization
	public override void Initialize ()
	{
		base.Initialize ();
		
		mArtGalleryImages = VD_HudButtonArtGalleryLowResolution.Instance;
		mWorldManager = VD_GameWorldManager.Instance;
		mNewContent = transform.FindChild("NewContent").gameObject;
		
		hasUnviewed = false;
	}
	
	public bool IsLocked()
	{
		return mLocked;
	}
	
	public override void Reset ()
	{
		base.Reset ();
		isTouchable = !mLocked;
	}
	
	public override void OnFocus ()
	{
		if(!mLocked)
			base.OnFocus ();
		else
		{
			if (hudManager.GetKeyboardPressed(false))
			{
				switch(hudManager.GetLastDirectionMove())
				{
				case THudDirections.Left:
					if(mUpHudElement!=null)
						hudManager.MoveFocus(THudDirections.Up);
					else
					{
						string lName = mArtGalleryImages.FindFirstFocusedElement(Page);
						if(lName.CompareTo(string.Empty) != 0)
							hudManager.SetFocus(lName);
						else
							hudManager.SetFocus(mArtGalleryImages.GetLastChangePageButton());
					}
					break;
					
				case THudDirections.Up:
					if((mUpHudElement!=null))
						hudManager.MoveFocus(THudDirections.Up);
					else
					{
						string mName = mArtGalleryImages.FindFirstFocusedElement(Page);
						if(mName.CompareTo(string.Empty) != 0)
							hudManager.SetFocus(mName);
						else
							hudManager.SetFocus(mArtGalleryImages.GetLastChangePageButton());
					}
					break;
					
				default:
					hudManager.MoveFocus(hudManager.GetLastDirectionMove());
					break;
				}
			}
		}
	}
	
	public override void SetSelected (bool selected)
	{
		if(!mLocked)
			base.SetSelected (selected);
		
		if(selected)
		{
			mWorldManager.RemoveUnviewedArtGalleryHappened(UnviewedArtGalleryEventToClear);
			mNewContent.renderer.enabled = false;
			hasUnviewed = true;
			
			if(!mLocked)
				mArtGalleryImages.SetMesh(Page,ElementInPage,true);
			else
				mArtGalleryImages.SetLockedMesh(Page,ElementInPage);
		}
	}
	
	public void SetUnviewed()
	{
		if(!mLocked)
		{
			mWorldManager.RemoveUnviewedArtGalleryHappened(UnviewedArtGalleryEventToClear);
			hasUnviewed = true;
			mNewContent.renderer.enabled = false;
		}
	}
	
	public override void SetTouched (bool touched)
	{
		if(!mLocked)
			base.SetTouched (touched);
	}
	
	protected override void ChangeToCurrentLanguageFont ()
	{
		base.ChangeToCurrentLanguageFont ();
		if(mLocked)
			textMesh.renderer.material.color = isLockedColor;
	}
	
	public override void OnAddedToHudManager ()
	{
		base.OnAddedToHudManager ();
		
	    if(!mWorldManager.UnlockedArtGalleryHappened(ExtrasEventToUnlock))
		{	
			mLocked=true;
			mNewContent.renderer.enabled = false;
			textID = "unlocked_artgallery";
			textMesh.renderer.material.color = isLockedColor;
		}
		else
		{
			mLocked=false;
			textID = "Page"+Page+"Image"+ElementInPage;
			
			//Set up the new text
			if(mWorldManager.UnviewedArtGalleryHappened(UnviewedArtGalleryEventToClear) && !hasUnviewed)
				mNewContent.renderer.enabled  = true;
			else
				mNewContent.renderer.enabled = false;
		}
	}
	
	public override void OnRemovedFromHudManager ()
	{
		base.OnRemovedFromHudManager ();
		
		mNewContent.renderer.enabled = false;
	}
	
	public override void ApplyHudElementEffects ()
	{
		if(!mLocked)
			base.ApplyHudElementEffects ();
		
		if (isElementPressUpAndFingerReleased())
		{
			if(!mLocked)
			{
				hasUnviewed = true;
				mNewContent.renderer.enabled = false;
				mWorldManager.RemoveUnviewedArtGalleryHappened(UnviewedArtGalleryEventToClear);
				mArtGalleryImages.SetMesh(Page,ElementInPage,false);
			}
			else
				mArtGalleryImages.SetLockedMesh(Page,ElementInPage);
		}
		else if (isElementActivated())
		{
			if(!mLocked)
			{
				hasUnviewed = true;
				mNewContent.renderer.enabled = false;
				mWorldManager.RemoveUnviewedArtGalleryHappened(UnviewedArtGalleryEventToClear);
				mArtGalleryImages.SetMesh(Page,ElementInPage,true);
			}
		}
	}
	
	public bool GetLockedImage()
	{
		return mLocked;
	}
	
	public void RemoveEventToClear()
	{
		mWorldManager.RemoveUnviewedArtGalleryHappened(UnviewedArtGalleryEventToClear);
	}
}
