/*
 * Switches a menu between six panels. Each didSelect handler passes a page name to activatePage,
 * which maps it to a panel through panelForPage. It deactivates the current panel, activates the
 * new one, broadcasts panelDidBecomeInactive and panelDidBecomeActive to their children, then
 * updates the color and selIndicator child of every button. activePanel_ is the only state. Start
 * hides the panels and opens courses, and menuWillDisappear returns to courses.
 */
using UnityEngine;

public class MenuSelectorController : MonoBehaviour {
    public UIButton coursesButton;
    public UIPanel coursesPanel;

    public UIButton logButton;
    public UIPanel logPanel;

    public UIButton musicButton;
    public UIPanel musicPanel;

    public UIButton communityButton;
    public UIPanel communityPanel;

    public UIButton infoButton;
    public UIPanel infoPanel;

    public UIButton accountButton;
    public UIPanel accountPanel;

    Color activeColor_;
    Color inactiveColor_;
    /// <summary>
    /// Panel currently shown; null until the first activatePage.
    /// </summary>
    UIPanel activePanel_;
    
    public void Start() {
        activePanel_ = null;
        // Both colors come from the courses button and get alpha 0, so the two are the same
        // transparent color and selection shows only through selIndicator.
        activeColor_ = coursesButton.renderer.material.color;
        inactiveColor_ = coursesButton.renderer.material.color;
        activeColor_.a = inactiveColor_.a = 0;

        coursesPanel.gameObject.SetActiveRecursively(false);
        communityPanel.gameObject.SetActiveRecursively(false);        
        logPanel.gameObject.SetActiveRecursively(false);
        musicPanel.gameObject.SetActiveRecursively(false);
        // The info panel is prepared with its page text instead of being deactivated here.
        infoPanel.GetComponent<InfoViewController>().initPageText();
        accountPanel.gameObject.SetActiveRecursively(false);
        
        activatePage("courses");
    }
    
    /// <summary>
    /// Maps a page name to its panel; any other name gives null.
    /// </summary>
    UIPanel panelForPage(string page) {
        UIPanel panel = null;
        if(page == "courses") {
            panel = coursesPanel;
        } else if(page == "log") {
            panel = logPanel;
        } else if(page == "music") {
            panel = musicPanel;
        } else if(page == "community") {
            panel = communityPanel;
        } else if(page == "info") {
            panel = infoPanel;
        } else if(page == "account") {
            panel = accountPanel;
        }
        return panel;
    }
    
    void menuWillDisappear() {
        activatePage("courses");
    }

    /// <summary>
    /// Deactivates the given panel and its children.
    /// </summary>
    public void fadeOutDidComplete(UIPanel panel) {
        panel.gameObject.SetActiveRecursively(false);
    }
    
    void activatePage(string page) {
        UIPanel newPanel = panelForPage(page);
        // Selecting the page already shown does nothing, so no broadcast repeats.
        if(activePanel_ != newPanel) {
            if(activePanel_ != null) {
                // Sent before deactivation and the active message after activation, because
                // BroadcastMessage only reaches active objects.
                activePanel_.gameObject.BroadcastMessage("panelDidBecomeInactive", activePanel_, SendMessageOptions.DontRequireReceiver);
                activePanel_.gameObject.SetActiveRecursively(false);
            }
            activePanel_ = newPanel;
            activePanel_.gameObject.SetActiveRecursively(true);
            activePanel_.gameObject.BroadcastMessage("panelDidBecomeActive", activePanel_, SendMessageOptions.DontRequireReceiver);
            
            // Each button is highlighted, and its indicator shown, only when its page name
            // matches.
            coursesButton.renderer.material.color = page == "courses" ? activeColor_ : inactiveColor_;
            coursesButton.transform.FindChild("selIndicator").gameObject.SetActiveRecursively(page == "courses" ? true : false);
            logButton.renderer.material.color = page == "log" ? activeColor_ : inactiveColor_;
            logButton.transform.FindChild("selIndicator").gameObject.SetActiveRecursively(page == "log" ? true : false);
            musicButton.renderer.material.color = page == "music" ? activeColor_ : inactiveColor_;
            musicButton.transform.FindChild("selIndicator").gameObject.SetActiveRecursively(page == "music" ? true : false);
            communityButton.renderer.material.color = page == "community" ? activeColor_ : inactiveColor_;
            communityButton.transform.FindChild("selIndicator").gameObject.SetActiveRecursively(page == "community" ? true : false);
            infoButton.renderer.material.color = page == "info" ? activeColor_ : inactiveColor_;
            infoButton.transform.FindChild("selIndicator").gameObject.SetActiveRecursively(page == "info" ? true : false);
            accountButton.renderer.material.color = page == "account" ? activeColor_ : inactiveColor_;
            accountButton.transform.FindChild("selIndicator").gameObject.SetActiveRecursively(page == "account" ? true : false);
        }
    }
    
    public void didSelectCourses() {
        activatePage("courses");
    }
    
    public void didSelectSessions() {
        activatePage("sessions");
    }
    
    public void didSelectLog() {
        
        activatePage("log");
    }
    
    public void didSelectMusic() {
        activatePage("music");
    }
    
    public void didSelectCommunity() {
        activatePage("community");
    }
    
    public void didSelectInfo() {
        activatePage("info");
    }
    
    public void didSelectAccount() {
        activatePage("account");
    }
}
