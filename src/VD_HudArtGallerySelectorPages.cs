/*
 * Keeps one page indicator lit: HasChangedPage activates each selector whose mPage equals the
 * given page and deactivates every other one.
 */
using UnityEngine;

public class VD_HudArtGallerySelectorPages : MonoBehaviour
{
	public static VD_HudArtGallerySelectorPages Instance;
	public VD_HudArtGalleryPageSelector[] mPages;	
	
	void Awake()
	{
		Instance = this;
	}
	
	public void HasChangedPage(int aPage)
	{
		for(int i = 0; i < mPages.Length; i++)
		{
			if(mPages[i].mPage == aPage)
			{
				mPages[i].Activate ();	
			}
			else
			{
				mPages[i].Disactivate ();
			}
		}
	}
}
