/*
 * Drives a paged achievements screen that shows four achievements at a time across six pages.
 * Initialize must run first: it finds each slot's background, icon, tick, title and text objects,
 * the six page markers and the two page buttons by scene object name. SetPage takes four
 * consecutive entries of achievementsOrderedList and fills each slot through SetSlot. SetSlot asks
 * the game world manager whether the achievement's event has happened, and that answer picks the
 * icon (through GetAchievementIcon), the background and the text colours. SetPage then rewires the
 * HUD navigation links, marks the current page and moves focus according to the direction of
 * travel. OnAddedToHudManager and OnRemovedFromHudManager load and unload the "achievements" text
 * pack and register and unregister every element by name.
 */
using System;
using UnityEngine;

/// <summary>
/// Hud achievements manager.
/// This class takes care of updating the state and textures of the Achievements Pages
/// </summary>
public class VD_HudAchievementsManager:VD_HudElement{
	/// <summary>
	/// Both managers are cached by Initialize and stay null until it runs, so SetSlot and the two
	/// HUD manager callbacks depend on Initialize having been called first.
	/// </summary>
	private VD_GameWorldManager gameWorldManager;
	private VD_TextManager textManager;
	
	//Backgrounds
	public Mesh lockedAchievementBackground;
	/// <summary>
	/// SetSlot puts one of these two meshes behind each slot, chosen by whether the achievement's
	/// event has happened.
	/// </summary>
	public Mesh unLockedAchievementBackground;
	
	//Pages Buttons Backgrounds
	public Mesh selectedPage;
	/// <summary>
	/// SetPage gives every one of the six page markers unselectedPage and then gives selectedPage
	/// to the marker of the page shown, so at most one marker is highlighted.
	/// </summary>
	public Mesh unselectedPage;
	

	//This allows us to order the achievements
	public Achievements[] achievementsOrderedList;
	
	#region Avalailable Meshes
	
	//Achievements Meshes NORMAL
	public Mesh locked_CHAPTER_1_NORMAL;
	/// <summary>
	/// These are the icons GetAchievementIcon returns while an achievement's event has not
	/// happened. A field left unassigned yields a null icon.
	/// </summary>
	public Mesh locked_CHAPTER_2_NORMAL;
	public Mesh locked_CHAPTER_3_NORMAL;
	public Mesh locked_CHAPTER_4_NORMAL;
	public Mesh locked_CHAPTER_5_NORMAL;
	//Achievements Meshes Void
	public Mesh locked_CHAPTER_1_VOID;
	public Mesh locked_CHAPTER_2_VOID;
	public Mesh locked_CHAPTER_3_VOID;
	public Mesh locked_CHAPTER_4_VOID;
	public Mesh locked_CHAPTER_5_VOID;	
	
	public Mesh locked_BEAT_STORY;
	public Mesh locked_BEAT_VOID;
	public Mesh locked_EASTER_EGG;
	
	public Mesh locked_SECRET_LANGUAGE;
	public Mesh locked_MASTER_OF_COLORS;
	public Mesh locked_VOID_IS_HARD;
	public Mesh locked_SNAIL_SLAYER;
	public Mesh locked_DEATH_BRINGER;
	public Mesh locked_REBOUND_KING;
	public Mesh locked_AGAINST_THE_CURRENT;
	public Mesh locked_CAROM_SHOT;
	public Mesh locked_FEED_ME_SEYMOUR;
	public Mesh locked_YOU_ARE_BORN;
	public Mesh locked_PACIFIST;
	#endregion
	#region Avalailable Meshes
	//Achievements Meshes NORMAL
	public Mesh unlocked_CHAPTER_1_NORMAL;
	/// <summary>
	/// These are the counterparts returned once the event has happened. Each locked field above has
	/// a matching field here, paired one to one in GetAchievementIcon.
	/// </summary>
	public Mesh unlocked_CHAPTER_2_NORMAL;
	public Mesh unlocked_CHAPTER_3_NORMAL;
	public Mesh unlocked_CHAPTER_4_NORMAL;
	public Mesh unlocked_CHAPTER_5_NORMAL;
	//Achievements Meshes Void
	public Mesh unlocked_CHAPTER_1_VOID;
	public Mesh unlocked_CHAPTER_2_VOID;
	public Mesh unlocked_CHAPTER_3_VOID;
	public Mesh unlocked_CHAPTER_4_VOID;
	public Mesh unlocked_CHAPTER_5_VOID;	
	
	public Mesh unlocked_BEAT_STORY;
	public Mesh unlocked_BEAT_VOID;
	public Mesh unlocked_EASTER_EGG;
	
	public Mesh unlocked_SECRET_LANGUAGE;
	public Mesh unlocked_MASTER_OF_COLORS;
	public Mesh unlocked_VOID_IS_HARD;
	public Mesh unlocked_SNAIL_SLAYER;
	public Mesh unlocked_DEATH_BRINGER;
	public Mesh unlocked_REBOUND_KING;
	public Mesh unlocked_AGAINST_THE_CURRENT;
	public Mesh unlocked_CAROM_SHOT;
	public Mesh unlocked_FEED_ME_SEYMOUR;
	public Mesh unlocked_YOU_ARE_BORN;
	public Mesh unlocked_PACIFIST;
	#endregion
	//Slots
	
	private MeshFilter slot1Background;	
	/// <summary>
	/// All slot fields are filled in Initialize by scene lookup and only read by SetSlot, with slot
	/// number n mapping to the fields named slotn.
	/// </summary>
	private MeshFilter slot2Background;	
	private MeshFilter slot3Background;	
	private MeshFilter slot4Background;
	
	private MeshFilter slot1Icon;	
	private MeshFilter slot2Icon;	
	private MeshFilter slot3Icon;	
	private MeshFilter slot4Icon;	
	
	private MeshFilter slot1Tick;	
	private MeshFilter slot2Tick;	
	private MeshFilter slot3Tick;	
	private MeshFilter slot4Tick;
	
	//Texts
	
	private VD_HudText slot1Text;	
	private VD_HudText slot2Text;	
	private VD_HudText slot3Text;	
	private VD_HudText slot4Text;
	
	//Titles
	
	private VD_HudText slot1Title;	
	private VD_HudText slot2Title;	
	private VD_HudText slot3Title;	
	private VD_HudText slot4Title;	
	
	//Pages
	
	private MeshFilter Page1;	
	private MeshFilter Page2;	
	private MeshFilter Page3;	
	private MeshFilter Page4;
	private MeshFilter Page5;	
	private MeshFilter Page6;
	
	/// <summary>
	/// Awake points Instance at this component. If several exist, the one that wakes last is kept.
	/// </summary>
	public static VD_HudAchievementsManager Instance;
	//Use this for Singleton obviation.
	void Awake() {
		Instance = this;
	}
	
	//Use this for initialization
	public override void Initialize(){
		
		// The base initialization runs before any of this class's own lookups.
		base.Initialize();
		
		// These singletons must already be set when Initialize runs, because their values are
		// copied here once.
		gameWorldManager = VD_GameWorldManager.Instance;
		textManager = VD_TextManager.Instance;
		
		//Get the slot backgrounds
		slot1Background = GameObject.Find("AchievementSlot1_Background").GetComponent(typeof(MeshFilter)) as MeshFilter;
		// GameObject.Find only finds active objects. If a named object is missing or inactive, the
		// chained GetComponent call throws, so every named object must exist and be active at this
		// point.
		slot2Background = GameObject.Find("AchievementSlot2_Background").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot3Background = GameObject.Find("AchievementSlot3_Background").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot4Background = GameObject.Find("AchievementSlot4_Background").GetComponent(typeof(MeshFilter)) as MeshFilter;
		
		//Get the slot icons
		slot1Icon = GameObject.Find("AchievementSlot1_Icon").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot2Icon = GameObject.Find("AchievementSlot2_Icon").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot3Icon = GameObject.Find("AchievementSlot3_Icon").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot4Icon = GameObject.Find("AchievementSlot4_Icon").GetComponent(typeof(MeshFilter)) as MeshFilter;
		
		//Get the slot ticks
		slot1Tick = GameObject.Find("AchievementSlot1_Tick").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot2Tick = GameObject.Find("AchievementSlot2_Tick").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot3Tick = GameObject.Find("AchievementSlot3_Tick").GetComponent(typeof(MeshFilter)) as MeshFilter;
		slot4Tick = GameObject.Find("AchievementSlot4_Tick").GetComponent(typeof(MeshFilter)) as MeshFilter;
		
		//Get the slot texts
		slot1Text = GameObject.Find("AchievementSlot1_Text").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot2Text = GameObject.Find("AchievementSlot2_Text").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot3Text = GameObject.Find("AchievementSlot3_Text").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot4Text = GameObject.Find("AchievementSlot4_Text").GetComponent(typeof(VD_HudText)) as VD_HudText;
		
		//Get the slot titles
		slot1Title = GameObject.Find("AchievementSlot1_Title").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot2Title = GameObject.Find("AchievementSlot2_Title").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot3Title = GameObject.Find("AchievementSlot3_Title").GetComponent(typeof(VD_HudText)) as VD_HudText;
		slot4Title = GameObject.Find("AchievementSlot4_Title").GetComponent(typeof(VD_HudText)) as VD_HudText;
		
		//Get the pages
		Page1 = GameObject.Find("Page1").GetComponent(typeof(MeshFilter)) as MeshFilter;
		Page2 = GameObject.Find("Page2").GetComponent(typeof(MeshFilter)) as MeshFilter;
		Page3 = GameObject.Find("Page3").GetComponent(typeof(MeshFilter)) as MeshFilter;
		Page4 = GameObject.Find("Page4").GetComponent(typeof(MeshFilter)) as MeshFilter;
		Page5 = GameObject.Find("Page5").GetComponent(typeof(MeshFilter)) as MeshFilter;
		Page6 = GameObject.Find("Page6").GetComponent(typeof(MeshFilter)) as MeshFilter;
		
		// These are the page buttons whose pageToSet SetPage rewrites on every call.
		nextPage = GameObject.Find("NextPageButton").GetComponent(typeof(VD_HudAchievementsChangePage)) as VD_HudAchievementsChangePage;
		previousPage = GameObject.Find("PreviousPageButton").GetComponent(typeof(VD_HudAchievementsChangePage)) as VD_HudAchievementsChangePage;
		
	}
	
	public override void Reset() {
		// Each reset goes back to page 1. Because page 1 always focuses the next button, the page
		// left open on the last visit does not affect focus.
		base.Reset();
		SetPage(1);
	}
	
	private void SetSlot(int slot, Achievements achievement) {
		// The achievement is mapped to its game event, and the event's state decides every
		// locked/unlocked choice below.
		bool eventHappened = gameWorldManager.EventHappened(gameWorldManager.AchievementToEvent(achievement));
		// The title key is the enum name and the body key adds "_text" to it. For example,
		// PACIFIST gives the title key "PACIFIST" and the text key "PACIFIST_text".
		string helpText = achievement.ToString();
		string text = achievement.ToString()+"_text";
		
		Mesh icon = GetAchievementIcon(achievement, eventHappened);
		Mesh background;
		
		if(eventHappened) {
			background = unLockedAchievementBackground;
		}else{
			background = lockedAchievementBackground;
		}
		
		// A slot number outside 1–4 matches no case, so nothing is drawn, although the event
		// lookup and icon choice above have already run.
		switch(slot) {
		case 1:
		
			// textID is set before UpdateText so the refresh uses the new key. The colour is
			// applied only after the refresh.
			slot1Text.textID = text;
			slot1Text.UpdateText();
			// An earned achievement uses the element's colorWhenSelected and a locked one uses
			// colorWhenNotActive. The title below follows the same rule.
			if(eventHappened)
				slot1Text.GetTextMesh().renderer.material.color = slot1Text.colorWhenSelected;
			else
				slot1Text.GetTextMesh().renderer.material.color = slot1Text.colorWhenNotActive;
				
			slot1Title.textID = helpText;
			slot1Title.UpdateText();
			if(eventHappened)
				slot1Title.GetTextMesh().renderer.material.color = slot1Title.colorWhenSelected;
			else
				slot1Title.GetTextMesh().renderer.material.color = slot1Title.colorWhenNotActive;
		
			slot1Icon.sharedMesh = icon;
			slot1Background.sharedMesh = background;
			// The tick renderer is turned off whether or not the achievement is earned.
			slot1Tick.renderer.enabled = false;
		break;
		// Slots 2 to 4 repeat the slot 1 steps exactly on their own fields.
		case 2:
		
			slot2Text.textID = text;
			slot2Text.UpdateText();
			if(eventHappened)
				slot2Text.GetTextMesh().renderer.material.color = slot2Text.colorWhenSelected;
			else
				slot2Text.GetTextMesh().renderer.material.color = slot2Text.colorWhenNotActive;
				
			slot2Title.textID = helpText;
			slot2Title.UpdateText();
			if(eventHappened)
				slot2Title.GetTextMesh().renderer.material.color = slot2Title.colorWhenSelected;
			else
				slot2Title.GetTextMesh().renderer.material.color = slot2Title.colorWhenNotActive;
		
			slot2Icon.sharedMesh = icon;
			slot2Background.sharedMesh = background;
			slot2Tick.renderer.enabled = false;
		break;
		case 3:
		
			slot3Text.textID = text;
			slot3Text.UpdateText();
			if(eventHappened)
				slot3Text.GetTextMesh().renderer.material.color = slot3Text.colorWhenSelected;
			else
				slot3Text.GetTextMesh().renderer.material.color = slot3Text.colorWhenNotActive;
				
			slot3Title.textID = helpText;
			slot3Title.UpdateText();
			if(eventHappened)
				slot3Title.GetTextMesh().renderer.material.color = slot3Title.colorWhenSelected;
			else
				slot3Title.GetTextMesh().renderer.material.color = slot3Title.colorWhenNotActive;
		
			slot3Icon.sharedMesh = icon;
			slot3Background.sharedMesh = background;
			slot3Tick.renderer.enabled = false;
		break;
		
		case 4:
		
			slot4Text.textID = text;
			slot4Text.UpdateText();
			if(eventHappened)
				slot4Text.GetTextMesh().renderer.material.color = slot4Text.colorWhenSelected;
			else
				slot4Text.GetTextMesh().renderer.material.color = slot4Text.colorWhenNotActive;
				
			slot4Title.textID = helpText;
			slot4Title.UpdateText();
			if(eventHappened)
				slot4Title.GetTextMesh().renderer.material.color = slot4Title.colorWhenSelected;
			else
				slot4Title.GetTextMesh().renderer.material.color = slot4Title.colorWhenNotActive;
		
			slot4Icon.sharedMesh = icon;
			slot4Background.sharedMesh = background;
			slot4Tick.renderer.enabled = false;
		break;
		}
		
	}
	
	/// <summary>
	/// This is the last page SetPage showed, starting at 0 before the first call. It is only used
	/// to tell whether the user moved forward or back when choosing focus.
	/// </summary>
	private int currentPage;
	
	/// <summary>
	/// Sets the achievements page to the specified page.
	/// </summary>
	/// <param name='page'>
	/// Page number (1-6)
	/// </param>
	public void SetPage(int page) {
		
		// Page p shows list entries (p-1)*4 through (p-1)*4+3. For example, page 3 shows entries
		// 8–11 and page 6 shows entries 20–23, so showing all six pages needs at least 24 entries.
		// A shorter list or a page below 1 throws IndexOutOfRangeException here.
		SetSlot(1,achievementsOrderedList[(page-1)*4]);
		SetSlot(2,achievementsOrderedList[(page-1)*4+1]);
		SetSlot(3,achievementsOrderedList[(page-1)*4+2]);
		SetSlot(4,achievementsOrderedList[(page-1)*4+3]);
		
		// These are set to page+1 and page-1 even at the ends (7 on page 6, 0 on page 1). The
		// button that would use such a value is removed further down.
		nextPage.pageToSet = page+1;
		previousPage.pageToSet = page-1;
		
		// Both buttons are re-added in case an earlier call on page 1 or 6 removed one, because
		// the linking below calls GetHudElement on both names.
		if(!hudManager.HasHudElement("PreviousPageButton"))
			hudManager.AddHudElement("PreviousPageButton");
		if(!hudManager.HasHudElement("NextPageButton"))
			hudManager.AddHudElement("NextPageButton");
		
		// The default wiring links next and previous to each other and sends the back button's
		// left and up moves to the next button. The page 1 and page 6 cases then override part of
		// this.
		hudManager.GetHudElement("NextPageButton").mLeftHudElement = hudManager.GetHudElement("PreviousPageButton");
		hudManager.GetHudElement("PreviousPageButton").mRightHudElement = hudManager.GetHudElement("NextPageButton");
		
		hudManager.GetHudElement("AchievementsBackToMainMenu").mLeftHudElement = hudManager.GetHudElement("NextPageButton");
		hudManager.GetHudElement("AchievementsBackToMainMenu").mUpHudElement = hudManager.GetHudElement("NextPageButton");
		
		// Every marker is cleared first so that only the case below selects one. A page outside
		// 1–6 leaves all six unselected.
		Page1.mesh = unselectedPage;
		Page2.mesh = unselectedPage;
		Page3.mesh = unselectedPage;
		Page4.mesh = unselectedPage;
		Page5.mesh = unselectedPage;
		Page6.mesh = unselectedPage;
		
		switch(page) {
		case 1:
			// On the first page the previous button is dropped and the next button loses its left
			// link.
			hudManager.RemoveHudElement("PreviousPageButton");
			hudManager.GetHudElement("NextPageButton").mLeftHudElement = null;
			Page1.mesh = selectedPage;
		break;
		case 2:
			Page2.mesh = selectedPage;
		break;
		case 3:
			Page3.mesh = selectedPage;
		break;
		case 4:
			Page4.mesh = selectedPage;
		break;
		case 5:
			Page5.mesh = selectedPage;
		break;
		case 6:
			Page6.mesh = selectedPage;
			// On the last page the next button is dropped, and the previous button and the back
			// button are linked directly in its place.
			hudManager.GetHudElement("PreviousPageButton").mRightHudElement = hudManager.GetHudElement("AchievementsBackToMainMenu");
			hudManager.GetHudElement("AchievementsBackToMainMenu").mLeftHudElement = hudManager.GetHudElement("PreviousPageButton");
			hudManager.GetHudElement("AchievementsBackToMainMenu").mUpHudElement = hudManager.GetHudElement("PreviousPageButton");
			hudManager.RemoveHudElement("NextPageButton");
		break;
		}
		
		// Moving forward, or landing on page 1, focuses the next button; moving back, or landing
		// on page 6, focuses the previous button. The page 6 and page 1 exclusions keep focus off
		// a removed button, and at most one branch can fire. For example, going from 3 to 2 skips
		// the first test and focuses previous. Showing the same page again changes no focus.
		if(page!=6 && (currentPage < page || page == 1)) {
			hudManager.SetFocus("NextPageButton");
		}
		
        if(page!=1 && (currentPage > page || page == 6)) {
			hudManager.SetFocus("PreviousPageButton");
		}
		
		// currentPage is stored last so that both focus tests above compare against the page being
		// left.
		currentPage = page;
	}
	
	/// <summary>
	/// Both buttons are found in Initialize. SetPage writes their pageToSet.
	/// </summary>
	private VD_HudAchievementsChangePage nextPage;
	private VD_HudAchievementsChangePage previousPage;
	
	/// <summary>
	/// Adding the screen loads the "achievements" text pack and registers the six page markers, the
	/// two page buttons and all five parts of each slot by object name.
	/// </summary>
	public override void OnAddedToHudManager() {
		base.OnAddedToHudManager();
		
		//Load the Achievement Texts
		textManager.LoadTextPack("achievements");
		
		hudManager.AddHudElement("Page6");
		hudManager.AddHudElement("Page1");
		hudManager.AddHudElement("Page2");
		hudManager.AddHudElement("Page3");
		hudManager.AddHudElement("Page4");
		hudManager.AddHudElement("Page5");
		
		hudManager.AddHudElement("PreviousPageButton");
		hudManager.AddHudElement("NextPageButton");
		
		hudManager.AddHudElement("AchievementSlot1_Background");
		hudManager.AddHudElement("AchievementSlot1_Title");
		hudManager.AddHudElement("AchievementSlot1_Tick");
		hudManager.AddHudElement("AchievementSlot1_Text");
		hudManager.AddHudElement("AchievementSlot1_Icon");
		
		hudManager.AddHudElement("AchievementSlot2_Background");
		hudManager.AddHudElement("AchievementSlot2_Title");
		hudManager.AddHudElement("AchievementSlot2_Tick");
		hudManager.AddHudElement("AchievementSlot2_Text");
		hudManager.AddHudElement("AchievementSlot2_Icon");
		
		hudManager.AddHudElement("AchievementSlot3_Background");
		hudManager.AddHudElement("AchievementSlot3_Title");
		hudManager.AddHudElement("AchievementSlot3_Tick");
		hudManager.AddHudElement("AchievementSlot3_Text");
		hudManager.AddHudElement("AchievementSlot3_Icon");
		
		hudManager.AddHudElement("AchievementSlot4_Background");
		hudManager.AddHudElement("AchievementSlot4_Title");
		hudManager.AddHudElement("AchievementSlot4_Tick");
		hudManager.AddHudElement("AchievementSlot4_Text");
		hudManager.AddHudElement("AchievementSlot4_Icon");
		
	}
	
	/// <summary>
	/// Removal unloads the same text pack and unregisters every name the add step registered.
	/// </summary>
	public override void OnRemovedFromHudManager() {
		base.OnRemovedFromHudManager();
		
		textManager.UnLoadTextPack("achievements");
		
		hudManager.RemoveHudElement("Page6");
		hudManager.RemoveHudElement("Page1");
		hudManager.RemoveHudElement("Page2");
		hudManager.RemoveHudElement("Page3");
		hudManager.RemoveHudElement("Page4");
		hudManager.RemoveHudElement("Page5");
		
		hudManager.RemoveHudElement("PreviousPageButton");
		hudManager.RemoveHudElement("NextPageButton");
	
		hudManager.RemoveHudElement("AchievementSlot1_Background");
		hudManager.RemoveHudElement("AchievementSlot1_Title");
		hudManager.RemoveHudElement("AchievementSlot1_Tick");
		hudManager.RemoveHudElement("AchievementSlot1_Text");
		hudManager.RemoveHudElement("AchievementSlot1_Icon");
		
		hudManager.RemoveHudElement("AchievementSlot2_Background");
		hudManager.RemoveHudElement("AchievementSlot2_Title");
		hudManager.RemoveHudElement("AchievementSlot2_Tick");
		hudManager.RemoveHudElement("AchievementSlot2_Text");
		hudManager.RemoveHudElement("AchievementSlot2_Icon");
		
		hudManager.RemoveHudElement("AchievementSlot3_Background");
		hudManager.RemoveHudElement("AchievementSlot3_Title");
		hudManager.RemoveHudElement("AchievementSlot3_Tick");
		hudManager.RemoveHudElement("AchievementSlot3_Text");
		hudManager.RemoveHudElement("AchievementSlot3_Icon");
		
		hudManager.RemoveHudElement("AchievementSlot4_Background");
		hudManager.RemoveHudElement("AchievementSlot4_Title");
		hudManager.RemoveHudElement("AchievementSlot4_Tick");
		hudManager.RemoveHudElement("AchievementSlot4_Text");
		hudManager.RemoveHudElement("AchievementSlot4_Icon");

	}
	
	/// <summary>
	/// Method that return the achievement icon		
	/// </summary>
	/// <returns>
	/// The achievement icon.
	/// </returns>
	/// <param name='achievement'>
	/// The achievement that we want to get the icon of
	/// </param>
	/// <param name='eventHappened'>
	/// Whether the corresponding event has happened
	/// </param>
	private Mesh GetAchievementIcon(Achievements achievement,bool eventHappened) {
		// Each achievement has one case that returns its unlocked mesh when the event happened and
		// its locked mesh otherwise.
		switch(achievement) {
		case Achievements.CHAPTER_1_NORMAL:
			if(eventHappened)
				return unlocked_CHAPTER_1_NORMAL;
			else
				return locked_CHAPTER_1_NORMAL;
		
		case Achievements.CHAPTER_2_NORMAL:
			if(eventHappened)
				return unlocked_CHAPTER_2_NORMAL;
			else
				return locked_CHAPTER_2_NORMAL;
		
		case Achievements.CHAPTER_3_NORMAL:
			if(eventHappened)
				return unlocked_CHAPTER_3_NORMAL;
			else
				return locked_CHAPTER_3_NORMAL;
		
		case Achievements.CHAPTER_4_NORMAL:
			if(eventHappened)
				return unlocked_CHAPTER_4_NORMAL;
			else
				return locked_CHAPTER_4_NORMAL;
		
		case Achievements.CHAPTER_5_NORMAL:
			if(eventHappened)
				return unlocked_CHAPTER_5_NORMAL;
			else
				return locked_CHAPTER_5_NORMAL;
		
		case Achievements.CHAPTER_1_VOID:
			if(eventHappened)
				return unlocked_CHAPTER_1_VOID;
			else
				return locked_CHAPTER_1_VOID;
		
		case Achievements.CHAPTER_2_VOID:
			if(eventHappened)
				return unlocked_CHAPTER_2_VOID;
			else
				return locked_CHAPTER_2_VOID;
		
		case Achievements.CHAPTER_3_VOID:
			if(eventHappened)
				return unlocked_CHAPTER_3_VOID;
			else
				return locked_CHAPTER_3_VOID;
		
		case Achievements.CHAPTER_4_VOID:
			if(eventHappened)
				return unlocked_CHAPTER_4_VOID;
			else
				return locked_CHAPTER_4_VOID;
		
		case Achievements.CHAPTER_5_VOID:
			if(eventHappened)
				return unlocked_CHAPTER_5_VOID;
			else
				return locked_CHAPTER_5_VOID;

		case Achievements.BEAT_STORY:
			if(eventHappened)
				return unlocked_BEAT_STORY;
			else
				return locked_BEAT_STORY;

		case Achievements.BEAT_VOID:
			if(eventHappened)
				return unlocked_BEAT_VOID;
			else
				return locked_BEAT_VOID;

		case Achievements.EASTER_EGG:
			if(eventHappened)
				return unlocked_EASTER_EGG;
			else
				return locked_EASTER_EGG;

		case Achievements.SECRET_LANGUAGE:
			if(eventHappened)
				return unlocked_SECRET_LANGUAGE;
			else
				return locked_SECRET_LANGUAGE;
		
		case Achievements.MASTER_OF_COLORS:
			if(eventHappened)
				return unlocked_MASTER_OF_COLORS;
			else
				return locked_MASTER_OF_COLORS;

		case Achievements.VOID_IS_HARD:
			if(eventHappened)
				return unlocked_VOID_IS_HARD;
			else
				return locked_VOID_IS_HARD;
		
		case Achievements.SNAIL_SLAYER:
			if(eventHappened)
				return unlocked_SNAIL_SLAYER;
			else
				return locked_SNAIL_SLAYER;

		case Achievements.DEATH_BRINGER:
			if(eventHappened)
				return unlocked_DEATH_BRINGER;
			else
				return locked_DEATH_BRINGER;
		
		case Achievements.REBOUND_KING:
			if(eventHappened)
				return unlocked_REBOUND_KING;
			else
				return locked_REBOUND_KING;
		
		case Achievements.AGAINST_THE_CURRENT:
			if(eventHappened)
				return unlocked_AGAINST_THE_CURRENT;
			else
				return locked_AGAINST_THE_CURRENT;
		
		case Achievements.CAROM_SHOT:
			if(eventHappened)
				return unlocked_CAROM_SHOT;
			else
				return locked_CAROM_SHOT;
		
		case Achievements.FEED_ME_SEYMOUR:
			if(eventHappened)
				return unlocked_FEED_ME_SEYMOUR;
			else
				return locked_FEED_ME_SEYMOUR;
		
		case Achievements.YOU_ARE_BORN:
			if(eventHappened)
				return unlocked_YOU_ARE_BORN;
			else
				return locked_YOU_ARE_BORN;
		
		case Achievements.PACIFIST:
			if(eventHappened)
				return unlocked_PACIFIST;
			else
				return locked_PACIFIST;
		
		// Any achievement without a case gets a null icon, which leaves that slot's icon
		// MeshFilter without a mesh.
		default:
			return null;
		}
	}
}
