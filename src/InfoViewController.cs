/*
 * Drives a tabbed info screen with four panels (poses, breathing, music, blog), showing one at a
 * time and keeping the matching toggle buttons in step. initPageText fills the poses, breathing
 * and music scroll lists from the active language pack's text, wrapping the words into one list
 * item per line, and then deactivates the view. The blog list is filled lazily: the first time the
 * blog tab is chosen an RSS request is made, and feedsDidFinish or feedsHadAnError adds items when
 * it returns. Each fixed update fades the scroll arrows of the active panel according to its
 * scroll position, and the arrow handlers move that same list by a fixed step.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoViewController : MonoBehaviour {
	
     /***************/
    /** CONSTANTS **/
   /***************/
	
	private const float SCROLLDISTANCE = 0.07f;
	
	// A reference to the panels that will be switched between on this view
	public UIPanel posesPanel;
	public UIPanel breathingPanel;
	public UIPanel musicPanel;
	public UIPanel blogPanel;
	
	// A reference to the active panel on this view
	private UIPanel activePanel_;
	
	// A reference to the stateToggleBtn on this view.
	public UIStateToggleBtn posesSelector;
	public UIStateToggleBtn breathingSelector;
	public UIStateToggleBtn musicSelector;
	public UIStateToggleBtn blogSelector;
	
	public SpriteText versionInfo;
	
	/// <summary>
	/// Prefab for plain text lines in the scroll lists; buttonItemPrefab is used instead for the
	/// clickable blog entries.
	/// </summary>
	public GameObject stringItemPrefab;
	public GameObject buttonItemPrefab;
	
	
	/// <summary>
	/// Holds the parsed feed entries, or a single error entry after a failed request.
	/// </summary>
	private List<Dictionary<string,string>> blogPosts;
	
	/// <summary>
	/// Name of the language pack seen the last time this view's panel became active; starts empty.
	/// </summary>
	private string lastLanguage_ = string.Empty;
	
	/// <summary>
	/// Hides every panel first, so that activatePage, seeing activePanel_ as null, turns on only
	/// the poses panel.
	/// </summary>
	public void Start() {
		activePanel_ = null;

		posesPanel.gameObject.SetActiveRecursively(false);
		breathingPanel.gameObject.SetActiveRecursively(false);
		musicPanel.gameObject.SetActiveRecursively(false);
		blogPanel.gameObject.SetActiveRecursively(false);
		
		blogPosts = new List<Dictionary<string, string>>();
		
		// start at poses tab
		activatePage("poses");
	}
	
	
	/// <summary>
	/// Expects the active panel to have children named scrollUpButton, scrollDownButton and
	/// TextScroller. A position of 0 or less fades the up arrow to alpha 0.2, a position of 1 or
	/// more fades the down arrow, and anything in between shows both at 0.6; for example, 0.5 gives
	/// 0.6 and 0.6.
	/// </summary>
	public void FixedUpdate() {
		if (activePanel_ != null) {
			UIButton upButton = activePanel_.transform.FindChild("scrollUpButton").GetComponent<UIButton>();
			UIButton downButton = activePanel_.transform.FindChild("scrollDownButton").GetComponent<UIButton>();
			UIScrollList scroller = activePanel_.transform.FindChild("TextScroller").GetComponent<UIScrollList>();
			
			Color upButtonColor = upButton.renderer.material.color;
			Color downButtonColor = downButton.renderer.material.color;
			
			if (scroller.ScrollPosition <= 0) {
				upButtonColor.a = 0.2f;
				downButtonColor.a = 0.6f;
			}
			else if(scroller.ScrollPosition > 0 && scroller.ScrollPosition < 1)
			{
				upButtonColor.a = 0.6f;
				downButtonColor.a = 0.6f;
			}
			else
			{
				upButtonColor.a = 0.6f;
				downButtonColor.a = 0.2f;
			}
			
			upButton.SetColor(upButtonColor);
			downButton.SetColor(downButtonColor);
		}
	}	
	
	/// <summary>
	/// Maps one of the four page names to its panel; any other name returns null.
	/// </summary>
	private UIPanel panelForPage(string page){
		UIPanel panel = null;
		if (page == "poses") {
			panel = posesPanel;
		}
		else if(page == "breathing")
		{
			panel = breathingPanel;
		}
		else if(page == "music")
		{
			panel = musicPanel;
		}
		else if(page == "blog")
		{
			panel = blogPanel;
		}
		return panel;
	}
    /// <summary>
    /// Builds the text lists from the currently active language pack, then deactivates this object.
    /// </summary>
    public void initPageText()
    {
        initPosesPage();
        initBreathingPage();
        initMusicPage();
        initBlogPage();
        gameObject.SetActive(false);
    }
	
	/// <summary>
	/// Swaps panels only when the target differs from the current one, turning the old one off
	/// first. The selector toggles are set on every call, so the Active state always follows the
	/// requested page name.
	/// </summary>
	private void activatePage(string page) {
		UIPanel panel = panelForPage(page);
		if (activePanel_ != panel) {
			if (activePanel_ != null) {
				activePanel_.gameObject.SetActiveRecursively(false);
			}
			panel.gameObject.SetActiveRecursively(true);
			activePanel_ = panel;
		}
		posesSelector.SetToggleState((page == "poses") ? "Active" : "Normal");
		breathingSelector.SetToggleState((page == "breathing") ? "Active" : "Normal");
		musicSelector.SetToggleState((page == "music") ? "Active" : "Normal");
		blogSelector.SetToggleState((page == "blog") ? "Active" : "Normal");
		
		// The poses list is repositioned each time poses is requested, including when that tab is
		// already active.
		if (activePanel_ == posesPanel) {
			posesPanel.transform.FindChild("TextScroller").GetComponent<UIScrollList>().RepositionItems();
		}
	}
	
	/// <summary>
	/// Records the active language name, shows the version from ApplicationController, hides the
	/// other three panels and returns to the poses tab.
	/// </summary>
	public void panelDidBecomeActive(UIPanel panel)
	{
		LanguagePack currLanguage = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeLanguage;
		
		if(lastLanguage_ == string.Empty || lastLanguage_ != currLanguage.languageName)
		{
			lastLanguage_ = currLanguage.languageName;
		}
		versionInfo.Text = "v: "+ ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).version;
		breathingPanel.gameObject.SetActiveRecursively(false);
		musicPanel.gameObject.SetActiveRecursively(false);
		blogPanel.gameObject.SetActiveRecursively(false);
		
		activatePage("poses");
	}
	
	public void didSelectVideo()
	{
		activatePage("video");
	}
	
	public void didSelectPoses()
	{
		activatePage("poses");
	}
	
	public void didSelectBreathing()
	{
		activatePage("breathing");
	}
	
	public void didSelectMusic()
	{
		activatePage("music");
	}
	
	/// <summary>
	/// Requests the feed only while blogPosts is empty. The result arrives through feedsDidFinish
	/// or feedsHadAnError, and both leave the list non-empty, so the request is made at most once
	/// per successful or failed reply.
	/// </summary>
	public void didSelectBlog()
	{
		if (blogPosts.Count == 0) {
			InteractiveRSSUtility rssObj = GameObject.Find("rssObject").GetComponent<InteractiveRSSUtility>();
			rssObj.getRSSUpdates("http://www.practice-blog.example/blog?format=feed&type=rss", InteractiveRSSUtility.ALL_FEEDS, feedsDidFinish, feedsHadAnError);
		}
		activatePage("blog");
	}
	
	
	public void didSelectCustom()
	{
		activatePage("custom");
	}
	
	/// <summary>
	/// Steps the active panel's TextScroller down by SCROLLDISTANCE, allowing at most 0.05 past the
	/// end of the 0 to 1 range. From 0.95 the step to about 1.02 is taken; from 1.0 it is refused.
	/// </summary>
	public void didSelectScrollDown()
	{
		UIScrollList currList = activePanel_.transform.FindChild("TextScroller").GetComponent<UIScrollList>();
		if(currList.ScrollPosition + SCROLLDISTANCE <= 1.05)
			currList.ScrollPosition += SCROLLDISTANCE;
	}
	
	/// <summary>
	/// Mirror of didSelectScrollDown: from 0.05 the list moves to about -0.02, while from 0 the
	/// step is refused.
	/// </summary>
	public void didSelectScrollUp()
	{
		UIScrollList currList = activePanel_.transform.FindChild("TextScroller").GetComponent<UIScrollList>();
		if(currList.ScrollPosition - SCROLLDISTANCE >= -0.05f)
			currList.ScrollPosition -= SCROLLDISTANCE;
	}
	
	/// <summary>
	/// Registered on each blog button in feedsDidFinish; the button's Data holds the post's link,
	/// which is opened in the browser.
	/// </summary>
	public void didClickButton(IUIObject obj)
	{
		UIListButton button = (UIListButton)obj;
		Application.OpenURL((string)button.Data);
	}
    public void sendEmailWasPressed()
    {
        Application.OpenURL("mailto:info@practice-blog.example");
    }
	/// <summary>
	/// Wraps text on spaces into one list item per line of at most charsPerLine characters, and a
	/// word that is exactly "&lt;br&gt;" forces a break. The length test counts the leading space
	/// before the first word. With a limit of 10 and "aa bbb cccc dd", " aa bbb" fits at 7, adding
	/// "cccc" makes 12, so "aa bbb" is emitted and "cccc dd" becomes the last item.
	/// </summary>
	public void populateScrollListWithString(UIScrollList list, string text, int charsPerLine)
	{
		string itemText = string.Empty;
		string[] words = text.Split(' ');
		foreach(string word in words)
		{
			// A "<br>" emits the current line even when it is empty, which gives a blank item, and
			// the tag itself is dropped.
			if(word == "<br>" || (itemText + " " + word).Length > charsPerLine)
			{
				itemText = itemText.Trim();
				UIListItem newItem = (UIListItem)list.CreateItem(stringItemPrefab, itemText);
				if(word != "<br>")
					itemText = word;
				else
					itemText = string.Empty;
				
			}
			else
				itemText = itemText + " " + word;
		}
		
		// Flushes the final partial line; an empty remainder creates no item.
		if(itemText.Length > 0)
		{
			itemText = itemText.Trim();
			UIListItem newItem = (UIListItem)list.CreateItem(stringItemPrefab, itemText);
			
		}
	}
	
	/// <summary>
	/// Keeps only the words that fit on the first line and appends "..." when a word would pass the
	/// limit or a "&lt;br&gt;" appears. With a limit of 10 and "aa bbb cccc", " aa bbb" fits,
	/// "cccc" would make 12, so " aa bbb..." is returned; the leading space is left for the caller
	/// to trim.
	/// </summary>
	private string formatTextForButtons(string text, int charsPerLine)
	{
		bool isTruncated = false;
		string itemText = string.Empty;
		string returnValue = string.Empty;
		
		string[] words = text.Split(' ');
		foreach(string word in words)
		{
			if(word == "<br>" || (itemText + " " + word).Length > charsPerLine)
			{
				itemText += "...";
				returnValue += itemText;
				isTruncated = true;
				break;
			}
			else
				itemText = itemText + " " + word;
		}
		
		if(!isTruncated && itemText.Length > 0)
		{
			returnValue += itemText;
		}
		return returnValue;
	}
	
	/// <summary>
	/// Leaves full-screen mode before opening the link in the browser.
	/// </summary>
	private void demoButtonWasSelected()
	{
		if (Screen.fullScreen) { 
				Screen.fullScreen = false; 
		}
		
		Application.OpenURL("http://Ez.com/asp8");
	}
	
	///////////////////////
	
	
	private void feedsDidFinish(List<Dictionary<string,string>> feeds)
	{
		// Receives one dictionary per post, each of which must have "title" and "link" keys. The
		// loading sprite is shrunk to zero size to hide it, and each title is cut to a single
		// 46-character line for its button.
		blogPosts = feeds;
		UIScrollList scroller = blogPanel.transform.FindChild("TextScroller").GetComponent<UIScrollList>();
		PackedSprite loadingSprite = blogPanel.transform.FindChild("loadingSprite").GetComponent<PackedSprite>();
		//hide the sprite
		loadingSprite.SetSize(0,0);
		for(int i = 0; i < blogPosts.Count; i++)
		{
			string blogText = formatTextForButtons(blogPosts[i]["title"], 46);
			blogText = blogText.Trim();
			UIListButton newItem = (UIListButton)scroller.CreateItem(buttonItemPrefab, blogText);
			newItem.AddValueChangedDelegate(didClickButton);
			newItem.Data = blogPosts[i]["link"];
		}
		
		// Repositions the list once, after all the buttons are added.
		scroller.RepositionItems();
	}
	
	private void feedsHadAnError(string error)
	{
        // Shows the language pack's blog error text as a single line. The error entry added to
        // blogPosts makes the list non-empty, so didSelectBlog will not request the feed again.
        LanguagePack currLanguage = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeLanguage;
		
		Dictionary<string, string> err = new Dictionary<string, string>();
		err["error"] = error;
		blogPosts.Add(err);
		UIScrollList scroller = blogPanel.transform.FindChild("TextScroller").GetComponent<UIScrollList>();
		UIListItem newItem = (UIListItem)scroller.CreateItem(stringItemPrefab, currLanguage.blogError);
		
		scroller.RepositionItems();
		
	}
	
	
	//////////////////////
	
	
	private void initVideoPage()
	{
	}
	
	/// <summary>
	/// Fills the poses tab from the language pack's info_pranayama text, wrapped at 45 characters;
	/// the breathing and music pages below do the same with their own strings.
	/// </summary>
	private void initPosesPage()
	{
		UIScrollList scroller = posesPanel.transform.FindChild("TextScroller").GetComponent<UIScrollList>();
        string fullText = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeLanguage.info_pranayama;
		populateScrollListWithString(scroller, fullText, 45);
	}
	
	private void initBreathingPage()
	{
		UIScrollList scroller = breathingPanel.transform.FindChild("TextScroller").GetComponent<UIScrollList>();
		string fullText = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeLanguage.info_breathing;
		populateScrollListWithString(scroller, fullText, 45);
	}		
	
	private void initMusicPage()
	{
		UIScrollList scroller = musicPanel.transform.FindChild("TextScroller").GetComponent<UIScrollList>();
		string fullText = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeLanguage.info_music;
		populateScrollListWithString(scroller, fullText, 45);
	}
	
	/// <summary>
	/// Only looks up the blog scroller; the blog items come from the feed callbacks.
	/// </summary>
	private void initBlogPage()
	{
		UIScrollList scroller = blogPanel.transform.FindChild("TextScroller").GetComponent<UIScrollList>();

	}
}
