/*
 * Manages localisation: the selected language, that language's font resources, and text packs
 * parsed from an XML resource. Awake publishes the instance. Initialize reads
 * VD_GameWorldManager.Instance, creates the pack dictionary, loads the default language's font
 * resources and selects that language; LoadTextPack and the getters depend on that state. Each
 * loaded pack is a VD_TextPack keyed by its ID. Changing language reloads fonts when the language
 * differs, then swaps every pack's voices from the old language to the new one. The voice folder
 * and prefix helpers shape the prefab names that VD_TextPack builds.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

public class VD_TextManager : VD_Manager {

	// instance
	public static VD_TextManager Instance;
	
	// public vars
	public Language defaultLanguage;
	
	// private vars
	private Language selectedLanguage;
	private VD_GameWorldManager gameWorldManager;
	/// <summary>
	/// Loaded packs keyed by pack ID; LoadTextPack fills it and the unload methods empty it.
	/// </summary>
	private Dictionary<string, VD_TextPack>	textPacks;
	/// <summary>
	/// Gate for selecting the Internet language; Initialize resets it to false.
	/// </summary>
	private bool hasUnlockedInternetLanguage;
	/// <summary>
	/// Font component kept from the last loaded font prefab; the font getters read it directly and
	/// throw if nothing has been loaded.
	/// </summary>
	private VD_FontResources currentFontResources;
	/// <summary>
	/// Loaded prefab asset, kept so it can be unloaded when another language's fonts replace it.
	/// </summary>
	private UnityEngine.Object fontResourcesPrefab;
	
	// container size
	public float fontSizeFactorEnglish   = 1.0f;
	/// <summary>
	/// Per-language multipliers returned by GetLanguageSizeFactor; by default only Russian differs,
	/// at 3.
	/// </summary>
	public float fontSizeFactorSpanish   = 1.0f;
	public float fontSizeFactorFrench    = 1.0f;
	public float fontSizeFactorItalian   = 1.0f;
	public float fontSizeFactorGerman    = 1.0f;
	public float fontSizeFactorCatalan   = 1.0f;
	public float fontSizeFactorRussian   = 3.0f;
	public float fontSizeFactorInternet  = 1.0f;
	public float fontSizeFactorPolish    = 1.0f;
	public float fontSizeFactorKorean    = 1.0f;
	public float fontSizeFactorJapanese  = 1.0f;
	public float fontSizeFactorChinese   = 1.0f;
	public float fontSizeFactorGalician  = 1.0f;


	
	//--------------------------------------------------
	// METHODS
	//--------------------------------------------------
	
	private void Awake () {
	    // The instance is published here, but the text and font methods still need Initialize to
	    // have run.
	    Instance = this;
	}
	
    public override void Initialize () {
		
		base.Initialize();
		
		gameWorldManager = VD_GameWorldManager.Instance;
		
        // The Japanese build forces Japanese as the default, whatever the inspector holds.
        if (gameWorldManager.isJapaneseVersion) {
	        // override default language
		    defaultLanguage = Language.Japanese;
        }

			
		// prepare container
		textPacks = new Dictionary<string, VD_TextPack>();
        // The Internet language starts locked on every Initialize.
        SetHasUnlockedInternetLanguage(false);
		
		// set default language
		LoadLanguageResources(defaultLanguage);
		// Fonts were loaded on the line above; this call loads the default language's voices into
		// any existing packs, and reloads fonts only if selectedLanguage held a different value.
		SetSelectedLanguage(defaultLanguage);
		
	}
	
	// set text mesh strings
	public void CloneTextMeshes(TextMesh textMeshOriginal, ref TextMesh textMeshCopy){
		
		// Copies text, material, font, sizes and local position and scale from the original to the
		// copy; after the material assignment, the copy uses the original's material.
		textMeshCopy.text = string.Empty;
		textMeshCopy.text = textMeshOriginal.text;
		textMeshCopy.renderer.material.color = textMeshOriginal.renderer.material.color;
		textMeshCopy.renderer.material = textMeshOriginal.renderer.material;
		textMeshCopy.font = textMeshOriginal.font;
		textMeshCopy.fontSize = textMeshOriginal.fontSize;
		textMeshCopy.characterSize = textMeshOriginal.characterSize;
		textMeshCopy.transform.localScale = textMeshOriginal.transform.localScale;
		textMeshCopy.transform.localPosition = textMeshOriginal.transform.localPosition;
	}
	
	/// <summary>
	/// Languages without a case fall back to the English factor.
	/// </summary>
	public float GetLanguageSizeFactor(Language language) {
		// switch factors
		switch(language) {
		case Language.Catalan: return fontSizeFactorCatalan;
		case Language.English: return fontSizeFactorEnglish;
		case Language.French: return fontSizeFactorFrench;
		case Language.German: return fontSizeFactorGerman;
		case Language.Internet: return fontSizeFactorInternet;
		case Language.Italian: return fontSizeFactorItalian;
		case Language.Russian: return fontSizeFactorRussian;
		case Language.Spanish: return fontSizeFactorSpanish;
		case Language.Polish: return fontSizeFactorPolish;
		case Language.Korean: return fontSizeFactorKorean;
		case Language.Japanese: return fontSizeFactorJapanese;
		case Language.Chinese: return fontSizeFactorChinese;
		case Language.Galician: return fontSizeFactorGalician;
		default: return fontSizeFactorEnglish;
		}
	}
	
	public float GetSelectedLanguageSizeFactor () {
		return GetLanguageSizeFactor(selectedLanguage);
	}
	
	/// <summary>
	/// Russian, Polish, Korean, Japanese and Chinese have their own font prefabs; every other
	/// language uses the standard one.
	/// </summary>
	private string GetFontResourcesPrefabName (Language language) {
		
		// return proper prefab name
		switch(language) {
		
		// latin languages
		case Language.Catalan: return "FontResourcesStandard";
		case Language.English: return "FontResourcesStandard";
		case Language.French: return "FontResourcesStandard";
		case Language.German: return "FontResourcesStandard";
		case Language.Internet: return "FontResourcesStandard";
		case Language.Italian: return "FontResourcesStandard";
		case Language.Russian: return "FontResourcesRussian";
		case Language.Spanish: return "FontResourcesStandard";
		case Language.Polish: return "FontResourcesPolish";
		case Language.Korean: return "FontResourcesKorean";
		case Language.Japanese: return "FontResourcesJapanese";
		case Language.Chinese: return "FontResourcesChinese";
		case Language.Galician: return "FontResourcesStandard";
		default: return "FontResourcesStandard";
		}
	}

	
	// language resources = font for now, maybe something else
	private void LoadLanguageResources (Language language) {
		
		// destroy old resources
		if (currentFontResources != null) {
			// Releases the previous font component and its prefab asset before the next language's
			// fonts are loaded.
			DestroyImmediate(currentFontResources);
			Resources.UnloadAsset(fontResourcesPrefab);
		}
		// Runs on every load, the first one included: unreferenced assets are unloaded and a
		// garbage collection is forced.
		Resources.UnloadUnusedAssets();
    	System.GC.Collect();

		// find new one
		fontResourcesPrefab = Resources.Load(GetFontResourcesPrefabName(language));
		// Falls back to the standard prefab when Resources holds no prefab for the language.
		if (fontResourcesPrefab == null) fontResourcesPrefab = Resources.Load("FontResourcesStandard");
		
		// instantiate
		UnityEngine.Object instantiatedPrefab = Instantiate(fontResourcesPrefab, Vector3.zero, Quaternion.identity);
		// The prefab root must be a GameObject carrying VD_FontResources; the cast throws for any
		// other object type.
		GameObject fontGameObject = (GameObject) instantiatedPrefab;
		currentFontResources = fontGameObject.GetComponent<VD_FontResources>();
		
		DestroyImmediate(instantiatedPrefab);
		DontDestroyOnLoad(currentFontResources);
	}



	
	//--------------------------------------------------
	// GET/SET
	//--------------------------------------------------

    public void SetSelectedLanguage(Language language){
	    // Internet can be selected only once it is unlocked or while debugging; otherwise the call
	    // returns and nothing changes.
	    if (language == Language.Internet && !hasUnlockedInternetLanguage && !gameWorldManager.debugging) return;
        // Each selection of an unlocked Internet language records the game event again.
        if ((language == Language.Internet) && hasUnlockedInternetLanguage
				)gameWorldManager.SetGameEventHappened(GameEvent.TriedInternetLanguage);
        if (selectedLanguage != language) LoadLanguageResources(language); // reload fonts only when necessary
        
        // Voices of the outgoing language are unloaded before selectedLanguage changes, and the
        // new language's voices are loaded afterwards; swapping the steps would unload the new
        // voices. This also runs when the language is unchanged, reloading the same voices.
        foreach (KeyValuePair<string, VD_TextPack> textPack in textPacks)
	        textPack.Value.UnloadVoices(selectedLanguage);
        selectedLanguage = language;
        foreach (KeyValuePair<string, VD_TextPack> textPack in textPacks)
	        textPack.Value.LoadVoices(selectedLanguage);
	}
	
	public Language GetSelectedLanguage () {
	    return selectedLanguage;
	}
	
	public Font GetSelectedLanguageFont () {
	    // Throws when no font resources are loaded, for example before Initialize.
	    return currentFontResources.NormalFont;
	}
	
	
	public Material GetSelectedLanguageFontMaterial () {
	    return currentFontResources.NormalMaterial;
	}
	
	public Texture GetSelectedLanguageFontTexture () {
	    return currentFontResources.NormalTexture;
	}
	
	public void SetHasUnlockedInternetLanguage(bool isUnlocked) {
	    hasUnlockedInternetLanguage = isUnlocked;
	}
	
	public bool HasUnlockedInternetLanguage () {
	    return hasUnlockedInternetLanguage;
	}
	
	public string GetSelectedLanguageVoicesPrefix () {
	    // Only the Japanese build with Japanese selected uses the jp- prefix; every other case has
	    // no prefix.
	    if (selectedLanguage == Language.Japanese && gameWorldManager.isJapaneseVersion) 
				    return "jp-"; // takes the japanese voices, but the normal texts
	    
	    switch (selectedLanguage) {
        case Language.Internet: return "";
	    default: return "";
	    }
	}
	
	public string GetSelectedLanguageVoicesFolder () {
		if (selectedLanguage == Language.Japanese && gameWorldManager.isJapaneseVersion) 
				    return "VoicesJapanese/"; // takes the japanese voices, but the normal texts
	    switch (selectedLanguage) {
        // Internet returns ERROR; VD_TextPack never builds a voice path for Internet. Every other
        // language uses Voices/.
        case Language.Internet: return "ERROR";
	    default: return "Voices/";
	    }
	}
	

	
	
	//--------------------------------------------------
	// TEXT
	//--------------------------------------------------
	
	public void LoadTextPack (string textPackID) {
		
		// The Japanese build reads textdata_japanese instead of textdata. The whole resource is
		// scanned with one forward-only reader, and the nested loops share it, so each inner loop
		// consumes nodes the outer loops never see. A TextPackID text names the pack, followed by
		// Text elements, each holding a TextID, a maxSize and one element per language, named as
		// in GetLanguageFromString.
		TextAsset textData;
		
		// load xml content
		if (gameWorldManager.isJapaneseVersion)
			textData 		= (TextAsset) Resources.Load("textdata_japanese");
		else 
			textData 		= (TextAsset) Resources.Load("textdata");
		
		// A missing resource is only printed; no pack is created and no voices load.
		if (textData == null) {
		    print ("TextManager - Could not find resource textdata.xml");
		    return;
		}
		StringReader sr 	= new StringReader (textData.text);
		XmlTextReader xrdr	= new XmlTextReader (sr);
		// No external DTDs or entities are fetched while reading.
		xrdr.XmlResolver	= null;
		
		bool packFound = false;
		bool idFound = false;
		bool sizeFound = false;
		bool translationFound = false;
		bool exitPack = false;
		bool exitLanguage = false;
		string translationFoundString = string.Empty;
		int maxSizeFound = 0;
		Language foundLanguage = Language.Error;
		string foundText = string.Empty;
		
		// read text data
		while (xrdr.Read()) {
			// search text pack
			if (xrdr.NodeType == XmlNodeType.Element && xrdr.Name.ToString().CompareTo("TextPack") == 0) {	
				// look for transcription pack field
				while (xrdr.Read()) {
					// found TextPack node
					if (xrdr.NodeType == XmlNodeType.Element 
						&& xrdr.Name.ToString().CompareTo("TextPackID") == 0) {
							// look for ID
							while(xrdr.Read()) {
								
								// check if the current textpack matches the name of the one we are looking for
								if (xrdr.NodeType == XmlNodeType.Text
									&& xrdr.Value.ToString().CompareTo(textPackID) == 0) {
										// An existing pack with this ID is reused, so loading it
										// again overwrites texts with the same TextID instead of
										// duplicating them.
										packFound = true;
										exitPack = false;
										// create pack if not created
										if (!textPacks.ContainsKey(textPackID)) {
											textPacks[textPackID] = new VD_TextPack();
											textPacks[textPackID].Initialize(textPackID, this, gameWorldManager);
										}
										// look for all the transcription fields
										while(xrdr.Read() && !exitPack){ // loop through all the transcriptions
											// look for individual transcriptions
											if (xrdr.NodeType == XmlNodeType.Element
												&& xrdr.Name.ToString().CompareTo("Text") == 0) {
												// The first text node after the TextID element
												// becomes the key for the size and translations that
												// follow.
												translationFound = false;
												// look for text Id
												while(xrdr.Read() && !translationFound) {
													if (xrdr.NodeType == XmlNodeType.Element
														 && xrdr.Name.ToString().CompareTo("TextID") == 0) {
															while(xrdr.Read() && !translationFound) {
																if(xrdr.NodeType == XmlNodeType.Text) {
																	// found translation id
																	translationFoundString = xrdr.Value.ToString();
																	translationFound = true;
																}
															}
													}
												} // end read translation id
												
												
												// read max size
												sizeFound = false;
												while(xrdr.Read() && !sizeFound){
													if (xrdr.NodeType == XmlNodeType.Element
														&& xrdr.Name.ToString().CompareTo("maxSize") == 0) {
															// look for size value
														while(xrdr.Read() && !sizeFound) {
															if (xrdr.NodeType == XmlNodeType.Text) {
																// found size
																maxSizeFound = int.Parse(xrdr.Value.ToString());
																sizeFound = true;
																
																textPacks[textPackID].SetTextMaxSize(translationFoundString, maxSizeFound);
															}
														}														
													}
													
												} // end read max size
												
												
												// read text
												exitLanguage = false;
												// Each child element whose name maps to a language
												// stores its first text node; names that map to
												// Error are skipped, and the Text end tag stops this
												// loop.
												foundLanguage = Language.Error;
												// read languages
												while(xrdr.Read() && !exitLanguage) {
													// find language
													if (xrdr.NodeType == XmlNodeType.Element
														&& (foundLanguage = GetLanguageFromString(xrdr.Name.ToString())) != Language.Error) {
															
														// look for text value
														translationFound = false;
														while(xrdr.Read() && !translationFound) {
															if (xrdr.NodeType == XmlNodeType.Text) {
																// found text
																translationFound = true;
																foundText = xrdr.Value.ToString();
																// Slashes in the XML become line breaks before the
																// text is stored.
																textPacks[textPackID].SetText(translationFoundString, foundLanguage, AddReturnCharacters(foundText));
															}
														}
													}
													
													
													// end language pack
													if (xrdr.NodeType == XmlNodeType.EndElement && xrdr.Name.ToString().CompareTo("Text") == 0)
														exitLanguage = true;
												} // end exit language pack
												
												
											} // end found transcription
											
											// end transcription pack
											if (xrdr.NodeType == XmlNodeType.Element
														 && xrdr.Name.ToString().CompareTo("TextPackID") == 0) {
												// Reaching the next TextPackID element ends this
												// pack.
												exitPack = true;
											}
										}
								} // end packfound
							}
						}
				}
			}
		}
		
		if (!packFound) {
			return;
		}
		else {
				// Voices load only for the currently selected language.
				LoadVoices(textPackID, GetSelectedLanguage());
		}
		
	}
	
	private void LoadVoices (string textPackID, Language language) {
		textPacks[textPackID].LoadVoices(language);		
	}
	
	private string AddReturnCharacters (string initialString) {
		// Every slash becomes a newline, so "Hello/World" shows on two lines and a stored text can
		// hold no literal slash.
		initialString = initialString.Replace('/', '\n');
		return initialString;
	}
	
	protected Language GetLanguageFromString (string language) {
		
		// Matches XML element names case-sensitively; German is stored under the element name
		// Deutsch.
		if (language.CompareTo("Spanish") == 0)	return Language.Spanish;
		if (language.CompareTo("English") == 0)	return Language.English;
		if (language.CompareTo("Catalan") == 0)	return Language.Catalan;
		if (language.CompareTo("Deutsch") == 0)	return Language.German;
		if (language.CompareTo("French") == 0)  return Language.French;
		if (language.CompareTo("Internet") == 0) return Language.Internet;
		if (language.CompareTo("Italian") == 0) return Language.Italian;
		if (language.CompareTo("Russian") == 0) return Language.Russian;
		if (language.CompareTo("Polish") == 0)  return Language.Polish;
		if (language.CompareTo("Korean") == 0)  return Language.Korean;
		if (language.CompareTo("Chinese") == 0)  return Language.Chinese;
		if (language.CompareTo("Galician") == 0)  return Language.Galician;
		if (language.CompareTo("Japanese") == 0)  return Language.Japanese;
		return Language.Error;
	}
	
 	public void Update () {
		
		// Returns early until canStartUpdating is set, and does nothing per frame in either case.
		if (!canStartUpdating) return;
	}
	
 	public void UnLoadAllTextPacksExceptMenu () {
		// The keys are copied first because removing entries while enumerating a Dictionary
		// throws.
		List<string> textPacksNames = new List<string>();
		foreach (KeyValuePair<string, VD_TextPack> textPack in textPacks)
			textPacksNames.Add(textPack.Key);
		
		// The Menu pack stays loaded; GetText also serves SelectLevel and Achievements requests
		// from it.
		foreach (string textPackName in textPacksNames) 
			if (textPackName != "Menu") UnLoadTextPack(textPackName);
	}
	
	public void UnLoadTextPack (string textPackID) {
		
		if (textPacks.ContainsKey(textPackID)) {
			// Voices of every language are unloaded before the pack is dropped; unknown IDs are
			// ignored.
			textPacks[textPackID].UnloadVoices();
			textPacks.Remove(textPackID);
		}
	}
	
	
	public VD_Text GetText (string textPackID, string textID) {
        // Requests for the SelectLevel and Achievements packs are served from the Menu pack.
        if (textPackID == "SelectLevel" || textPackID == "Achievements") textPackID = "Menu";
		if (textPacks.ContainsKey(textPackID))
			return textPacks[textPackID].GetText(textID);
		else {
			Debug.Log("TextManager - Text pack " + textPackID + " not loaded " );
			
			// Callers get null for an unloaded pack and must handle it.
			return null;
		}
	}


	public int GetNumberOfTextInPack (string textPackID) {

		// An unloaded pack counts as holding zero texts.
		if (textPacks.ContainsKey(textPackID))
			return textPacks[textPackID].GetNumberOfTextsInPack();
		else return 0;
	}

	public VD_Text GetText (string textPackID, int textIndex) {
		
		// The index follows VD_TextPack's dictionary enumeration; an unloaded pack gives null.
		if (textPacks.ContainsKey(textPackID))
			return textPacks[textPackID].GetText(textIndex);
		else return null;
	}
	
	protected string GetDocumentPath(string filename)
	{
		string docPath = string.Empty;
		// Joins Application.persistentDataPath and the file name with a forward slash.
		docPath = Application.persistentDataPath + "/" + filename;

		return docPath;
	}

}
