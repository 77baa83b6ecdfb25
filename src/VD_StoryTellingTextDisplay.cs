/*
 * Shows a localized story text on a TextMesh that fades in and out and plays its voice line.
 * SetText loads the text, either given directly or looked up by textID for the loaded level, and
 * wraps it. Show and Hide only set isHiding; UpdateState then moves between Idle, Show and Hide
 * while stepping the alpha currentA. Entering Show applies the current language's font and the
 * wrapped text. The voice plays once per showing, when alpha passes playSoundAlphaThresholdd.
 */
using UnityEngine;

public enum FontColor
{
	Black,
	White,
	Green,
	Red,
	Blue,
	Null
};

[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (TextMesh))]
[RequireComponent (typeof (MeshRenderer))]
public class VD_StoryTellingTextDisplay : VD_Logic 
{
	public FontColor color;
	public string textID;
	
	protected VD_Text text;
	protected string textToWrite;
	private TextMesh textMesh;
	private Material fontMaterialInstance;
	private int nextLetter;
	private float timeToNextLetter;
	
	public bool testThisWithoutTouchingTheCode;
	public int charsUntilReturn = 20;
	public float speedWriting = 0.2f;
	public float showSpeed = 1.0f;
	public float hideSpeed = 1.0f;
	public float textZ = -8.5f;
	public float playSoundAlphaThresholdd = 0.25f;
	
	private VD_TextManager textManager;
	private VD_AudioManager audioManager;
	
	private bool isHiding;
	private float currentA;
	private bool hasPlayedVoice;
	
	public override void Initialize()
	{
		textManager = VD_TextManager.Instance;
		audioManager = VD_AudioManager.Instance;
		
		textMesh = GetComponent(typeof(TextMesh)) as TextMesh;
		textMesh.transform.position = new Vector3(textMesh.transform.position.x, textMesh.transform.position.y, textZ);
		
		// Tints the renderer's material from the chosen FontColor. Null and any other value fall
		// back to white.
		switch(color)
		{
		case FontColor.Black:
			renderer.material.color = Color.black;
			break;
		case FontColor.White:
			renderer.material.color = Color.white;
			break;
		case FontColor.Green:
			renderer.material.color = Color.green;
			break;
		case FontColor.Red:
			renderer.material.color = Color.red;
			break;
		case FontColor.Blue:
			renderer.material.color = Color.blue;
			break;
		default:
			renderer.material.color = Color.white;
			break;
		}
		
		base.Initialize();
	}
	
	public void SetShowSpeed(float speed)
	{
		showSpeed = speed;
	}
	
	public void SetHideSpeed(float speed)
	{
		hideSpeed = speed;
	}
	
	/// <summary>
	/// hasPlayedVoice is cleared first. ForceHide then leaves the text invisible at alpha 0,
	/// whatever the initial state.
	/// </summary>
	public override void Reset ()
	{
		hasPlayedVoice = false;
		base.Reset();
		ForceHide();
	}
	
	public void SetText(VD_Text newText)
	{
		text = newText;
		if(text != null)
		{
			textToWrite = text.GetText();	
		}
		else
		{
			textToWrite = "ERROR";
		}
		PutReturn();
	}
	
	public void SetText()
	{
		text =  textManager.GetText(Application.loadedLevelName, textID) ;
		
		if(text != null)
		{
			textToWrite = text.GetText();
		}
		else
		{
			textToWrite = "ERROR";
		}
		PutReturn();
	}
	
	/// <summary>
	/// Wraps the text. Once at least charsUntilReturn characters follow the last line break, the
	/// next space gets a newline inserted after it, and existing newlines restart the count. With
	/// charsUntilReturn 5, "hello big world" becomes "hello \nbig world". Words are never split, so
	/// a long word stays on its line.
	/// </summary>
	private void PutReturn()
	{
		int last = 0;
		
		for(int i = 0; i < textToWrite.Length; i++)
		{
			if(last >= charsUntilReturn)
			{
				if(textToWrite[i].Equals(' '))
				{
					textToWrite = textToWrite.Insert(i + 1, "\n");
					// Skips the inserted newline so it is not counted.
					i++;
					last = 0;
				}
				else
				{
					last = textToWrite[i] == '\n' ? 0 : last + 1;
				}
			}
			else
			{
				if(textToWrite[i] == '\n')
				{
					last = 0;
				}
				else
				{
					last++;
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps the material's RGB and writes currentA as its alpha.
	/// </summary>
	private void UpdateAlpha()
	{		
		Color realColor = new Color(renderer.material.GetColor("_Color").r,
									renderer.material.GetColor("_Color").g,
									renderer.material.GetColor("_Color").b,
									currentA);
		
		renderer.material.SetColor("_Color", realColor);
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		// Idle starts a fade whenever the requested visibility and the current alpha disagree.
		case LogicState.Idle:
			if(isHiding && currentA != 0)
			{
				return LogicState.Hide;
			}
			if(!isHiding && currentA != 1)
			{
				return LogicState.Show;
			}
			break;
		case LogicState.Show:
			if(isHiding)
			{
				return LogicState.Hide;
			}
			
			currentA += Time.deltaTime * showSpeed;
			
			// With showSpeed 1 and a threshold of 0.25, the voice starts about 0.25 s into the
			// fade-in, and the text reaches Idle after about 1 s.
			if(currentA > playSoundAlphaThresholdd && !hasPlayedVoice)
			{
				PlayTextVoice();
				hasPlayedVoice = true;
			}
			
			if(currentA > 1)
			{
				currentA = 1;
				UpdateAlpha();
				return LogicState.Idle;
			}	
			
			UpdateAlpha();
			
			break;
		case LogicState.Hide:
			if(!isHiding)
			{
				return LogicState.Show;
			}
			
			currentA -= Time.deltaTime * hideSpeed;
			
			if(currentA < 0)
			{
				currentA = 0;
				UpdateAlpha();
				return LogicState.Idle;
			}
			
			UpdateAlpha();
			
			break;
		default:
			break;
		}
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState)
	{
		
		switch(newState)
		{
		case LogicState.Idle:
			// Clearing the flag on entering Idle or Hide lets the next fade-in play the voice
			// again.
			hasPlayedVoice = false;
			break;
		case LogicState.Show:
			ChangeToCurrentLanguageFont();
			textMesh.text = "HACK!" + textToWrite;
			textMesh.text = textToWrite;
			break;
		case LogicState.Hide:
			hasPlayedVoice = false;
			break;
		default:
			break;
		}
		
		base.ChangeState(newState);
	}
	
	/// <summary>
	/// Loads the selected language's font and size. The material instance kept from the previous
	/// call is destroyed before the new one is stored. Black uses dark grey with zero alpha, and
	/// UpdateAlpha then sets the alpha as the text fades.
	/// </summary>
	protected void ChangeToCurrentLanguageFont()
	{
		this.textMesh.font = textManager.GetSelectedLanguageFont();
		if(fontMaterialInstance != null)
		{
			Destroy(fontMaterialInstance);
		}
		textMesh.renderer.material = textMesh.font.material;
		fontMaterialInstance = textMesh.renderer.material;
		this.textMesh.characterSize = textManager.GetSelectedLanguageSizeFactor();
		
		switch(color)
		{
		case FontColor.Black:
			textMesh.renderer.material.color = new Color(0.2f,0.2f, 0.2f, 0.0f);
			break;
		case FontColor.White:
			textMesh.renderer.material.color = Color.white;
			break;
		case FontColor.Green:
			textMesh.renderer.material.color = Color.green;
			break;
		case FontColor.Red:
			textMesh.renderer.material.color = Color.red;
			break;
		case FontColor.Blue:
			textMesh.renderer.material.color = Color.blue;
			break;
		default:
			textMesh.renderer.material.color = Color.white;
			break;
		}
	}
	/// <summary>
	/// Does nothing when there is no text or the text has no voice clip. StopVoice and FadeOutVoice
	/// use the same checks.
	/// </summary>
	private void PlayTextVoice()
	{
		if(text != null)
		{
			VD_AudioComponent clip = text.GetVoice();
			if(clip != null)
			{
				audioManager.PlayVoice(clip.clipName, clip.gameObject);
			}
		}
	}
	public void StopVoice()
	{
		if(text != null)
		{
			VD_AudioComponent clip = text.GetVoice();
			if(clip != null)
			{
				audioManager.StopVoice(clip.clipName, clip.gameObject);
			}
		}
	}
	public void FadeOutVoice()
	{
		if(text != null)
		{
			VD_AudioComponent clip = text.GetVoice();
			if(clip != null)
			{
				audioManager.StopVoice(clip.clipName, clip.gameObject, true);
			}
		}
	}
	
	public void Show()
	{
		isHiding = false;
	}
	
	public void Hide()
	{
		isHiding = true;
	}
	
	/// <summary>
	/// Unlike ForceHide, this does not call UpdateAlpha, so the material keeps its alpha until
	/// UpdateAlpha next runs.
	/// </summary>
	public void ForceShow()
	{
		isHiding = false;
		currentA = 1;
	}

	
	public void ForceHide()
	{
		isHiding = true;
		currentA = 0;
		UpdateAlpha();
	}
}
