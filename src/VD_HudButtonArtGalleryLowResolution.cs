/*
 * Drives the art gallery in one of two views: a low-resolution image of the current page and slot,
 * shown with paging buttons and six image entries registered in the HUD manager, or a
 * high-resolution view drawn by the high-resolution singleton. NextPage and PreviousPage swap the
 * six page entries, rewire directional navigation between entries, paging buttons and the back
 * button, and pick the first unlocked slot. SetMesh switches between the views and HideHighRes
 * returns to the low one. Init needs the references cached in Initialize, and Reset clears the
 * flag so Init runs again.
 */
using UnityEngine;


public class VD_HudButtonArtGalleryLowResolution : VD_HudButton
{
	/// <summary>
	/// This is the number of gallery pages, so page indexes run 0 to 8, matching GalleryPage0 to
	/// GalleryPage8 and the fixed 0 and 8 checks below.
	/// </summary>
	private const int mMaxPages = 9;
	
	public static VD_HudButtonArtGalleryLowResolution Instance;
	
	/// <summary>
	/// One gallery entry: the mesh drawn in the low view, the mesh handed to the high-resolution
	/// element, and the material both are drawn with.
	/// </summary>
	[System.Serializable]
	public class TArtImage
	{
		public Mesh LowResImage;
		public Mesh HighResImage;
		public Material Atlas;
		
		public TArtImage(Mesh aLowRes, Mesh aHighRes, Material aAtlas) 
		{
			LowResImage = aLowRes;
			HighResImage = aHighRes;
			Atlas = aAtlas;
		}
	}
	
	/// <summary>
	/// Entries per page, indexed by slot. SetMesh reads GalleryPageN[slot] for page N, so each
	/// array must be long enough for any slot passed in.
	/// </summary>
	public TArtImage[] GalleryPage0;
	public TArtImage[] GalleryPage1;
	public TArtImage[] GalleryPage2;
	public TArtImage[] GalleryPage3;
	public TArtImage[] GalleryPage4;
	public TArtImage[] GalleryPage5;
	public TArtImage[] GalleryPage6;
	public TArtImage[] GalleryPage7;
	public TArtImage[] GalleryPage8;
	
	/// <summary>
	/// Page and slot of the image being shown. SetMesh and SetLockedMesh overwrite both, and entry
	/// names are built from them as Page{page}Image{slot}.
	/// </summary>
	int mCurrentPage;
	int mCurrentSlot;
	
	VD_HudManager mHudmanager;
	VD_HudButtonArtGalleryHighResolution mHighHudElement;
	VD_HudElement mPreviousPage;
	VD_HudElement mNextPage;
	
	/// <summary>
	/// Placeholder shown after Reset and for an entry whose GetLockedImage is true.
	/// </summary>
	public Material lockedAtlas;
	public Mesh lockedMesh;
	
	/// <summary>
	/// Guards Init so its setup runs once until Reset clears it.
	/// </summary>
	bool mInit = false;
	
	VD_HudArtGallerySelectorPages mSelectorPages;
	/// <summary>
	/// Name of the paging button last focused. AddPageHudElements uses it as the fallback focus
	/// when no entry on a page is unlocked and the single-button cases do not apply.
	/// </summary>
	string mLastChangePageButton;
	
	void Awake()
	{
		Instance = this;
	}
	
	public override void Initialize()
	{
		base.Initialize ();
		mHudmanager = VD_HudManager.Instance;
		// Registers this low-resolution element with the HUD manager from the start.
		mHudmanager.AddHudElement("ImageLow");
		mHighHudElement = VD_HudButtonArtGalleryHighResolution.Instance;
		// NextPage, PreviousPage and Init all depend on these singleton references, so the
		// matching Awake calls must have run before this.
		mSelectorPages = VD_HudArtGallerySelectorPages.Instance;
		
	}
	
    public override void Reset()
    {
		base.Reset ();
		mInit = false;
		
		renderer.material = lockedAtlas;
		meshFilter.sharedMesh = lockedMesh;
			
		// The quad is recomputed only when a material is present, because Unity objects convert to
		// false when missing.
		if(renderer.material)
		{
			meshDimensions = CalculateMeshDimensions();
        	RecalculateHudQuad();
		}
		
		// Resets the fallback focus to the previous-page button name.
		SetLastChangePageButton("PreviousPageButton");
    }
	
	/// <summary>
	/// Sets page 0 and slot 0, registers that page's entries with focus on its first unlocked
	/// entry, lights the page 0 indicator and shows slot 0 in the low view. Repeated calls do
	/// nothing until Reset.
	/// </summary>
	public void Init()
	{
		if(!mInit)
		{
			mCurrentPage = 0;
			mCurrentSlot = 0;
			
			mPreviousPage = null;
			if(mHudmanager.HasHudElement("PreviousPageButton"))
			{
				mPreviousPage = mHudmanager.GetHudElement("PreviousPageButton");
			}
			
			mNextPage = null;
        	if(mHudmanager.HasHudElement("NextPageButton"))
			{
				mNextPage = mHudmanager.GetHudElement("NextPageButton");
			}
			
			AddPageHudElements(mCurrentPage, true);
			mSelectorPages.HasChangedPage(mCurrentPage);
			
			SetMesh(mCurrentPage, mCurrentSlot, true);
			mInit = true;
		}
	}

    public override void SetTouched(bool touched)
    {

    }

    public override void SetSelected(bool selected)
    {

    }

    public override void ApplyHudElementEffects()
    {
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) 
		{
			// Releasing a finger on the low image calls SetMesh(..., false) to open the high view,
			// after first calling RemoveEventToClear on the entry if its GetLockedImage is false.
			// For a locked entry, SetMesh falls back to SetLockedMesh and the low view stays.
			if(!((VD_HudTextArtGallery) (mHudmanager.GetHudElement("Page" + mCurrentPage + "Image" + mCurrentSlot)).GetComponent<VD_HudTextArtGallery>()).GetLockedImage())
			{
				((VD_HudTextArtGallery) (mHudmanager.GetHudElement("Page" + mCurrentPage + "Image" + mCurrentSlot)).GetComponent<VD_HudTextArtGallery>()).RemoveEventToClear();
			}
			PlaySound();
			SetMesh(mCurrentPage, mCurrentSlot, false);
		}
    }
	
	/// <summary>
	/// Returns the first slot from 0 to 5 whose entry reports IsLocked false, or 0 when all six are
	/// locked. For example, with slots 0 and 1 locked and slot 2 open, it returns 2.
	/// </summary>
	private int GetCurrentSlot(int page)
	{
		string imageHudElementString = "Page" + page;
		bool foundFocusedElement = false;
		for(int i = 0; i <= 5 && !foundFocusedElement; i++)
		{
			if(!((VD_HudTextArtGallery) (mHudmanager.GetHudElement(imageHudElementString + "Image" + i.ToString())).GetComponent<VD_HudTextArtGallery>()).IsLocked())
			{
				foundFocusedElement = true;
				return i;
			}
			
		}
		return 0;
	}
	
	public void NextPage()
	{
		mCurrentSlot = 0;
		// The old page's entries are removed before the index changes, because the entry names are
		// built from the page number passed in.
		RemovePageHudElements(mCurrentPage);
		// Wraps past the last page: from 3 this gives 4, and from 8 it gives 0.
		mCurrentPage = (mCurrentPage + 1) % mMaxPages;
		// Runs while the old page's paging buttons are still registered, so the branches below
		// replace the focus it chooses and patch the links.
		AddPageHudElements(mCurrentPage, true);		
		if(mCurrentPage == 8)
		{
			// On page 8 the next button left over from page 7 is removed, focus moves to the
			// previous button, and the previous button and the back button are linked to each
			// other.
			hudManager.RemoveHudElement("NextPageButton");
			mHudmanager.SetFocus("PreviousPageButton");
			mHudmanager.GetHudElement("PreviousPageButton").mRightHudElement = mHudmanager.GetHudElement("ExtrasBackToMainMenu");
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mLeftHudElement =mHudmanager.GetHudElement("PreviousPageButton");
		}
		else if (mCurrentPage == 0)
		{
			// Reached when wrapping from page 8: page 0 has no previous page, so that button is
			// removed and the next button loses its left link.
			hudManager.RemoveHudElement("PreviousPageButton");
			mHudmanager.SetFocus("NextPageButton");
			mHudmanager.GetHudElement("NextPageButton").mLeftHudElement = null;
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mLeftHudElement = mHudmanager.GetHudElement("NextPageButton");
			
			
		}
		else
		{
			// On middle pages focus stays on the next button, and the previous, next and back
			// buttons are linked in a row.
			mHudmanager.SetFocus("NextPageButton");
			mHudmanager.GetHudElement("PreviousPageButton").mRightHudElement = mHudmanager.GetHudElement("NextPageButton");
			mHudmanager.GetHudElement("NextPageButton").mLeftHudElement = mHudmanager.GetHudElement("PreviousPageButton");
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mLeftHudElement = mHudmanager.GetHudElement("NextPageButton");
		}
		// The slot is chosen only after the new page's entries are registered, because
		// GetCurrentSlot looks them up by name.
		mCurrentSlot = GetCurrentSlot(mCurrentPage);
		mSelectorPages.HasChangedPage(mCurrentPage);
		// Shows the chosen slot in the low view. When the entry is not locked, this also
		// re-registers the paging buttons that suit the new page.
		SetMesh(mCurrentPage, mCurrentSlot, true);
	}
	
	public void PreviousPage()
	{
		mCurrentSlot = 0;
		RemovePageHudElements(mCurrentPage);
		// From page 3 this gives 2. C# % keeps the sign, so from page 0 it would give -1; this
		// relies on the previous button being removed on page 0.
		mCurrentPage = (mCurrentPage - 1) % mMaxPages;
		AddPageHudElements(mCurrentPage, true);
		mCurrentSlot = GetCurrentSlot(mCurrentPage);
		if(mCurrentPage == 0)
		{
			// On page 0 the previous button, still registered from page 1, is removed and focus
			// moves to the next button.
			hudManager.RemoveHudElement("PreviousPageButton");
			mHudmanager.SetFocus("NextPageButton");
			mHudmanager.GetHudElement("NextPageButton").mLeftHudElement = null;
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mLeftHudElement = mHudmanager.GetHudElement("NextPageButton");
		}
		else
		{
			// Other pages keep focus on the previous button and link the previous, next and back
			// buttons in a row.
			mHudmanager.SetFocus("PreviousPageButton");
			mHudmanager.GetHudElement("PreviousPageButton").mRightHudElement = mHudmanager.GetHudElement("NextPageButton");
			mHudmanager.GetHudElement("NextPageButton").mLeftHudElement = mHudmanager.GetHudElement("PreviousPageButton");
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mLeftHudElement = mHudmanager.GetHudElement("NextPageButton");
		}
		mSelectorPages.HasChangedPage(mCurrentPage);
		SetMesh(mCurrentPage, mCurrentSlot, true);
	}
	
	/// <summary>
	/// Leaves the high view. It removes the black overlay that SetMesh added, re-registers the back
	/// button and the current page's entries with focus on the current slot, then calls SetMesh to
	/// re-add the low-view elements and remove ImageHigh and ImageHighBack.
	/// </summary>
	public void HideHighRes()
	{
		hudManager.RemoveHudElement("BlackQuad");
		
		mHudmanager.AddHudElement("ExtrasBackToMainMenu");
		
		AddPageHudElements(mCurrentPage, false);
		
		SetMesh(mCurrentPage, mCurrentSlot, true);
	}
	
	public bool IsLowResSame(int aPage, int aSlot)
	{
		// True when the given page and slot are the ones currently shown.
		return (aPage == mCurrentPage && aSlot == mCurrentSlot);
	}
	
	/// <summary>
	/// Shows the locked placeholder for the given page and slot in the low view and removes the
	/// high-view elements. The paging buttons are left as they are.
	/// </summary>
	public void SetLockedMesh(int aPage, int aSlot)
	{
		mCurrentPage = aPage;
		mCurrentSlot = aSlot;
		
		mHudmanager.AddHudElement("ImageLow");
		mHudmanager.RemoveHudElement("ImageHighBack");
		mHudmanager.RemoveHudElement("ImageHigh");
		
		renderer.material = lockedAtlas;
		meshFilter.sharedMesh = lockedMesh;
			
		if(renderer.material)
		{
			meshDimensions = CalculateMeshDimensions();
        	RecalculateHudQuad();
		}
	}
	
	/// <summary>
	/// Unregisters the low-view, high-view and paging elements plus the current page's six entries;
	/// BlackQuad is not among them.
	/// </summary>
	public void RemoveAllHudElements()
	{		
		mHudmanager.RemoveHudElement("ImageLow");
		mHudmanager.RemoveHudElement("PreviousPageButton");
		mHudmanager.RemoveHudElement("NextPageButton");
		mHudmanager.RemoveHudElement("ExtrasBackToMainMenu");
		mHudmanager.RemoveHudElement("ExtrasLabel");
		mHudmanager.RemoveHudElement("ImageHighBack");
		mHudmanager.RemoveHudElement("ImageHigh");
		RemovePageHudElements(mCurrentPage);
	}
	
	/// <summary>
	/// Called from a paging button's OnFocus with its object name.
	/// </summary>
	public void SetLastChangePageButton(string lastChangePageButton)
	{
		mLastChangePageButton = lastChangePageButton;
	}
	
	public string GetLastChangePageButton()
	{
		return mLastChangePageButton;
	}
	
	/// <summary>
	/// Stores page and slot first. If the entry's GetLockedImage is false, it registers the
	/// elements for the requested view and assigns images from GalleryPageN[slot]; otherwise it
	/// shows the locked placeholder. Pages outside 0 to 8 match no case, so the meshes stay
	/// unchanged.
	/// </summary>
	public void SetMesh(int aPage, int aSlot, bool aLowRes)
	{
		mCurrentPage = aPage;
		mCurrentSlot = aSlot;
		
		if(!((VD_HudTextArtGallery) (mHudmanager.GetHudElement("Page" + aPage + "Image" + aSlot)).GetComponent<VD_HudTextArtGallery>()).GetLockedImage())
		{
			if(aLowRes)
			{
				mHudmanager.AddHudElement("ImageLow");
				// Paging buttons are added only where a neighbouring page exists: none before page
				// 0 and none after page 8.
				if(aPage != 0)
				{
					mHudmanager.AddHudElement("PreviousPageButton");
				}
				if(aPage != 8)
				{
					mHudmanager.AddHudElement("NextPageButton");
				}
				mHudmanager.AddHudElement("ExtrasBackToMainMenu");
				mHudmanager.AddHudElement("ExtrasLabel");
				
				mHudmanager.RemoveHudElement("ImageHighBack");
				mHudmanager.RemoveHudElement("ImageHigh");
			}
			else
			{
				// High view: the low-view elements and the page's six entries are removed, and
				// ImageHigh takes focus so that releasing a finger on it leads back through
				// HideHighRes.
				mHudmanager.RemoveHudElement("ImageLow");
				mHudmanager.RemoveHudElement("PreviousPageButton");
				mHudmanager.RemoveHudElement("NextPageButton");
				mHudmanager.RemoveHudElement("ExtrasBackToMainMenu");
				mHudmanager.RemoveHudElement("ExtrasLabel");
				RemovePageHudElements(mCurrentPage);
				
				mHudmanager.AddHudElement("ImageHighBack");
				mHudmanager.AddHudElement("ImageHigh");
				mHudmanager.SetFocus("ImageHigh");
				
				// BlackQuad is forced visible here and removed again by HideHighRes.
				mHudmanager.AddHudElement("BlackQuad");
				((VD_HudBackgroundTexture)mHudmanager.GetHudElement("BlackQuad").GetComponent<VD_HudBackgroundTexture>()).ForceShow();
			}
			
			// In the low view this element's own material and mesh change. In the high view the
			// entry's atlas and high mesh go to the high-resolution element instead. For example,
			// page 2 slot 3 reads GalleryPage2[3].
			switch(mCurrentPage)
			{
			case 0:
				if(aLowRes)
				{
					renderer.material = GalleryPage0[mCurrentSlot].Atlas;
					meshFilter.sharedMesh = GalleryPage0[mCurrentSlot].LowResImage;
				}
				else
				{
					mHighHudElement.SetMesh(GalleryPage0[mCurrentSlot].Atlas, GalleryPage0[mCurrentSlot].HighResImage);
				}
				break;
			case 1:
				if(aLowRes)
				{
					renderer.material = GalleryPage1[mCurrentSlot].Atlas;
					meshFilter.sharedMesh = GalleryPage1[mCurrentSlot].LowResImage;
				}
				else
				{
					mHighHudElement.SetMesh(GalleryPage1[mCurrentSlot].Atlas, GalleryPage1[mCurrentSlot].HighResImage);
				}
				break;
			case 2:
				if(aLowRes)
				{
					renderer.material = GalleryPage2[mCurrentSlot].Atlas;
					meshFilter.sharedMesh = GalleryPage2[mCurrentSlot].LowResImage;
				}
				else
				{
					mHighHudElement.SetMesh(GalleryPage2[mCurrentSlot].Atlas, GalleryPage2[mCurrentSlot].HighResImage);
				}
				break;
			case 3:
				if(aLowRes)
				{
					renderer.material = GalleryPage3[mCurrentSlot].Atlas;
					meshFilter.sharedMesh = GalleryPage3[mCurrentSlot].LowResImage;
				}
				else
				{
					mHighHudElement.SetMesh(GalleryPage3[mCurrentSlot].Atlas, GalleryPage3[mCurrentSlot].HighResImage);
				}
				break;
			case 4:
				if(aLowRes)
				{
					renderer.material = GalleryPage4[mCurrentSlot].Atlas;
					meshFilter.sharedMesh = GalleryPage4[mCurrentSlot].LowResImage;
				}
				else
				{
					mHighHudElement.SetMesh(GalleryPage4[mCurrentSlot].Atlas, GalleryPage4[mCurrentSlot].HighResImage);
				}
				break;
			case 5:
				if(aLowRes)
				{
					renderer.material = GalleryPage5[mCurrentSlot].Atlas;
					meshFilter.sharedMesh = GalleryPage5[mCurrentSlot].LowResImage;
				}
				else
				{
					mHighHudElement.SetMesh(GalleryPage5[mCurrentSlot].Atlas, GalleryPage5[mCurrentSlot].HighResImage);
				}
				break;
			case 6:
				if(aLowRes)
				{
					renderer.material = GalleryPage6[mCurrentSlot].Atlas;
					meshFilter.sharedMesh = GalleryPage6[mCurrentSlot].LowResImage;
				}
				else
				{
					mHighHudElement.SetMesh(GalleryPage6[mCurrentSlot].Atlas, GalleryPage6[mCurrentSlot].HighResImage);
				}
				break;
			case 7:
				if(aLowRes)
				{
					renderer.material = GalleryPage7[mCurrentSlot].Atlas;
					meshFilter.sharedMesh = GalleryPage7[mCurrentSlot].LowResImage;
				}
				else
				{
					mHighHudElement.SetMesh(GalleryPage7[mCurrentSlot].Atlas, GalleryPage7[mCurrentSlot].HighResImage);
				}
				break;
			case 8:
	 			if(aLowRes)
				{
					renderer.material = GalleryPage8[mCurrentSlot].Atlas;
					meshFilter.sharedMesh = GalleryPage8[mCurrentSlot].LowResImage;
				}
				else
				{
					mHighHudElement.SetMesh(GalleryPage8[mCurrentSlot].Atlas, GalleryPage8[mCurrentSlot].HighResImage);
				}
				break;
			}
			
			// Recomputes this element's quad from its current mesh, whichever view was requested.
			if(renderer.material)
			{
				meshDimensions = CalculateMeshDimensions();
	        	RecalculateHudQuad();
			}
		}
		else
		{
			// A locked entry shows the placeholder whichever view was requested.
			SetLockedMesh(mCurrentPage, mCurrentSlot);
		}
	}
	
	/// <summary>
	/// Returns the name of the first entry from slot 0 to 5 whose IsLocked is false, such as
	/// Page4Image2, or an empty string when all six are locked. It follows the same scan as
	/// GetCurrentSlot.
	/// </summary>
	public string FindFirstFocusedElement(int page)
	{
		string imageHudElementString = "Page" + page;
		bool foundFocusedElement = false;
		for(int i = 0; i <= 5 && !foundFocusedElement; i++)
		{
			if(!((VD_HudTextArtGallery) (mHudmanager.GetHudElement(imageHudElementString + "Image" + i.ToString())).GetComponent<VD_HudTextArtGallery>()).IsLocked())
			{
				return (imageHudElementString + "Image" + i.ToString());
			}
			
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Registers the paging buttons that suit the page and its six entries, chooses focus, then
	/// wires directional links. Button presence is read back from the HUD manager, so buttons left
	/// over from the previous page count as present.
	/// </summary>
	private void AddPageHudElements(int aPage, bool resetFocus)
	{
		string imageHudElementString = "Page" + aPage;

		if(aPage != 0)
		{
			mHudmanager.AddHudElement("PreviousPageButton");
		}
		if(aPage != 8)
		{
			mHudmanager.AddHudElement("NextPageButton");
		}
		mHudmanager.AddHudElement(imageHudElementString + "Image0");
		((VD_HudTextArtGallery) (mHudmanager.GetHudElement(imageHudElementString + "Image0")).GetComponent<VD_HudTextArtGallery>()).SetUnviewed();
		mHudmanager.AddHudElement(imageHudElementString + "Image1");
		mHudmanager.AddHudElement(imageHudElementString + "Image2");
		mHudmanager.AddHudElement(imageHudElementString + "Image3");
		mHudmanager.AddHudElement(imageHudElementString + "Image4");
		mHudmanager.AddHudElement(imageHudElementString + "Image5");
		// With resetFocus, the first unlocked entry gets focus. If none is unlocked, focus goes to
		// the next button when it is the only one, to the previous button when it is the only one,
		// and otherwise to the last focused paging button.
		if(resetFocus)
		{
			string focusedElement = FindFirstFocusedElement(aPage);
			if(focusedElement != string.Empty)
			{
				mHudmanager.SetFocus(focusedElement);
			}
			else if(!mHudmanager.HasHudElement("PreviousPageButton") && mHudmanager.HasHudElement("NextPageButton"))
			{
				mHudmanager.SetFocus("NextPageButton");
			}
			else if(mHudmanager.HasHudElement("PreviousPageButton") && !mHudmanager.HasHudElement("NextPageButton"))
			{
				mHudmanager.SetFocus("PreviousPageButton");
			}
			else
			{
				mHudmanager.SetFocus(mLastChangePageButton);	
			}		
		}
		else
		{
			// Without resetFocus, focus uses mCurrentPage and mCurrentSlot; HideHighRes passes
			// mCurrentPage as aPage.
			mHudmanager.SetFocus("Page" + mCurrentPage + "Image" + mCurrentSlot);
		}
		
		mPreviousPage = null;
		if(mHudmanager.HasHudElement("PreviousPageButton"))
		{
			mPreviousPage = mHudmanager.GetHudElement("PreviousPageButton");
		}
		
		mNextPage = null;
    	if(mHudmanager.HasHudElement("NextPageButton"))
		{
			mNextPage = mHudmanager.GetHudElement("NextPageButton");
		}
		
		if(mPreviousPage != null)
		{
			// Image5, the last entry, links down to a paging button, and both buttons link up to
			// it.
			mPreviousPage.mUpHudElement = mHudmanager.GetHudElement(imageHudElementString + "Image5");
			mPreviousPage.mLeftHudElement = mHudmanager.GetHudElement(imageHudElementString + "Image5");
			mHudmanager.GetHudElement(imageHudElementString + "Image5").mDownHudElement = mPreviousPage;
		}
		
		if(mNextPage != null)
		{
			mNextPage.mUpHudElement = mHudmanager.GetHudElement(imageHudElementString + "Image5");
		}
		
		// With only the next button (page 0), every entry links right to it. Otherwise every entry
		// links right to the previous button, which is null when neither button is registered.
		if(mPreviousPage == null && mNextPage != null)
		{	
			mNextPage.mLeftHudElement = mHudmanager.GetHudElement(imageHudElementString + "Image5");
			mHudmanager.GetHudElement(imageHudElementString + "Image0").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image1").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image2").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image3").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image4").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image5").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image5").mDownHudElement = mNextPage;
		}
		else
		{
			if(mNextPage != null)
			{
				mNextPage.mLeftHudElement = mPreviousPage;
			}
			mHudmanager.GetHudElement(imageHudElementString + "Image0").mRightHudElement = mPreviousPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image1").mRightHudElement = mPreviousPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image2").mRightHudElement = mPreviousPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image3").mRightHudElement = mPreviousPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image4").mRightHudElement = mPreviousPage;
			mHudmanager.GetHudElement(imageHudElementString + "Image5").mRightHudElement = mPreviousPage;
		}
		
		// With only the previous button (page 8), it links right to the back button, and the back
		// button links left and up to it. With both buttons, previous links right to next and the
		// back button links to next. With only next, the back button's links stay as they were.
		if(mPreviousPage != null && mNextPage == null)
		{
			mPreviousPage.mRightHudElement = mHudmanager.GetHudElement("ExtrasBackToMainMenu");
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mLeftHudElement = mPreviousPage;
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mUpHudElement = mPreviousPage;
		}
		else if(mPreviousPage != null)
		{
			mPreviousPage.mRightHudElement = mNextPage;
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mLeftHudElement = mNextPage;
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mUpHudElement = mNextPage;
		}
	}
	
	/// <summary>
	/// Unregisters the six entries Page{aPage}Image0 to Page{aPage}Image5.
	/// </summary>
	private void RemovePageHudElements(int aPage)
	{
		string imageHudElementString = "Page" + aPage;
		
		mHudmanager.RemoveHudElement(imageHudElementString + "Image0");
		mHudmanager.RemoveHudElement(imageHudElementString + "Image1");
		mHudmanager.RemoveHudElement(imageHudElementString + "Image2");
		mHudmanager.RemoveHudElement(imageHudElementString + "Image3");
		mHudmanager.RemoveHudElement(imageHudElementString + "Image4");
		mHudmanager.RemoveHudElement(imageHudElementString + "Image5");
	}
}
