/*
 * URLChecker downloads a newline-separated list of allowed URLs and reports whether a URL matches
 * an entry by domain or exactly, with a time limit on the download. VD_HudButtonKickstarter
 * creates a checker in Initialize, advances it from its own Update and takes the list's first line
 * as its link. On release it opens that link if it is an absolute http or https address.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class URLChecker
{
	private WWW www = null;
	private bool isLoadingURL = false;
	private string validURLlist;
	private List<string> validURLs;

	private bool filledUrls = false;

	private float elapsedTimeSinceInitialize = 0.0f;
	private float maxTimeout = 0.0f;
	private bool hasTimeouted = false;

	/// <summary>
	/// Starts the download at once and resets all state, so calling it again restarts the check. A
	/// maxTimeout of 0 or less turns the time limit off.
	/// </summary>
	public void Initialize(string aValidURLlist, float aMaxTimeout)
	{
		this.validURLlist = aValidURLlist;
		this.www = new WWW(validURLlist);
		isLoadingURL = true;
		this.validURLs = new List<string>();
		filledUrls = false;
		this.maxTimeout = aMaxTimeout;
		this.hasTimeouted = false;

		elapsedTimeSinceInitialize = 0.0f;
	}

	public string GetURLDomain(string fullURL)
	{
		string[] strings = fullURL.Split('/');
		string domain = String.Empty;
		for(int i = 0; i < 3 && i < strings.Length; ++i)
		{
			domain += strings[i] + "/";
		}

		return domain;
	}

	private string GetSourceName(string fullURL)
	{
		string[] strings = fullURL.Split('/');

		return strings[strings.Length - 1];
	}

	public bool IsValidURL(string url)
	{
		for(int i = 0; i < this.validURLs.Count; ++i)
		{
			if(GetURLDomain(url).CompareTo(GetURLDomain(this.validURLs[i])) == 0 || url.CompareTo(this.validURLs[i]) == 0)
			{
				return true;
			}	 
		}

		return false;
	}

	private bool HasTimeouted()
	{
		return hasTimeouted;
	}

	/// <summary>
	/// Must be called every frame. Frames longer than one second are not counted toward the
	/// timeout, and once the limit is reached the elapsed time stays at it.
	/// </summary>
	public void Update()
	{
		isLoadingURL = !this.www.isDone;
		if(isLoadingURL && maxTimeout > 0.0f && Time.deltaTime < 1.0f)
		{
			elapsedTimeSinceInitialize += Time.deltaTime;
			if(elapsedTimeSinceInitialize >= maxTimeout)
			{
				hasTimeouted = true;
				elapsedTimeSinceInitialize = maxTimeout;
			}
		}
	}

	/// <summary>
	/// Splits on '\n' only, so a '\r' stays in each entry. Text after the last newline is still
	/// added, even when empty.
	/// </summary>
	private void FillValidURLs()
	{
		if(this.www.isDone)
		{
			string text = this.www.text; 
			string objectString = String.Empty;
			filledUrls = true;
			for(int i = 0; i < text.Length; ++i)
			{
				if(text[i] == '\n')
				{
					this.validURLs.Add(objectString);
					objectString = String.Empty;
				}
				else
				{
					objectString += text[i];
				}
			}

			this.validURLs.Add(objectString);
		}
	}

	public bool IsLoadingValidURLs()
	{
		return isLoadingURL;
	}

	/// <summary>
	/// Gives an empty string while loading or when aIndex is past the list. The list is parsed
	/// once, on the first call after loading ends.
	/// </summary>
	public string GetURL(int aIndex)
	{
		if(IsLoadingValidURLs())
		{
			return String.Empty;
		}

		if(!filledUrls)
		{
			FillValidURLs();
		}

		if(this.validURLs != null && this.validURLs.Count > aIndex)
		{
			return this.validURLs[aIndex];
		}
		return String.Empty;
	}

	/// <summary>
	/// Returns true with a message on timeout, on an empty list or on a URL that matches no entry.
	/// While loading within the limit it returns false.
	/// </summary>
	public bool IsPirated(string aURLToSearch, out string error)
	{
		error = String.Empty;
		if(IsLoadingValidURLs() == true)
		{
			if(HasTimeouted() == true)
			{
				error = "Error: could not check valid URL, Timeout";
				return true;
			}
		}
		else
		{
			if(!filledUrls)
			{
				FillValidURLs();
			}

			if(this.validURLs.Count > 0)
			{
				if(!IsValidURL(aURLToSearch))
				{
					error = "Error: URL not allowed";
					return true;
				}
			}
			else
			{
				error = "Error: could not check valid URL";
				return true;
			}
		}

		return false;
	}
}

public class VD_HudButtonKickstarter : VD_HudElement
{
	private URLChecker mURLChecker;
	private string mURL;
	

	public override void Initialize ()
	{
		this.renderer.enabled = false;

		base.Initialize ();

		mURLChecker = new URLChecker();
		mURLChecker.Initialize("http://links.example/KickstarterURL", 10);
	}

	protected override void SetScale ()
	{
	
	}

	public override void OnAddedToHudManager()
	{
		this.renderer.enabled = true;
	}


	public override void OnRemovedFromHudManager ()
	{
		this.renderer.enabled = false;
	}

	/// <summary>
	/// For TopLeft with scale x 2, halfHudSize.x 5 and no offset, x moves by 1 - 5 = -4 from the
	/// camera. Center stays at the camera position.
	/// </summary>
	protected override void SetPosition ()
	{
		Vector3 position = transform.position;

		position = this.hudManager.GetHudCamera().transform.position;

		switch(alignment)
		{
		case HudAlignment.TopLeft:
			position.x += this.transform.localScale.x * 0.5f - this.hudManager.halfHudSize.x + positionOffsetX;
			position.y +=  - this.transform.localScale.y * 0.5f + this.hudManager.halfHudSize.y - positionOffsetY;
			break;
		case HudAlignment.TopRight:
			position.x +=  -this.transform.localScale.x * 0.5f + this.hudManager.halfHudSize.x - positionOffsetX;
			position.y +=  - this.transform.localScale.y * 0.5f + this.hudManager.halfHudSize.y - positionOffsetY;
			break;
		case HudAlignment.BottomLeft:
			position.x +=  this.transform.localScale.x * 0.5f - this.hudManager.halfHudSize.x + positionOffsetX;
			position.y +=   this.transform.localScale.y * 0.5f - this.hudManager.halfHudSize.y + positionOffsetY;
			break;
		case HudAlignment.BottomRight:
			position.x +=  -this.transform.localScale.x * 0.5f + this.hudManager.halfHudSize.x - positionOffsetX;
			position.y +=   this.transform.localScale.y * 0.5f - this.hudManager.halfHudSize.y + positionOffsetY;
			break;
		case HudAlignment.Center:
		{

		}
			break;
		default:
			break;
		}
		
		position.z = this.hudManager.hudZposition + zOrder;

		position += relativeElementPosition;

		// handle attach to screen
		position = AddAttachToScreenOffset( position );

		transform.position = position;
	}

	protected override void SetClickQuad()
	{
		Vector3 position = transform.position - this.hudManager.GetHudCamera().transform.position;
		position.z = this.hudManager.hudZposition + zOrder;
		
		position.x += this.hudManager.halfHudSize.x;
		position.y += this.hudManager.halfHudSize.y;
		
		// Size grows by left+right and top+bottom, and the centre moves by half their difference:
		// left 2 and right 0 make the quad 2 wider and move it by 1.
		position.x += clickQuadOffsetLeft * 0.5f;
		position.y += clickQuadOffsetTop * 0.5f;
		
		position.x -= clickQuadOffsetRight * 0.5f;
		position.y -= clickQuadOffsetBottom * 0.5f;

		quad = new VD_Quad( position,
		                   transform.localScale.x + clickQuadOffsetLeft + clickQuadOffsetRight,
		                   transform.localScale.y + clickQuadOffsetBottom + clickQuadOffsetTop ); 
	}


	public override void Show ()
	{
		this.renderer.enabled = true;

		base.Show ();
		
		
	}
	
	public override void Hide ()
	{
		this.renderer.enabled = false;

		base.Hide ();
	}

	public override void Update ()
	{
		base.Update ();

		mURLChecker.Update();

		// mURL stays empty until the download ends, then holds the list's first line.
		mURL = mURLChecker.GetURL(0);
	}

	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects ();

		if ( isElementPressUpAndFingerReleased() )
		{
			// Trimming removes any '\r' or spaces the split left on the line.
			if(mURL != String.Empty && IsWebURL(mURL))
			{
				Application.OpenURL(mURL.Trim());
			}
		}
	}

	private static bool IsWebURL(string aURL)
	{
		Uri uri;
		if(!Uri.TryCreate(aURL.Trim(), UriKind.Absolute, out uri))
		{
			return false;
		}
		return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
	}
}
