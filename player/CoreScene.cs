// The course app's scene: the objects and components its scene holds, with the references between them that the jobs follow.
using System.Collections.Generic;
using Newtonsoft.Json;
using RENSANOR;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class CoreScene
{
    // GeneralData's root, as the scene has it; a hub adds its objects and re-points signInPanel/firstPanel after this.
    public static GameObject Build(bool cards)
    {
        var root = new GameObject("GeneralData");
        var gd = Host.Add<GeneralData>(root);
        English(Host.Add<translate>(root));
        Course(root, "amll");
        var loggedInCheck = Add<LoggedInCheck>(root, "LoggedInCheck");
        Managers(root, gd);
        gd.header = Header(root);
        gd.serverPanel = ServerPanel(root, "serverPanel");
        gd.serverPanelLight = ServerPanel(root, "serverPanelLight");
        Dialogs(gd);

        var canvas = Add<CanvasManager>(root, "panels");
        var signIn = SignInPanel(canvas.gameObject);
        var progress = Add<GetProgressFromServer>(canvas.gameObject, "getProgressPanel", false);
        var update = Add<UpdateQuestions>(canvas.gameObject, "updateQuestions", false);
        var home = Home(canvas.gameObject, gd);
        Downloads(canvas.gameObject);

        canvas.firstPanel = Re(ref gd.signInPanel, signIn.gameObject);
        gd.signInScript = signIn;
        Re(ref loggedInCheck.signInPanel, signIn.gameObject);
        Re(ref signIn.panelNewPlayer, progress.gameObject);
        Re(ref signIn.AlreadyLoggedInPanel, progress.gameObject);
        Re(ref home.getProgressPanel, progress.gameObject);
        Re(ref progress.nextObject, home.gameObject);
        gd.updateQuestions = update;
        Re(ref home.getServerQuestions, update.gameObject);
        Re(ref update.nextObject, home.gameObject);
        gd.panelContinueWelcome = home;
        return root;
    }

    // The scene's English file for translate: the texts these screens show through it, in English.
    static void English(translate translate)
    {
        var english = new TranslationData();
        foreach (string text in new[] { "Error Oops...", "Error Please make sure...", "Getting player progress", "Updating Data From Server",
            "Getting latest questions", "Saving Data", "Days Remaining", "Days Overdue", "Please try again.",
            "The server timed out. You may have a very poor internet connection.", "Please find somewhere with a better WIFI signal and try again.",
            "I can't connect to the internet, so you can't sign in. Please enable the internet or go somewhere where you have internet access and try again." })
            english.data[text] = text;
        english.data["Progress: "] = "Progress: {0}%";
        translate.translations.Add(new TextAsset(JsonConvert.SerializeObject(english)) { name = "English" });
        translate.languages.Add(new translate.Language { language = "English", useLanguage = "English" });
    }

    // The course this app is: the loader GeneralData picks by its tag, and the app version the question data is checked against.
    static void Course(GameObject root, string mnemonic)
    {
        var loader = Add<CourseDataLoader>(root, "CourseDataLoader");
        loader.tag = "CourseData";
        loader.courseData = new CourseData { name = mnemonic, CourseMnemonic = mnemonic, translations = new List<TextAsset>() };
        loader.min_app_version = Application.version;
    }

    // Objects that live for the whole run: the upload pump, quiz state, avatars (the scene's sprites), videos, sounds.
    static void Managers(GameObject root, GeneralData gd)
    {
        Host.Add<ServerDataSender>(Add<silentSave>(root, "silentSave").gameObject);
        Add<ComplianceGame>(root, "ComplianceGame");
        var avatars = Add<AvatarNameMapping>(root, "AvatarNameMapping");
        for (int i = 1; i <= 4; i++)
        {
            var sprite = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 4, 4), Vector2.zero);
            sprite.name = "avatar" + i;
            avatars.iconMapping.Add(sprite);
        }
        Add<TopicVideoManagerMP4>(root, "TopicVideoManagerMP4");
        gd.buttonAudio = Add<ButtonAudio>(root, "ButtonAudio");
    }

    static PanelHeader Header(GameObject root)
    {
        var header = Add<PanelHeader>(root, "header");
        Host.Add<ScoreSystem>(header.score);
        return header;
    }

    // The progress overlay: its parts show inside `updating`; its retry dialog is errorScreen.
    static ServerPanel ServerPanel(GameObject root, string name)
    {
        var panel = Add<ServerPanel>(root, name);
        foreach (Component part in new Component[] { panel.splash, panel.resellerMessage, panel.messageParent, panel.message, panel.background, panel.backgroundCanvas })
            part.transform.SetParent(panel.updating.transform, false);
        panel.progress.transform.SetParent(panel.updating.transform, false);
        panel.progressBar.transform.SetParent(panel.progress.transform, false);
        panel.progressText.transform.SetParent(panel.progress.transform, false);
        Drop(ref panel.signInPanel);
        panel.errorScreen = Add<simpleServerError>(panel.gameObject, "errorScreen", false);
        Button(Child(panel.errorScreen.gameObject, "retry"), "Retry", panel.errorScreen.OnClick_Retry);
        Button(panel.errorScreen.cancelButton, "Cancel", panel.errorScreen.OnClick_Cancel);
        return panel;
    }

    // The quit dialog that closing the app asks; the screens that start hidden.
    static void Dialogs(GeneralData gd)
    {
        gd.quitDialog.SetActive(false);
        Button(Child(gd.quitDialog, "quit"), "Quit", gd.QuitQuit);
        Button(Child(gd.quitDialog, "signOut"), "Sign out", gd.QuitSignOut);
        Button(Child(gd.quitDialog, "continue"), "Continue", gd.QuitContinue);
        gd.logoutDialog.SetActive(false);
        gd.updateVersion.SetActive(false);
        gd.updateVersionPC.SetActive(false);
        Drop(ref gd.debugStartPanel);
        Drop(ref gd.panelMinigame);
        Drop(ref gd.panelMinigameIntro);
    }

    // Sign-in: e-mail, then name, then contacting the server; its error, contact and countdown screens.
    static SignIn SignInPanel(GameObject canvas)
    {
        var signIn = Add<SignIn>(canvas, "signInPanel");
        var go = signIn.gameObject;
        signIn.signIn = Add<OpenClose>(go, "signIn");
        signIn.email.transform.SetParent(signIn.signIn.transform, false);
        Button(Child(signIn.signIn.gameObject, "next"), "Next", signIn.OnClickSignin);

        signIn.enterPin = Add<OpenClose>(go, "enterPin", false);
        signIn.userEnteredPin.transform.SetParent(signIn.enterPin.transform, false);
        signIn.enterPinLoggedIn.transform.SetParent(signIn.enterPin.transform, false);
        Button(Child(signIn.enterPin.gameObject, "next"), "Next", signIn.OnClick_Pin_Next);
        Button(Child(signIn.enterPin.gameObject, "back"), "Back", signIn.OnClick_Pin_Back);

        signIn.panelConnecting = Add<OpenClose>(go, "panelConnecting", false);
        Host.Add<contactingServer>(signIn.panelConnecting.gameObject).signInScript = signIn;

        signIn.serverErrorScreen = Add<OpenClose>(go, "serverErrorScreen", false);
        var error = Host.Add<serverError>(signIn.serverErrorScreen.gameObject);
        error.signInScript = signIn;
        Button(error.optionalButton, "Contact us", error.Option);
        Button(Child(error.gameObject, "tryAgain"), "Try again", error.TryAgain);

        signIn.contact = Add<OpenClose>(go, "contact", false);
        var contact = Host.Add<ContactUs>(signIn.contact.gameObject);
        contact.signInScript = signIn;
        contact.defaultContactServerData.errorNoEmailEntered = "Please enter your e-mail address.";
        Button(Child(contact.gameObject, "back"), "Back", contact.Back);

        signIn.panelCountdownToStart = Add<OpenClose>(go, "panelCountdownToStart", false);
        Host.Add<CouseStartCountdown>(signIn.panelCountdownToStart.gameObject).signInPanel = signIn;
        return signIn;
    }

    // Home: the player's name, days left and progress, and the schedule and exhibitor tabs the quiz data fills.
    static Continue_Welcome Home(GameObject canvas, GeneralData gd)
    {
        var home = Add<Continue_Welcome>(canvas, "panelContinueWelcome", false);
        var go = home.gameObject;
        Drop(ref home.nextObject);
        Drop(ref home.SalesVersionNextPanel);
        home.beaconConnect = Add<BeaconConnect>(Child(go, "beaconPanel"), "beaconConnect");
        home.exhibitorSelect = Add<ExhibitorSelect>(Child(go, "exhibitorSelectPanel"), "exhibitorSelect");
        var info = home.information;
        info.avatarImage = Leaf<Image>(go, "avatarImage");
        info.userName = Leaf<TextMeshProUGUI>(go, "userName");
        info.daysRemainingText = Leaf<TextMeshProUGUI>(go, "daysRemainingText");
        info.daysWarning = Leaf<Image>(go, "daysWarning");
        info.progressRatio = Leaf<TextMeshProUGUI>(go, "progressRatio");
        info.progressPercentage = Leaf<TextMeshProUGUI>(go, "progressPercentage");
        Button(home.updateNowInfo, "Update now", home.GetLatestQuestions);
        Button(home.scheduleButton.gameObject, "Schedule", home.OnShowSchedule).gameObject.AddComponent<Image>();
        Button(home.exhibitorButton.gameObject, "Exhibitors", home.OnShowExhibitor).gameObject.AddComponent<Image>();

        gd.scheduleList = Host.Add<ScheduleList>(home.schedulePanel);
        var day = Add<ScheduleDay>(gd.scheduleList.scrollRect.content.gameObject, "dayPrefab", false);
        day.scheduleItem = Add<ScheduleItem>(day.gameObject, "scheduleItem");
        day.scheduleItem.speakerPrefab = Add<SpeakerItem>(day.scheduleItem.gameObject, "speakerPrefab");
        gd.scheduleList.dayPrefab = day;

        gd.exhibitorList = Host.Add<ExhibitorList>(home.exhibitorPanel);
        gd.exhibitorList.dayPrefab = Add<ExhibitorItem>(gd.exhibitorList.scrollRect.content.gameObject, "dayPrefab", false);
        return home;
    }

    // The image/video loader: it sets its instance in Awake and then hides itself.
    static void Downloads(GameObject canvas)
    {
        var downloads = Add<DownloadManager>(canvas, "DownloadManager");
        Drop(ref downloads.nextObject);
        downloads.elementPrefab = Add<DownloadElement>(downloads.gameObject, "elementPrefab", false);
    }

    // A child object holding T with the stand-in's leaf UI.
    static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
    {
        var child = Child(parent, name);
        child.SetActive(active);
        return Host.Add<T>(child);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static T Leaf<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    // A button with its label; the listener is the scene's own.
    static Button Button(GameObject go, string label, UnityAction onClick)
    {
        var button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
        go.AddComponent<TextMeshProUGUI>().text = label;
        button.onClick.AddListener(onClick);
        return button;
    }

    // A field the stand-in filled with a placeholder now points at the scene's real object.
    static GameObject Re(ref GameObject field, GameObject target)
    {
        Drop(ref field);
        return field = target;
    }

    static void Drop(ref GameObject field)
    {
        Object.DestroyImmediate(field);
        field = null;
    }
}
