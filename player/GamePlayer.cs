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

public static class GamePlayer
{
    public static void Register()
    {
        Engine.RegisterPrefab("SplashScene", typeof(SplashSceneScript));
        Engine.RegisterPrefab("LoginScene", typeof(LoginSceneScript));
        Engine.RegisterPrefab("SilentScene", typeof(SilentLogin));
        Engine.RegisterPrefab("LobbyView", typeof(LobbyScene), typeof(PagerScript), typeof(TuroialsScript), typeof(DynamicScrollView), typeof(Blur));
        Engine.RegisterPart("LobbyView", "titleBar", typeof(titleBarScript));
        Engine.RegisterPrefab("MapScene", typeof(GameControl), typeof(GameLevelSingletonSctipt), typeof(LevelControl));
        Engine.RegisterPart("MapScene", "titleBar", typeof(titleBarScript));
        Engine.RegisterPrefab("SingleModeScene", typeof(SingleModeScript));
        Engine.RegisterPart("SingleModeScene", "titleBar", typeof(titleBarScript));
        Engine.RegisterPrefab("MultiGameScene - Panel", typeof(GameScenePlayScript), typeof(GameSceneHexas), typeof(GameSceneTimerScript),
            typeof(GameSceneTurnScript), typeof(GameSceneQuestionScript), typeof(GameSceneWeaponsScript), typeof(GameScenePlayersScript),
            typeof(GameSceneSettingsScript), typeof(MGParicleSystem));
        Engine.RegisterPart("MultiGameScene - Panel", "titleBar", typeof(titleBarScript));
        Engine.RegisterPart("MultiGameScene - Panel", "resultPanel", typeof(GameSceneResultScript));
        Engine.RegisterPrefab("WaitingView", typeof(WaitingScene));
        Engine.RegisterPrefab("ChallengeView", typeof(ChallengeScene), typeof(InputFieldSimulator), typeof(androidInputReshaper), typeof(androidInputSwaper), typeof(ToggleGroup));
        Engine.RegisterPart("ChallengeView", "textView", typeof(MBInputHelper));
        Engine.RegisterWiring("ChallengeView", go =>
        {
            var view = go.GetComponent<ChallengeScene>();
            Tabs(view, (view.GlobaleToggle, "OpenGlobaleList", view.hexaPanel), (view.FriendsToggle, "OpenFriendsList", view.friendsPanel),
                (view.NearByToggle, "OpenNearByList", view.NearByPanel), (view.FacebookChallengeToggle, "challengeFBFriends", view.FBPanel));
        });
        Engine.RegisterPrefab("Top-10View", typeof(Top10), typeof(ToggleGroup));
        Engine.RegisterWiring("Top-10View", go =>
        {
            var view = go.GetComponent<Top10>();
            view.languagesToggle.isOn = true;
            Tabs(view, (view.languagesToggle, "openLanguagesList", null), (view.hexaToggle, "openHexaFriendsList", null), (view.friendsToggle, "openMyFriendsList", null));
        });
        Engine.RegisterPrefab("ProfileView", typeof(ProfileSceneSript), typeof(ToggleGroup));
        Engine.RegisterWiring("ProfileView", go =>
        {
            var view = go.GetComponent<ProfileSceneSript>();
            view.rateLanguageToggle.isOn = true;
            Tabs(view, (view.rateLanguageToggle, "getFriends", 1), (view.rateHexaToggle, "getFriends", 2), (view.rateFriendToggle, "getFriends", 3));
        });
        // the statistics cell: its rings (lose, draw, win, all) carry LifeBars
        Engine.RegisterWiring("PointsCell", go =>
        {
            foreach (Transform ring in new[] { go.transform.GetChild(0).GetChild(0).GetChild(0), go.transform.GetChild(1).GetChild(0).GetChild(0),
                go.transform.GetChild(2).GetChild(0).GetChild(0), go.transform.GetChild(4).GetChild(0) })
                ring.gameObject.AddComponent<LifeBar>();
        });
        Engine.RegisterPrefab("NotificationView", typeof(NotificationsScript), typeof(ToggleGroup));
        Engine.RegisterWiring("NotificationView", go =>
        {
            var view = go.GetComponent<NotificationsScript>();
            view.systemToggleButton.isOn = true;
            Tabs(view, (view.systemToggleButton, "getSystemNotificationList", view.systemNotificaionGrid),
                (view.friendsToggleButton, "getFriendsNotificationList", view.friendsNotificationGrid),
                (view.challengeToggleButton, "getChallengeNotificationList", view.challengeNotificationGrid));
        });
        Engine.RegisterPrefab("inviteFriendsView", typeof(InviteScene));
        Engine.RegisterPrefab("newStore", typeof(newStoreScript));
        Engine.RegisterPart("newStore", "rewardPanel", typeof(RewardScript));
        Engine.RegisterPrefab("NewStoreScene", typeof(Store));
        Engine.RegisterPrefab("Free Coins - Panel", typeof(FreeCoinsScript));
        Engine.RegisterPrefab("Mail - Panel", typeof(MailConfirmationScript));
        Engine.RegisterPrefab("QuestionForm - Panel", typeof(QuestionFormScript));
        Engine.RegisterPrefab("GPS - Panel", typeof(GPSScript));
        Engine.RegisterPrefab("Congratulation - Panel", typeof(CongratzScript));
        Engine.RegisterPrefab("Gift Timer - Panel", typeof(HeartTimerScript));
        Engine.RegisterPrefab("Reward - Panel", typeof(RewardScript));
        Engine.RegisterPrefab("TutorialnewFeatures - Panel", typeof(pagerscriptfornewfeatures));
        Engine.RegisterPrefab("Tutorial - Panel (1)", typeof(TutorialScript));
        Engine.RegisterPrefab("leagueTutorial - Panel", typeof(TutorialScript));
        Engine.RegisterPrefab("HexaCell", typeof(HexaCell));
        // the challenge / friend-request popup (its close button shown only for requests) and the heart-request popup
        Engine.RegisterWiring("ChallengePanel", go =>
        {
            Row(go.transform.GetChild(0), ("avatar", typeof(Image)), ("flag", typeof(Image)), ("message", typeof(Text)), ("name", typeof(Text)),
                ("acceptButton", typeof(Button)), ("refuseButton", typeof(Button)), ("closeButton", typeof(Button)));
            go.transform.GetChild(0).GetChild(6).gameObject.SetActive(false);
        });
        Engine.RegisterWiring("GiftRecievedAction - Panel", go => Row(go.transform.GetChild(0), ("avatar", typeof(Image)), ("flag", typeof(Image)),
            ("message", typeof(Text)), ("name", typeof(Text)), ("acceptButton", typeof(Button)), ("refuseButton", typeof(Button))));
        Engine.RegisterPrefab("HexaCell-New", typeof(HexaCell_NEW));
    }

    // a view's tab toggles, one group, each calling its handler with the object the inspector gave
    static void Tabs(MonoBehaviour view, params (Toggle toggle, string method, object argument)[] tabs)
    {
        foreach (var (toggle, method, argument) in tabs)
        {
            toggle.group = view.GetComponent<ToggleGroup>();
            toggle.onValueChanged.AddPersistentListener(view, method, argument);
        }
    }

    static void Row(Component row, params (string name, Type type)[] children)
    {
        for (int i = 0; i < children.Length; i++)
        {
            row.transform.GetChild(i).gameObject.name = children[i].name;
            row.transform.GetChild(i).GetComponent(children[i].type);
        }
    }

    // the one scene, as its file would build it
    public static void Boot(string serverScript)
    {
        Engine.Reset();
        GlobalScript.sceneManager = null;
        Register();
        GameServer.Reset();
        if (serverScript != null)
            GameServer.Start(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("HostIP").StringValue,
                int.Parse(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("ServerPort").StringValue), serverScript);
        BuildScene();
        Application.Reload = BuildScene;
    }

    static void BuildScene()
    {
        Engine.Spawn("lobbyMusic", typeof(AudioSource), typeof(backgroundMusic));
        Engine.Spawn("InApp - Payment", typeof(InAppPaymentScript), typeof(CompleteProject.Purchaser));
        GameObject camera = Engine.Spawn("Main Camera", typeof(Camera), typeof(AudioSource), typeof(Blur), typeof(VideoAdsScript),
            typeof(SceneManager), typeof(InviteFriendsScript));
        camera.tag = "MainCamera";
        camera.GetComponent<Blur>().enabled = false; // the scene saves the effect switched off
        // the list-row prefabs, laid out as the lists read them (Texts name, title; Buttons row, add, challenge)
        SceneManager manager = camera.GetComponent<SceneManager>();
        Engine.MakeAsset(manager.playersCellDataButton.gameObject);
        Engine.MakeAsset(manager.NotificationCenterCell.gameObject);
        Row(manager.playersCellDataButton, ("avatar", typeof(Image)), ("name", typeof(Text)), ("title", typeof(Text)), ("score", typeof(Text)),
            ("flag", typeof(Image)), ("addButton", typeof(Button)), ("challengeButton", typeof(Button)), ("badge", typeof(Image)), ("mask", typeof(Image)), ("rank", typeof(Text)));
        Row(manager.NotificationCenterCell, ("unread", typeof(Image)), ("name", typeof(Text)), ("title", typeof(Text)), ("okButton", typeof(Button)),
            ("avatar", typeof(Image)), ("cancelButton", typeof(Button)));
    }

    public static void Main(string[] args)
    {
        Boot(args.Length > 0 ? args[0] : null);
        Engine.Run(0.1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            Execute(line, Console.Out);
        }
        Engine.Quit();
    }

    public static void Execute(string line, TextWriter output)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string rest = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "": break;
            case "wait": Engine.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "screen": Screen(output); break;
            case "click": Act(output, () => Click(rest, output)); break;
            case "press": Act(output, () => Press(rest, output)); break;
            case "type": Act(output, () => Type(rest, output)); break;
            case "server": Act(output, () => GameServer.Push(rest)); break;
            case "quit": Engine.Quit(); break;
            default: output.WriteLine("unknown command: " + parts[0]); break;
        }
    }

    // an action runs inside the frame loop, then a frame passes
    static void Act(TextWriter output, Action action)
    {
        try { action(); }
        catch (TargetInvocationException ex) { Engine.Report(ex.InnerException ?? ex); }
        catch (Exception ex) { Engine.Report(ex); }
        Engine.Frame();
    }

    static string Path(Component c)
    {
        return Engine.PathOf(c.gameObject).Replace("/Main Camera/parentPanel/", "/").Replace("/Main Camera/toastsPanel/", "/");
    }

    // the open views and popups: what is under the scene manager's view and toast panels
    static void Screen(TextWriter output)
    {
        SceneManager manager = GlobalScript.sceneManager;
        if (manager == null) return;
        foreach (GameObject go in Engine.AllObjects().Where(g => g.activeInHierarchy
            && (g.transform.IsChildOf(manager.parentPanel.transform) || g.transform.IsChildOf(manager.toastsPanel.transform)) && g != manager.parentPanel.gameObject && g != manager.toastsPanel.gameObject))
        {
            if (go.transform.parent == manager.parentPanel.transform || go.transform.parent == manager.toastsPanel.transform)
                output.WriteLine("== " + go.name + " ==");
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is Text t && t.enabled && t.text.Length > 0) output.WriteLine(Path(c) + ": " + t.text);
                else if (c is Button b && b.enabled) output.WriteLine(Path(c) + " [button" + (b.interactable ? "" : ", disabled") + "]");
                else if (c is Toggle g && g.enabled) output.WriteLine(Path(c) + " [toggle " + (g.isOn ? "on" : "off") + "]");
                else if (c is InputField f && f.enabled) output.WriteLine(Path(c) + " [input] " + f.text);
            }
        }
    }

    static T Named<T>(string name) where T : Component
    {
        return Engine.AllObjects().Where(g => g.activeInHierarchy && (g.name == name || Engine.PathOf(g).EndsWith("/" + name)))
            .Select(g => g.GetComponents<T>().FirstOrDefault()).LastOrDefault(c => c != null);
    }

    static void Click(string name, TextWriter output)
    {
        Button button = Named<Button>(name);
        Toggle toggle = Named<Toggle>(name);
        if (button != null && button.interactable) button.onClick.Invoke();
        else if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
        else output.WriteLine("no active button or toggle: " + name);
    }

    static void Press(string rest, TextWriter output)
    {
        string[] parts = rest.Split(new[] { ' ' }, 2);
        string[] target = parts[0].Split('.');
        MonoBehaviour script = Engine.AllObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<MonoBehaviour>()).LastOrDefault(m => m.GetType().Name == target[0] && m.enabled);
        if (script == null) { output.WriteLine("no active script: " + target[0]); return; }
        MethodInfo method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == target[1] && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
        if (method == null) { output.WriteLine("no method: " + parts[0]); return; }
        object[] args = parts.Length > 1 ? new[] { Argument(script, parts[1], method.GetParameters()[0].ParameterType) } : new object[0];
        object result = method.Invoke(script, args);
        if (result is System.Collections.IEnumerator routine) script.StartCoroutine(routine);
    }

    // an inspector argument: the object in the script's field of that name; else the text converted
    static object Argument(MonoBehaviour script, string text, Type type)
    {
        FieldInfo field = typeof(UnityEngine.Object).IsAssignableFrom(type) ? script.GetType().GetField(text) : null;
        return field != null ? field.GetValue(script) : Convert.ChangeType(text, type);
    }

    static void Type(string rest, TextWriter output)
    {
        string[] parts = rest.Split(new[] { ' ' }, 2);
        string text = parts.Length > 1 ? parts[1] : "";
        if (BridgeClass.KeyboardOpen) { BridgeClass.TypeText(text); return; }
        InputField field = Named<InputField>(parts[0]);
        if (field == null) { output.WriteLine("no active input field: " + parts[0]); return; }
        field.text = text;
        field.onEndEdit.Invoke(text);
    }
}
