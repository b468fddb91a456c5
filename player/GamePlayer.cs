// The start: does the engine player's part. It builds the one scene, registers every view and
// popup prefab with the scripts it holds, starts the game-server stand-in with a server script,
// runs frames and serves the console commands (wait, screen, click, press, type, server, quit).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs.Server;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game from the console. Register maps each prefab name to the scripts and builder
/// callbacks the engine applies. Boot resets the engine, server and ads state, then builds the
/// scene. Main feeds console lines to Execute, which acts on whatever objects are active at that
/// moment. The only state kept here is the server script, which ServerUp reads again.
/// </summary>
public static class GamePlayer
{
    /// <summary>
    /// One prefab name may be registered several times, once with types and once with a callback.
    /// The callbacks below read components such as LobbyScene with GetComponent and use their
    /// fields. So they depend on the types listed for the same name, and on those fields already
    /// pointing at objects in the prefab.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterPrefab("SplashScene", typeof(SplashSceneScript));
        Engine.RegisterPrefab("LoginScene", typeof(LoginSceneScript));
        Engine.RegisterPrefab("SilentScene", typeof(SilentLogin));
        Engine.RegisterPrefab("LobbyView", typeof(LobbyScene), typeof(DynamicScrollView), typeof(Blur));
        Engine.RegisterPart("LobbyView", "titleBar", typeof(titleBarScript));
        Engine.RegisterHiddenPart("LobbyView", "lobbyTutorialView", typeof(PagerScript));
        Engine.RegisterHiddenPart("LobbyView", "tutorialView", typeof(TuroialsScript));
        // the guest language picker: shown by the code, holding its list, loader and title
        Engine.RegisterHiddenPart("LobbyView", "languageView");
        Engine.RegisterHiddenPart("LobbyView", "onlinePlayerPopupImage");
        // The language loader, cells panel and title are moved under languageView, so showing or
        // hiding that one object shows or hides them together. SetParent with false keeps their
        // local position, rotation and scale relative to the new parent.
        Engine.RegisterPrefab("LobbyView", go =>
        {
            var view = go.GetComponent<LobbyScene>();
            foreach (Component part in new Component[] { view.languageLoading, view.languageCellsPanel, view.selectLanguageText })
                part.transform.SetParent(view.languageView.transform, false);
            // the online player popup holds its picture, flag, name and buttons
            foreach (Component part in new Component[] { view.onlinePopupPlayerImage, view.onlinePopupFlagImage, view.onlinePopupText, view.onlinePopupChallengeButton, view.onlinePopupAddButton })
                part.transform.SetParent(view.onlinePlayerPopupImage.transform, false);
            // the XP bar's text and filling are the title bar's own
            var bar = view.titleBar.GetComponent<titleBarScript>();
            // The view's own bar objects are destroyed at once, and the two fields are then
            // pointed at the title bar's progressBar and filling. Any later write through
            // progressBarText or progressBarImageFilling then lands on the title bar.
            UnityEngine.Object.DestroyImmediate(view.progressBarText.gameObject);
            UnityEngine.Object.DestroyImmediate(view.progressBarImageFilling.gameObject);
            view.progressBarText = bar.progressBar;
            view.progressBarImageFilling = bar.filling;
            // the multiplayer tutorial opens on its first page, with no way back
            view.tutorialView.GetComponent<TuroialsScript>().backButton.gameObject.SetActive(false);
        });
        Engine.RegisterPrefab("MapScene", typeof(GameControl), typeof(GameLevelSingletonSctipt), typeof(LevelControl));
        Engine.RegisterPart("MapScene", "titleBar", typeof(titleBarScript));
        // Each of the four map sections gets the same LevelNodes callback, which turns off the
        // first ten buttons under its child 0.
        foreach (string pattern in new[] { "LevelsStartPattern1", "LevelsPattern1", "LevelsPattern2", "LevelsEndPattern2" })
            Engine.RegisterPart("MapScene", pattern, LevelNodes);
        Engine.RegisterHiddenPart("MapScene", "tutorialView", typeof(TutorialScript));
        // Unset destroys the heartPopup part outright, so the field starts with nothing in it.
        Engine.RegisterPart("MapScene", "heartPopup", Unset);
        Engine.RegisterPrefab("SingleModeScene", typeof(SingleModeScript));
        Engine.RegisterPart("SingleModeScene", "titleBar", typeof(titleBarScript));
        foreach (string panel in new[] { "QuestionPanel", "resultPanel", "questionTutorialCanvas" })
            Engine.RegisterHiddenPart("SingleModeScene", panel);
        Engine.RegisterPrefab("MultiGameScene - Panel", typeof(GameScenePlayScript), typeof(GameSceneHexas), typeof(GameSceneTimerScript),
            typeof(GameSceneWeaponsScript), typeof(GameScenePlayersScript), typeof(GameSceneSettingsScript));
        Engine.RegisterPart("MultiGameScene - Panel", "titleBar", typeof(titleBarScript));
        Engine.RegisterPart("MultiGameScene - Panel", "turnPopupPanel", typeof(GameSceneTurnScript));
        foreach (string shared in new[] { "gameScenePanel", "loadingView", "blueTimerText" })
            Engine.RegisterPart("MultiGameScene - Panel", shared);
        Engine.RegisterHiddenPart("MultiGameScene - Panel", "questionPanel", typeof(GameSceneQuestionScript));
        // the question's intro overlay: the panel's child 7, which the code hides once the intro has played
        Engine.RegisterPart("MultiGameScene - Panel", "questionPanel", panel =>
        {
            Transform intro = new GameObject("introImage").transform;
            intro.SetParent(panel.transform, false);
            intro.SetSiblingIndex(7);
        });
        Engine.RegisterHiddenPart("MultiGameScene - Panel", "resultPanel", typeof(GameSceneResultScript), typeof(MGParicleSystem));
        Engine.RegisterPrefab("WaitingView", typeof(WaitingScene));
        Engine.RegisterHiddenPart("WaitingView", "searchButton");
        Engine.RegisterHiddenPart("WaitingView", "soloButton");
        Engine.RegisterHiddenPart("WaitingView", "noPlayersFoundText");
        Engine.RegisterPrefab("ChallengeView", typeof(ChallengeScene), typeof(InputFieldSimulator), typeof(androidInputReshaper), typeof(androidInputSwaper), typeof(ToggleGroup));
        Engine.RegisterPart("ChallengeView", "textView", typeof(MBInputHelper));
        Engine.RegisterHiddenPart("ChallengeView", "gpsViewGameObject");
        Engine.RegisterPrefab("ChallengeView", go =>
        {
            var view = go.GetComponent<ChallengeScene>();
            // the "turn on location" prompt: its text inside it
            view.gpsEnableText.transform.SetParent(view.gpsViewGameObject.transform, false);
            // Each tuple is a toggle, the name of the view method it calls, and the object passed
            // to that method; here the argument is the panel each list fills.
            Tabs(view, (view.GlobaleToggle, "OpenGlobaleList", view.hexaPanel), (view.FriendsToggle, "OpenFriendsList", view.friendsPanel),
                (view.NearByToggle, "OpenNearByList", view.NearByPanel), (view.FacebookChallengeToggle, "challengeFBFriends", view.FBPanel));
        });
        Engine.RegisterPrefab("Top-10View", typeof(Top10), typeof(ToggleGroup));
        Engine.RegisterPrefab("Top-10View", go =>
        {
            var view = go.GetComponent<Top10>();
            // The languages tab starts on; its handler is added only afterwards, by Tabs.
            view.languagesToggle.isOn = true;
            Tabs(view, (view.languagesToggle, "openLanguagesList", null), (view.hexaToggle, "openHexaFriendsList", null), (view.friendsToggle, "openMyFriendsList", null));
        });
        Engine.RegisterPrefab("ProfileView", typeof(ProfileSceneSript), typeof(ToggleGroup));
        // shown by the code for another player's profile
        foreach (string button in new[] { "challengeButton", "addButton" })
            Engine.RegisterHiddenPart("ProfileView", button);
        Engine.RegisterPrefab("ProfileView", go =>
        {
            var view = go.GetComponent<ProfileSceneSript>();
            view.rateLanguageToggle.isOn = true;
            // The three tabs call the same getFriends method, told apart by the integer 1, 2 or 3.
            Tabs(view, (view.rateLanguageToggle, "getFriends", 1), (view.rateHexaToggle, "getFriends", 2), (view.rateFriendToggle, "getFriends", 3));
        });
        // the statistics cell: its rings (lose, draw, win, all) carry LifeBars
        Engine.RegisterPrefab("PointsCell", go =>
        {
            // Three rings sit three levels down, under children 0, 1 and 2 (go/0/0/0, go/1/0/0,
            // go/2/0/0). The fourth is only two levels down, under child 4 (go/4/0). Child 3 gets
            // no LifeBar.
            foreach (Transform ring in new[] { go.transform.GetChild(0).GetChild(0).GetChild(0), go.transform.GetChild(1).GetChild(0).GetChild(0),
                go.transform.GetChild(2).GetChild(0).GetChild(0), go.transform.GetChild(4).GetChild(0) })
                ring.gameObject.AddComponent<LifeBar>();
        });
        Engine.RegisterPrefab("NotificationView", typeof(NotificationsScript), typeof(ToggleGroup));
        Engine.RegisterPrefab("NotificationView", go =>
        {
            var view = go.GetComponent<NotificationsScript>();
            view.systemToggleButton.isOn = true;
            Tabs(view, (view.systemToggleButton, "getSystemNotificationList", view.systemNotificaionGrid),
                (view.friendsToggleButton, "getFriendsNotificationList", view.friendsNotificationGrid),
                (view.challengeToggleButton, "getChallengeNotificationList", view.challengeNotificationGrid));
        });
        Engine.RegisterPrefab("inviteFriendsView", typeof(InviteScene));
        Engine.RegisterPrefab("SettingsView", typeof(SettingsScript));
        Engine.RegisterPrefab("newStore", typeof(newStoreScript), typeof(ToggleGroup));
        Engine.RegisterPrefab("newStore", go =>
        {
            var view = go.GetComponent<newStoreScript>();
            view.featuredToggle.isOn = true;
            Tabs(view, (view.featuredToggle, "openFeaturedList", null), (view.liveToggle, "openliveList", null),
                (view.doubleToggle, "opendoubleList", null), (view.coinToggle, "openCoinList", null));
        });
        Engine.RegisterHiddenPart("newStore", "rewardPanel", typeof(RewardScript));
        Engine.RegisterPrefab("NewStoreScene", typeof(Store));
        Engine.RegisterPrefab("Free Coins - Panel", typeof(FreeCoinsScript));
        Engine.RegisterPrefab("Mail - Panel", typeof(MailConfirmationScript));
        Engine.RegisterHiddenPart("Mail - Panel", "mailInsertPanel");
        Engine.RegisterHiddenPart("Mail - Panel", "mailValidationMessageImage");
        // its two panels in the popup (mailConfirmationPanel is the popup's own object), each holding its own texts and fields
        Engine.RegisterPrefab("Mail - Panel", go =>
        {
            var mail = go.GetComponent<MailConfirmationScript>();
            foreach (Component part in new Component[] { mail.mailNotificationText, mail.descriptionText, mail.inputField, mail.warningImage })
                part.transform.SetParent(mail.mailInsertPanel.transform, false);
            foreach (Component part in new Component[] { mail.resetInputField, mail.resetWarningImage, mail.resetButtonText, mail.resendButtonText })
                part.transform.SetParent(mail.mailValidationMessageImage.transform, false);
            // Once the two panels have taken their parts, the separate mailConfirmationPanel
            // object is destroyed and the field is pointed at the popup root's own Image. A root
            // without an Image would leave the field null.
            UnityEngine.Object.DestroyImmediate(mail.mailConfirmationPanel.gameObject);
            mail.mailConfirmationPanel = go.GetComponent<Image>();
        });
        Engine.RegisterPrefab("QuestionForm - Panel", typeof(QuestionFormScript));
        foreach (string part in new[] { "categoryListPanel", "questionErrorImage", "answer1ErrorImage", "answer2ErrorImage", "answer3ErrorImage", "answer4ErrorImage", "categoriesErrorImage" })
            Engine.RegisterHiddenPart("QuestionForm - Panel", part);
        Engine.RegisterPrefab("GPS - Panel", typeof(GPSScript));
        Engine.RegisterPrefab("Congratulation - Panel", typeof(CongratzScript));
        Engine.RegisterPrefab("Gift Timer - Panel", typeof(HeartTimerScript));
        Engine.RegisterPrefab("Reward - Panel", typeof(RewardScript));
        Engine.RegisterPrefab("TutorialnewFeatures - Panel", typeof(pagerscriptfornewfeatures));
        Engine.RegisterPrefab("Tutorial - Panel (1)", typeof(TutorialScript));
        Engine.RegisterPrefab("leagueTutorial - Panel", typeof(TutorialScript));
        // the guest language picker's cell: its images and label, reached by child index
        Engine.RegisterPrefab("LanguageCell", cell => { Child(cell, "0", "Background", typeof(Image)); Child(cell, "0/0", "Checkmark", typeof(Image)); Child(cell, "1", "flag", typeof(Image)); Child(cell, "2", "Label", typeof(Text)); });
        // the challenge / friend-request popup (its close button shown only for requests) and the heart-request popup
        Engine.RegisterPrefab("ChallengePanel", go =>
        {
            // Row names the first seven children of the popup's child 0 in this order, so each
            // name's position is its index: avatar is 0 and closeButton is 6.
            Row(go.transform.GetChild(0), ("avatar", typeof(Image)), ("flag", typeof(Image)), ("message", typeof(Text)), ("name", typeof(Text)),
                ("acceptButton", typeof(Button)), ("rejectButton", typeof(Button)), ("closeButton", typeof(Button)));
            // Child 6 is the closeButton named just above; it starts hidden.
            go.transform.GetChild(0).GetChild(6).gameObject.SetActive(false);
        });
        Engine.RegisterPrefab("GiftRecievedAction - Panel", go => Row(go.transform.GetChild(0), ("avatar", typeof(Image)), ("flag", typeof(Image)),
            ("message", typeof(Text)), ("name", typeof(Text)), ("acceptButton", typeof(Button)), ("rejectButton", typeof(Button))));
        // the promo-code popup: its text, Send button, code field and cancel button
        Engine.RegisterPrefab("popupPanel", go => Row(go.transform.GetChild(0), ("popupText", typeof(Text)), ("doneButton", typeof(Button)),
            ("codeInputField", typeof(InputField)), ("cancelButton", typeof(Button))));
        Engine.RegisterPrefab("HexaCell", typeof(HexaCell));
        Engine.RegisterPrefab("HexaCell-New", typeof(HexaCell_NEW));
    }

    // a map section: a row of ten level nodes, each a Button with its number Text, locked until the map unlocks it
    static void LevelNodes(GameObject pattern)
    {
        // Needs at least ten children under the section's child 0; with fewer, GetChild fails for
        // the missing index and the callback throws.
        for (int i = 0; i < 10; i++) pattern.transform.GetChild(0).GetChild(i).GetComponent<Button>().interactable = false;
    }

    // an inner object of a prefab that the code reaches by child indices ("0/4"), named, carrying these components
    static void Child(GameObject root, string path, string name, params Type[] components)
    {
        Transform t = root.transform;
        // Each segment goes through int.Parse, so an empty path or a non-numeric segment throws a
        // FormatException before anything is renamed.
        foreach (string i in path.Split('/')) t = t.GetChild(int.Parse(i));
        t.gameObject.name = name;
        foreach (Type type in components) t.gameObject.AddComponent(type);
    }

    // a field the inspector leaves empty: the code sets it at run time
    static void Unset(GameObject part) { UnityEngine.Object.DestroyImmediate(part); }

    // a view's tab toggles, one group, each calling its handler with the object the inspector gave
    static void Tabs(MonoBehaviour view, params (Toggle toggle, string method, object argument)[] tabs)
    {
        // All toggles join the one ToggleGroup on the view, which the prefab registrations above
        // add beside each view's script. Without that component, group would be set to null.
        foreach (var (toggle, method, argument) in tabs)
        {
            toggle.group = view.GetComponent<ToggleGroup>();
            toggle.onValueChanged.AddPersistentListener(view, method, argument);
        }
    }

    /// <summary>
    /// Names the first children.Length children of row by position, children[0] for child 0 and so
    /// on. Children past the list keep their names, and a row with fewer children than names fails
    /// at GetChild.
    /// </summary>
    static void Row(Component row, params (string name, Type type)[] children)
    {
        for (int i = 0; i < children.Length; i++)
        {
            row.transform.GetChild(i).gameObject.name = children[i].name;
            row.transform.GetChild(i).GetComponent(children[i].type);
        }
    }

    // the one scene, as its file would build it
    static string script;

    public static void Boot(string serverScript)
    {
        // Kept so that ServerUp, called again by the "server up" command, restarts the server with
        // the same script.
        script = serverScript;
        // Order matters here. The engine and sceneManager are cleared before Register adds the
        // prefabs again. The server is reset, and started when a script was given, before
        // BuildScene spawns the scene's objects.
        Engine.Reset();
        GlobalScript.sceneManager = null;
        Register();
        GameServer.Reset();
        // With no script, no server starts here; a later "server up" still calls ServerUp, passing
        // a null script.
        if (serverScript != null) ServerUp();
        GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
        BuildScene();
        // Only BuildScene is assigned to Application.Reload, so a reload respawns the scene's
        // objects without repeating the registration or the server reset above.
        Application.Reload = BuildScene;
    }

    // the server stand-in at the address the Remote Config settings give
    static void ServerUp()
    {
        // Host and port are read from the Remote Config values HostIP and ServerPort; a port value
        // that is not an integer makes int.Parse throw.
        GameServer.Start(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("HostIP").StringValue,
            int.Parse(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("ServerPort").StringValue), script);
    }

    static void BuildScene()
    {
        Engine.Spawn("lobbyMusic", typeof(AudioSource), typeof(backgroundMusic));
        Engine.Spawn("InApp - Payment", typeof(InAppPaymentScript), typeof(CompleteProject.Purchaser));
        // The camera carries SceneManager, whose cell prefab fields are laid out below.
        GameObject camera = Engine.Spawn("Main Camera", typeof(Camera), typeof(AudioSource), typeof(Blur), typeof(VideoAdsScript),
            typeof(SceneManager), typeof(InviteFriendsScript));
        // Unity's Camera.main looks up cameras by the MainCamera tag.
        camera.tag = "MainCamera";
        camera.GetComponent<Blur>().enabled = false; // off in the scene: src turns it on for popups
        // the list-row prefabs, laid out as the lists read them (Texts name, title; Buttons row, add, challenge)
        SceneManager manager = camera.GetComponent<SceneManager>();
        Engine.MakeAsset(manager.playersCellDataButton.gameObject);
        Engine.MakeAsset(manager.NotificationCenterCell.gameObject);
        // Child indices 0 to 9 of the player cell are named, in order: avatar, name, title, score,
        // flag, addButton, challengeButton, badge, mask and rank. The notification cell below gets
        // six names the same way.
        Row(manager.playersCellDataButton, ("avatar", typeof(Image)), ("name", typeof(Text)), ("title", typeof(Text)), ("score", typeof(Text)),
            ("flag", typeof(Image)), ("addButton", typeof(Button)), ("challengeButton", typeof(Button)), ("badge", typeof(Image)), ("mask", typeof(Image)), ("rank", typeof(Text)));
        Row(manager.NotificationCenterCell, ("unread", typeof(Image)), ("name", typeof(Text)), ("title", typeof(Text)), ("okButton", typeof(Button)),
            ("avatar", typeof(Image)), ("cancelButton", typeof(Button)));
    }

    public static void Main(string[] args)
    {
        // The first command-line argument, if any, is the server script; without one, Boot gets
        // null and starts no server.
        Boot(args.Length > 0 ? args[0] : null);
        // One run of 0.1 seconds happens before the first command is read.
        Engine.Run(0.1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // quit is checked here, after trimming, so that the loop ends and Engine.Quit runs
            // once. End of input ends the loop the same way.
            if (line.Trim() == "quit") break;
            Execute(line, Console.Out);
        }
        Engine.Quit();
    }

    public static void Execute(string line, TextWriter output)
    {
        // The split stops at the first space, so the rest keeps its own spaces: "type nameField
        // John Smith" gives "type" and "nameField John Smith".
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string rest = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "": break;
            // The invariant culture makes "0.5" parse as half a second under any locale. This
            // parse is not inside Act, so a bad number throws out of Execute.
            case "wait": Engine.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "screen": Screen(output); break;
            // click, press and type run through Act, so a failure is reported and a frame still
            // passes.
            case "click": Act(output, () => Click(rest, output)); break;
            case "press": Act(output, () => Press(rest, output)); break;
            case "type": Act(output, () => Type(rest, output)); break;
            case "server":
                if (rest == "down") GameServer.Stop();
                else if (rest == "up") ServerUp();
                else Act(output, () => GameServer.Push(rest));
                break;
            case "quit": Engine.Quit(); break;
            default: output.WriteLine("unknown command: " + parts[0]); break;
        }
    }

    // an action runs inside the frame loop, then a frame passes
    static void Act(TextWriter output, Action action)
    {
        // Press calls handlers through MethodInfo.Invoke, which wraps their exceptions in
        // TargetInvocationException. The inner exception is reported, so the handler's own error
        // shows.
        try { action(); }
        catch (TargetInvocationException ex) { Engine.Report(ex.InnerException ?? ex); }
        catch (Exception ex) { Engine.Report(ex); }
        // The frame runs even when the action threw, so work started before the failure still
        // advances.
        Engine.Frame();
    }

    static string Path(Component c)
    {
        // For example, "/Main Camera/parentPanel/LobbyView/titleBar" becomes
        // "/LobbyView/titleBar". Only these two panels are shortened, so blurPanel paths print in
        // full.
        return Engine.PathOf(c.gameObject).Replace("/Main Camera/parentPanel/", "/").Replace("/Main Camera/toastsPanel/", "/");
    }

    // the open views and popups: what is under the scene manager's view and toast panels
    static void Screen(TextWriter output)
    {
        SceneManager manager = GlobalScript.sceneManager;
        // Until a SceneManager is known, the command prints nothing.
        if (manager == null) return;
        // the view panel, the modal panel over it and the toasts
        Transform[] panels = { manager.parentPanel.transform, manager.blurPanel.transform, manager.toastsPanel.transform };
        // Only active objects strictly inside one of the three panels are listed; the second test
        // leaves out the panels themselves.
        foreach (GameObject go in Engine.AllObjects().Where(g => g.activeInHierarchy
            && panels.Any(p => g.transform.IsChildOf(p) && g.transform != p)))
        {
            // A direct child of a panel is a whole view or popup, so its name is printed as a
            // header before its own components.
            if (panels.Contains(go.transform.parent))
                output.WriteLine("== " + go.name + " ==");
            foreach (Component c in go.GetComponents<Component>())
            {
                // Texts print only when enabled and non-empty. Buttons always print, marked
                // disabled when not interactable or when the component is off. Toggles and input
                // fields print only when enabled.
                if (c is Text t && t.enabled && t.text.Length > 0) output.WriteLine(Path(c) + ": " + t.text);
                else if (c is Button b) output.WriteLine(Path(c) + " [button" + (b.interactable && b.enabled ? "" : ", disabled") + "]");
                else if (c is Toggle g && g.enabled) output.WriteLine(Path(c) + " [toggle " + (g.isOn ? "on" : "off") + "]");
                else if (c is InputField f && f.enabled) output.WriteLine(Path(c) + " [input] " + f.text);
            }
        }
    }

    static T Named<T>(string name) where T : Component
    {
        // An object matches by its name, or by a path ending in "/" plus the given text, so
        // "titleBar/backButton" picks that button inside a title bar. Of all matches carrying a T,
        // the last one in AllObjects order is returned.
        return Engine.AllObjects().Where(g => g.activeInHierarchy && (g.name == name || Engine.PathOf(g).EndsWith("/" + name)))
            .Select(g => g.GetComponents<T>().FirstOrDefault()).LastOrDefault(c => c != null);
    }

    static void Click(string name, TextWriter output)
    {
        // A name is looked up as a button first; a toggle of the same name is used only when no
        // interactable button matches.
        Button button = Named<Button>(name);
        Toggle toggle = Named<Toggle>(name);
        if (button != null && button.interactable) button.onClick.Invoke();
        else if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
        else output.WriteLine("no active button or toggle: " + name);
    }

    static void Press(string rest, TextWriter output)
    {
        string[] parts = rest.Split(new[] { ' ' }, 2);
        // The command takes "Script.method" or "Script[n].method", then an optional argument after
        // a space. A target without a dot fails at target[1], and Act reports it.
        string[] target = parts[0].Split('.');
        // Script[n]: the nth active one in scene order (the board's cells), else the last
        string[] indexed = target[0].TrimEnd(']').Split('[');
        var scripts = Engine.AllObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(m => m.GetType().Name == indexed[0] && m.enabled).ToList();
        // With an index, ElementAtOrDefault gives null when n is past the end, which the next line
        // reports. Index 0 is the first match in AllObjects order.
        MonoBehaviour script = indexed.Length > 1 ? scripts.ElementAtOrDefault(int.Parse(indexed[1])) : scripts.LastOrDefault();
        if (script == null) { output.WriteLine("no active script: " + target[0]); return; }
        // billing and native answers are the stand-ins' to give, not a button's
        if (new[] { "pluginCallBack", "Purchased", "ProcessPurchase", "OnPurchaseFailed" }.Contains(target[1])) { output.WriteLine("not a button's handler: " + parts[0]); return; }
        // The method is chosen by name and by parameter count: one parameter when an argument
        // follows, none otherwise. Public and private instance methods both qualify, and among
        // overloads the first one reflection returns wins.
        MethodInfo method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == target[1] && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
        if (method == null) { output.WriteLine("no method: " + parts[0]); return; }
        object[] args = parts.Length > 1 ? new[] { Argument(script, parts[1], method.GetParameters()[0].ParameterType) } : new object[0];
        object result = method.Invoke(script, args);
        // Calling a method that returns an IEnumerator only builds its routine, so it is started
        // here on the script to make it run.
        if (result is System.Collections.IEnumerator routine) script.StartCoroutine(routine);
    }

    // an inspector argument: the object in the script's field of that name; else the text converted
    // an object argument is the script's field of that name, else the active object of that name
    static object Argument(MonoBehaviour script, string text, Type type)
    {
        // For Unity object parameters, the text is first tried as the name of a public field on
        // the script, and that field's value is passed as it is.
        FieldInfo field = typeof(UnityEngine.Object).IsAssignableFrom(type) ? script.GetType().GetField(text) : null;
        if (field != null) return field.GetValue(script);
        // Every GameObject has a Transform, so searching for Transform finds any active object of
        // that name.
        if (type == typeof(GameObject)) return Named<Transform>(text)?.gameObject;
        // The named object's first component is found, then the component of the wanted type on
        // the same object.
        if (typeof(Component).IsAssignableFrom(type)) return Named<Component>(text)?.GetComponent(type);
        // Anything else is converted from the text, as "2" to the integer 2 for a method taking an
        // int.
        return Convert.ChangeType(text, type);
    }

    static void Type(string rest, TextWriter output)
    {
        string[] parts = rest.Split(new[] { ' ' }, 2);
        string text = parts.Length > 1 ? parts[1] : "";
        // While the native keyboard is open, the text goes to BridgeClass.TypeText and the field
        // name is ignored.
        if (BridgeClass.KeyboardOpen) { BridgeClass.TypeText(text); return; }
        InputField field = Named<InputField>(parts[0]);
        if (field == null) { output.WriteLine("no active input field: " + parts[0]); return; }
        // The text is set and onEndEdit is called with it, as when a user finishes editing.
        field.text = text;
        field.onEndEdit.Invoke(text);
    }
}
