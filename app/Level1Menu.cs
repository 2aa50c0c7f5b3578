// Level 1's menu, under the notification target: the menu bar with its title and panel, the page
// selector with its page buttons and pages (courses, log, music, community, info, account), and the
// setup view of the session's poses. Each control sends the handler that its script has.
using System.Linq;
using UnityEngine;

public static partial class Levels
{
    /// <summary>
    /// The target must already hold "Cameras/Menu" and "Cameras/detailTexture", and app.skins and
    /// app.eventManager must be set, because the code below reads all of them.
    /// </summary>
    internal static void BuildLevel1Menu(GameObject target, ApplicationController app)
    {
        GameObject bar = Obj("menuBar", target, typeof(MenuBarResponder));
        var menuBar = bar.GetComponent<MenuBarResponder>();
        // Transform.Find returns null if the cameras are missing, and GetComponent then throws.
        menuBar.menuCamera = target.transform.Find("Cameras/Menu").GetComponent<Camera>();
        // The title button is kept, because the setup view takes it as its menuActivator at the
        // end.
        GameObject title = Control<UIButton>("menuTitle", bar, menuBar, "didSelectMenuTitle").gameObject;
        // The menu panel starts hidden.
        Obj("menuPanel", bar, typeof(MeshRenderer), typeof(UIPanel)).SetActive(false);

        // The list items that the info and setup views copy, and the blog feed's reader.
        GameObject prefabs = Obj("prefabs", null);
        // These two templates are handed to the info and setup controllers as their item prefabs.
        GameObject stringItem = Obj("stringItem", prefabs, typeof(MeshRenderer), typeof(UIListItem));
        GameObject buttonItem = Obj("buttonItem", prefabs, typeof(MeshRenderer), typeof(UIListButton));
        // Hiding the prefabs root after its children exist leaves the templates inactive in the
        // hierarchy, so they never show.
        prefabs.SetActive(false);
        // This feed reader is made with no parent and nothing below holds it.
        Obj("rssObject", null, typeof(InteractiveRSSUtility));

        GameObject menu = Obj("menu", target, typeof(MenuSelectorController));
        var selector = menu.GetComponent<MenuSelectorController>();
        // A page button is named page + "Button", for example "coursesButton". It sends its
        // handler to the selector and has a "selIndicator" child.
        UIButton PageButton(string page, string method)
        {
            UIButton button = Control<UIButton>(page + "Button", menu, selector, method);
            Obj("selIndicator", button.gameObject, typeof(MeshRenderer));
            return button;
        }
        selector.coursesButton = PageButton("courses", "didSelectCourses");
        selector.logButton = PageButton("log", "didSelectLog");
        selector.musicButton = PageButton("music", "didSelectMusic");
        selector.communityButton = PageButton("community", "didSelectCommunity");
        selector.infoButton = PageButton("info", "didSelectInfo");
        selector.accountButton = PageButton("account", "didSelectAccount");
        // BuildCourses takes app so that it can read the disabled skin.
        selector.coursesPanel = BuildCourses(menu, app);
        selector.logPanel = BuildLog(menu, app);
        selector.musicPanel = BuildMusic(menu);
        // The community page is built here in place: a panel whose controller holds a single
        // label.
        GameObject community = Obj("community", menu, typeof(UIPanel), typeof(CommunityViewController));
        community.GetComponent<CommunityViewController>().communityLabel = Label("label", community);
        selector.communityPanel = community.GetComponent<UIPanel>();
        // The info page gets both prefabs made above.
        selector.infoPanel = BuildInfo(menu, stringItem, buttonItem);
        GameObject account = Obj("account", menu, typeof(UIPanel), typeof(AccountViewController));
        account.GetComponent<AccountViewController>().accountLine = Label("email", account);
        // The logout button sends logoutWasPressed to the account controller.
        Buttons(account, account.GetComponent<AccountViewController>(), "logout", "logoutWasPressed");
        selector.accountPanel = account.GetComponent<UIPanel>();

        // The setup view is a child of the target, not of the menu, so it does not live among the
        // selector's pages.
        GameObject setup = Obj("setup", target, typeof(SetupViewController));
        var s = setup.GetComponent<SetupViewController>();
        // The pose button also gets the PackedSprite that the controller shows the pose through.
        GameObject pose = Control<UIButton>("pose", setup, s, "didSelectPose").gameObject;
        s.poseView = pose.AddComponent<PackedSprite>();
        // The name label is a child of the poseSelector row, whose left and right buttons step
        // through the poses.
        s.exerciseName = Label("name", Arrows("poseSelector", setup, s, "didSelectPoseLeft", "didSelectPoseRight"));
        s.beginnerPoseMode = Control<UIButton>("beginner", setup, s, "didSelectBeginnerPoseMode").gameObject;
        s.normalPoseMode = Control<UIButton>("normal", setup, s, "didSelectNormalPoseMode").gameObject;
        // The easy and medium modes are each a one-item array holding one button, and hard is
        // empty.
        s.easyMode = new[] { Control<UIButton>("easy", setup, s, "didSelectEasyMode").gameObject };
        s.mediumMode = new[] { Control<UIButton>("medium", setup, s, "didSelectMediumMode").gameObject };
        s.hardMode = new GameObject[0]; // the first commit's hard yoga session holds no exercises
        // exerciseDetail is set to the same object that the lines below fill.
        GameObject detail = s.exerciseDetail = Obj("ExerciseDetail", setup);
        Obj("TextScroller", detail, typeof(UIScrollList));
        Text("titleLabel", detail);
        Text("poseLabel", detail).AddComponent<PoseLabelResponder>();
        Buttons(detail, s, "close", "closePoseWasHit");
        // These "easy" and "normal" share names with the setup buttons above but live under
        // ExerciseDetail, so their Host paths differ.
        s.easySpriteTextDetail = Control<UIButton>("easy", detail, s, "easyWasHitDetail").gameObject;
        s.normalSpriteTextDetail = Control<UIButton>("normal", detail, s, "normalWasHitDetail").gameObject;
        // The detail panel is hidden after it is filled, so it starts off screen with all its
        // children.
        detail.SetActive(false);
        s.stringItemPrefab = stringItem;
        // This is the detail camera's object from Level1, found under the target.
        s.detailTextureRenderer = target.transform.Find("Cameras/detailTexture").gameObject;
        s.menuActivator = title;
    }

    /// <summary>
    /// The courses page is one panel with six groups of views: level selector, common, stock,
    /// custom, edit, create and lite ad.
    /// </summary>
    private static UIPanel BuildCourses(GameObject menu, ApplicationController app)
    {
        GameObject page = Obj("courses", menu, typeof(UIPanel), typeof(CoursesViewController));
        var c = page.GetComponent<CoursesViewController>();
        // Index 1 is the "disabled" skin that BuildLevel1Data puts second.
        c.disabledPieSkin_ = app.skins[1];
        // The level row holds left and right buttons, and its "label" child becomes levelLabel.
        c.levelSelector = Arrows("level", page, c, "didSelectLevelLeft", "didSelectLevelRight");
        c.levelLabel = Label("label", c.levelSelector);

        // These views are common to stock and custom courses: the pie with its arrows, the
        // breaths-per-minute label, and each phase's text and stock count.
        GameObject common = c.commonViews = Obj("common", page);
        c.primaryPie = Obj("pie", common, typeof(MeshRenderer));
        c.pieLeftArrow = Control<UIButton>("pieLeft", common, c, "didSelectPieLeft");
        c.pieRightArrow = Control<UIButton>("pieRight", common, c, "didSelectPieRight");
        c.bpmLabel = Label("bpm", common);
        c.inhaleText = Label("inhaleText", common);
        c.inhaleRetainText = Label("inhaleRetainText", common);
        c.exhaleText = Label("exhaleText", common);
        c.exhaleRetainText = Label("exhaleRetainText", common);
        c.stockInhaleCountLabel = Label("inhaleCount", common);
        c.stockInhaleRetainCountLabel = Label("inhaleRetainCount", common);
        c.stockExhaleCountLabel = Label("exhaleCount", common);
        c.stockExhaleRetainCountLabel = Label("exhaleRetainCount", common);

        // The stock row's duration selector has its own "label" child.
        GameObject stock = c.stockCourseViews = Obj("stock", page);
        c.stockDurationSelector = Arrows("duration", stock, c, "didSelectDurationLeft", "didSelectDurationRight");
        c.durationLabel = Label("label", c.stockDurationSelector);
        // Each toggle gets the two states "unselected" and "selected", in that order.
        c.easyButton = Toggle("easy", stock, c, "didSelectEasy", "unselected", "selected");
        c.mediumButton = Toggle("medium", stock, c, "didSelectMedium", "unselected", "selected");
        c.hardButton = Toggle("hard", stock, c, "didSelectHard", "unselected", "selected");

        GameObject custom = c.customCourseViews = Obj("custom", page);
        // Six custom slots are made. miniPie1 to miniPie6 send didSelectMiniPie1 to
        // didSelectMiniPie6, and each has a "focusRing" child at the same index.
        c.miniPies = new GameObject[6];
        c.miniPieFocusRings = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            c.miniPies[i] = Control<UIButton>("miniPie" + (i + 1), custom, c, "didSelectMiniPie" + (i + 1)).gameObject;
            c.miniPieFocusRings[i] = Obj("focusRing", c.miniPies[i], typeof(MeshRenderer));
        }
        // Both rows are named like the stock row, "duration", and "pause", but they live under
        // "custom", so their paths differ.
        c.customDurationLabel = Label("label", Arrows("duration", custom, c, "didSelectCustomDurationLeft", "didSelectCustomDurationRight"));
        c.customPauseLabel = Label("label", Arrows("pause", custom, c, "didSelectCustomPauseLeft", "didSelectCustomPauseRight"));
        // edit sends didSelectEditCustomPie and clear sends didSelectClearCustomPie.
        Buttons(custom, c, "edit", "didSelectEditCustomPie", "clear", "didSelectClearCustomPie");

        GameObject edit = c.editCustomViews = Obj("edit", page);
        c.customEditPie = Obj("pie", edit, typeof(MeshRenderer));
        c.customBpmLabel = Label("bpm", edit);
        // A row per phase, named after the phase, holds plus and minus buttons. In the
        // InhaleRetain row, plus sends didSelectCustomInhaleRetainPlus.
        GameObject Phase(string phase) { GameObject row = Obj(phase, edit); Buttons(row, c, "plus", "didSelectCustom" + phase + "Plus", "minus", "didSelectCustom" + phase + "Minus"); return row; }
        GameObject inhale = Phase("Inhale"), inhaleRetain = Phase("InhaleRetain"), exhale = Phase("Exhale"), exhaleRetain = Phase("ExhaleRetain");
        // Each phase row also gets a "text" and a "count" label, which fill the aux and custom
        // count fields.
        c.auxInhaleText = Label("text", inhale);
        c.customInhaleCountLabel = Label("count", inhale);
        c.auxInhaleRetainText = Label("text", inhaleRetain);
        c.customInhaleRetainCountLabel = Label("count", inhaleRetain);
        c.auxExhaleText = Label("text", exhale);
        c.customExhaleCountLabel = Label("count", exhale);
        c.auxExhaleRetainText = Label("text", exhaleRetain);
        c.customExhaleRetainCountLabel = Label("count", exhaleRetain);
        Buttons(edit, c, "done", "didSelectDoneEditing");

        GameObject create = c.createNewSessionViews = Obj("create", page);
        c.newSessionNameText = Label("nameText", create);
        // The name field gets no script and no handler. Its typed text is reached through the
        // field itself and its "text" label.
        c.customSessionNameTextField = Control<UITextField>("name", create, null, null);
        c.customSessionNameEntryField = Label("text", c.customSessionNameTextField.gameObject);
        // createText is the label on the create button, which sends didSelectCreateSession.
        c.createText = Label("text", Control<UIButton>("create", create, c, "didSelectCreateSession").gameObject);

        // The lite-version ad holds one buy button, which sends didSelectLiteAd.
        c.liteVersionAdViews = Obj("liteAd", page);
        Buttons(c.liteVersionAdViews, c, "buy", "didSelectLiteAd");
        return page.GetComponent<UIPanel>();
    }

    private static UIPanel BuildLog(GameObject menu, ApplicationController app)
    {
        GameObject page = Obj("log", menu, typeof(UIPanel), typeof(LogViewController));
        var log = page.GetComponent<LogViewController>();
        // This reads the controller set in BuildLevel1, so the server object must be built before
        // the menu.
        log.serverEventController = app.eventManager;
        log.monthLabel = Label("label", Arrows("month", page, log, "didSelectMonthLeft", "didSelectMonthRight"));
        Buttons(page, log, "reset", "didSelectReset");
        log.loadingSprite = Obj("loadingSprite", page, typeof(MeshRenderer), typeof(PackedSprite));
        log.errorText = Text("errorText", page);
        // The calendar: six weeks of seven days, each cell named by its week and day ("00" to "56").
        foreach (string grid in new[] { "DayNumbers", "DayCounts" })
        {
            GameObject cells = Obj(grid, page);
            // i / 7 is the week and i % 7 is the day, so cell 23 is named "32". Both grids get the
            // same 42 names under different parents.
            for (int i = 0; i < 42; i++) Text(i / 7 + "" + i % 7, cells);
        }
        // The lotus grid: a row per stock course, a column per count; five lotus materials by time spent.
        GameObject lotuses = Obj("lotuses", page);
        // There are 35 buttons, 7 rows of 5. i / 5 is the row and i % 5 the column, so i = 34 is
        // "64".
        log.lotuses = Enumerable.Range(0, 35).Select(i => Obj(i / 5 + "" + i % 5, lotuses, typeof(MeshRenderer), typeof(UIButton)).GetComponent<UIButton>()).ToArray();
        // These are five blank materials named lotus0 to lotus4.
        log.materials = Enumerable.Range(0, 5).Select(i => new Material { name = "lotus" + i }).ToArray();
        return page.GetComponent<UIPanel>();
    }

    /// <summary>
    /// Each setting row holds left and right buttons that send their own handler to the music
    /// controller.
    /// </summary>
    private static UIPanel BuildMusic(GameObject menu)
    {
        GameObject page = Obj("music", menu, typeof(UIPanel), typeof(MusicViewController));
        var m = page.GetComponent<MusicViewController>();
        // The language and style rows each carry a "text" and a "value" label.
        GameObject language = Arrows("language", page, m, "languageDidSelectLeftButton", "languageDidSelectRightButton");
        m.languageText = Label("text", language);
        m.languageValue = Label("value", language);
        GameObject style = Arrows("style", page, m, "musicDidSelectLeftButton", "musicDidSelectRightButton");
        m.styleText = Label("text", style);
        m.musicLabel = Label("value", style);
        m.delayLabel = Label("value", Arrows("delay", page, m, "delayDidSelectLeft", "delayDidSelectRight"));
        GameObject foreground = Arrows("foregroundVolume", page, m, "didChangeForegroundVolumeLeft", "didChangeForegroundVolumeRight");
        m.foregroundVolText = Label("text", foreground);
        // The foreground slider gets no handler, while the background slider sends
        // didChangeBackgroundVolume.
        m.foregroundVol = Control<UISlider>("slider", foreground, m, null);
        GameObject background = Arrows("backgroundVolume", page, m, "didChangeBackgroundVolumeLeft", "didChangeBackgroundVolumeRight");
        m.backgroundVolText = Label("text", background);
        m.backgroundVol = Control<UISlider>("slider", background, m, "didChangeBackgroundVolume");
        // The chime toggles use the states "Unchecked" and "Checked", and each has a "text" label
        // child.
        m.chimeBetween = Toggle("chimeBetween", page, m, "chimeBetweenDidChange", "Unchecked", "Checked");
        m.chimeBetweenExercisesText = Label("text", m.chimeBetween.gameObject);
        m.chimeAtEnd = Toggle("chimeAtEnd", page, m, "chimeAtEndDidChange", "Unchecked", "Checked");
        m.chimeAtEndOfWorkoutText = Label("text", m.chimeAtEnd.gameObject);
        // The voice-cue toggle has the same states but no text label.
        m.voiceCues = Toggle("voiceCues", page, m, "voiceCueDidChange", "Unchecked", "Checked");
        m.sceneLabel = Label("scene", page);
        Buttons(page, m, "playSample", "didSelectPlaySample");
        return page.GetComponent<UIPanel>();
    }

    /// <summary>
    /// The info page holds a version label, a send-email button and four tabs, each with its own
    /// scrolling panel.
    /// </summary>
    private static UIPanel BuildInfo(GameObject menu, GameObject stringItem, GameObject buttonItem)
    {
        GameObject page = Obj("info", menu, typeof(UIPanel), typeof(InfoViewController));
        var info = page.GetComponent<InfoViewController>();
        info.stringItemPrefab = stringItem;
        info.buttonItemPrefab = buttonItem;
        info.versionInfo = Label("version", page);
        Buttons(page, info, "sendEmail", "sendEmailWasPressed");
        // A tab is a toggle named name + "Tab" with the states "Normal" and "Active", plus a panel
        // named name that holds a TextScroller and scroll-up and scroll-down buttons. The toggle
        // comes back through out, which writes straight into the info field.
        UIPanel Tab(string name, string method, out UIStateToggleBtn tab)
        {
            tab = Toggle(name + "Tab", page, info, method, "Normal", "Active");
            GameObject panel = Obj(name, page, typeof(UIPanel));
            Obj("TextScroller", panel, typeof(UIScrollList));
            Buttons(panel, info, "scrollUpButton", "didSelectScrollUp", "scrollDownButton", "didSelectScrollDown");
            return panel.GetComponent<UIPanel>();
        }
        info.posesPanel = Tab("poses", "didSelectPoses", out info.posesSelector);
        info.breathingPanel = Tab("breathing", "didSelectBreathing", out info.breathingSelector);
        info.musicPanel = Tab("music", "didSelectMusic", out info.musicSelector);
        info.blogPanel = Tab("blog", "didSelectBlog", out info.blogSelector);
        // Only the blog panel gets a loading sprite, and no field holds it.
        Obj("loadingSprite", info.blogPanel.gameObject, typeof(MeshRenderer), typeof(PackedSprite));
        return page.GetComponent<UIPanel>();
    }

    /// <summary>Buttons under the parent, each sending its method to the script: name, method, name, method…</summary>
    private static void Buttons(GameObject parent, MonoBehaviour script, params string[] namesAndMethods)
    {
        // The strings are read as name and method pairs. An odd count makes the last i + 1 out of
        // range and throws IndexOutOfRangeException after the earlier buttons have been made.
        for (int i = 0; i < namesAndMethods.Length; i += 2) Control<UIButton>(namesAndMethods[i], parent, script, namesAndMethods[i + 1]);
    }

    /// <summary>A row with a "left" and a "right" button.</summary>
    private static GameObject Arrows(string name, GameObject parent, MonoBehaviour script, string left, string right)
    {
        // The row is returned so that the caller can hang a label beside the two buttons.
        GameObject row = Obj(name, parent);
        Buttons(row, script, "left", left, "right", right);
        return row;
    }

    /// <summary>
    /// The states array is stored as given; each caller passes two names, for example "unselected",
    /// "selected".
    /// </summary>
    private static UIStateToggleBtn Toggle(string name, GameObject parent, MonoBehaviour script, string method, params string[] states)
    {
        UIStateToggleBtn toggle = Control<UIStateToggleBtn>(name, parent, script, method);
        toggle.states = states;
        return toggle;
    }
}
