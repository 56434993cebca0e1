// The hub's scene: the course app's objects (CoreScene) and the hub's own, wired as the hub's scene wires them.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using RENSANOR;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class HubScene
{
    const string HubMnemonic = "com.solrolor.app.hub";

    // A child named `name` holding T, with its leaf UI filled in.
    static T Put<T>(GameObject parent, string name) where T : Component => Host.Add<T>(Child(parent, name));

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static HUB_Main.ButtonAndTextColor Colors(Color image, Color text) =>
        (HUB_Main.ButtonAndTextColor)Activator.CreateInstance(typeof(HUB_Main.ButtonAndTextColor), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { image, text }, null);

    static HUB_Main.StatusData Status(string panelText, Color panel, string buttonText) =>
        new HUB_Main.StatusData(panelText, Colors(panel, Color.white), Colors(panel, Color.white), buttonText);

    // A button with its label; the listener is the scene's own.
    static void Button(GameObject go, string label, UnityAction onClick)
    {
        go.AddComponent<TextMeshProUGUI>().text = label;
        go.AddComponent<Button>().onClick.AddListener(onClick);
    }

    // The card's launch button listener: HUB_Main.OnClickLaunchButton(this card), bound to the card so each copy calls with its own.
    static void Launch(HUB_CoreItemCard card) => HUB_Main.Instance.OnClickLaunchButton(card);

    // The filter and sort toggles above the grid, in one group; each calls its HUB_Main handler with itself.
    static void Filters(HUB_Main hub)
    {
        GameObject filters = Child(hub.gameObject, "filters");
        ToggleGroup group = filters.AddComponent<ToggleGroup>();
        foreach (var (name, handler) in new (string, Action<Toggle>)[] { ("all", hub.OnClickAll), ("core", hub.OnClickCore), ("nudges", hub.OnClickNudges),
            ("primer", hub.OnClickPrimer), ("pulse", hub.OnClickPulse), ("progress", hub.OnClickProgess), ("alphabetical", hub.OnClickAlphabetical) })
        {
            Toggle toggle = Put<Toggle>(filters, name);
            toggle.isOn = name == "progress";
            toggle.group = group;
            toggle.onValueChanged.AddListener(_ => handler(toggle));
        }
    }

    // The rolling info box: a motion HUB_Main opens itself (triggeredAnimation); its close brings the next tip.
    static void RollingInfo(HUB_Main hub)
    {
        HUB_Main.RollingInfo info = hub.rollingInfo;
        info.info = Put<EMOpenCloseMotion>(hub.gameObject, "rollingInfo");
        info.info.triggeredAnimation = true;
        info.textObject = Child(info.info.gameObject, "textObject");
        info.title = Put<TextMeshProUGUI>(info.textObject, "title");
        info.text = Put<TextMeshProUGUI>(info.textObject, "text");
        (info.red, info.green, info.blue, info.yellow) = ("<color=red>", "<color=green>", "<color=blue>", "<color=yellow>");
        info.info.onCloseEnd.AddListener(hub.RollingInfoForce);
        Host.Add<RollingInfoAnimation>(hub.gameObject).hub = hub;
    }

    // The rolling info's animation: it starts the roll once the hub shows, and closes each tip after five seconds.
    class RollingInfoAnimation : MonoBehaviour
    {
        public HUB_Main hub;
        float next;

        void Update()
        {
            if (Time.time < next)
                return;
            next = Time.time + 5f;
            if (hub.rollingInfo.info.motionState == EMBaseMotion.MotionState.Open)
                hub.rollingInfo.info.Close();
            else
                hub.RollingInfoInit();
        }
    }

    public static void Build()
    {
        GameObject root = CoreScene.Build(false);
        GameObject canvas = root.GetComponentInChildren<CanvasManager>(true).gameObject;
        CourseDataLoader core = root.GetComponentInChildren<CourseDataLoader>(true);
        ContactUs coreContact = root.GetComponentInChildren<ContactUs>(true);

        // The hub's own course data is the one GeneralData starts with; the courses are switched to by mnemonic.
        core.tag = "Untagged";
        foreach (string mnemonic in new[] { HubMnemonic, "gdpr_primer", "pulse", "cyber_security" })
        {
            CourseDataLoader loader = Put<CourseDataLoader>(root, mnemonic);
            loader.courseData = new CourseData { CourseMnemonic = mnemonic, translations = new List<TextAsset>() };
            // The course's own data files (read offline only; the debug info names them).
            (loader.courseData.json, loader.courseData.minigameJson) = (new TextAsset("") { name = mnemonic + ".json" }, new TextAsset("") { name = mnemonic + "_minigame.json" });
            loader.min_app_version = core.min_app_version;
            loader.tag = mnemonic == HubMnemonic ? "CourseData" : "Untagged";
        }
        Put<UnityMainThreadDispatcher>(root, "UnityMainThreadDispatcher");

        HUB_Main hub = Put<HUB_Main>(canvas, "HUB_Main");
        hub.statusData = new[] { Status("NOT STARTED", Color.gray, "Start"), Status("IN PROGRESS", Color.yellow, "Continue"), Status("PASSED", Color.green, "Play More"),
            Status("FAILED", Color.red, "Continue"), Status("COMPLETE", Color.green, "View"), Status("COMPLETE", Color.green, "Done") };
        // The hub's English file in translate's list: the texts the hub shows through translate, each reading as itself.
        var english = new TranslationData();
        var texts = new List<string> { "Continue", "Days Remaining {0}", "Days Overdue {0}",
            "The pin you entered was incorrect. Please check the email sent to you for the correct pin number and try again." };
        foreach (HUB_Main.StatusData status in hub.statusData)
            texts.AddRange(new[] { status.panelText, status.buttonText });
        foreach (string text in texts)
            english.data[text] = text;
        texts = new List<string> { "Welcome", "LANVITOR Compliance Training", "{0} out of {1}", "PASSED", "INCOMPLETE", "TOTAL SCORE", "COURSE COMPLETE",
            "COURSE IN PROGRESS", "COURSE NOT STARTED" };
        foreach (string text in texts)
            english.data[text] = text;
        (english.data["Progress: "], english.data["Score: "], english.data["Ranking: "], english.data["You have passed"]) = ("Progress: {0}%", "Score: {0}", "Ranking: {0}", "You have passed {0}");
        root.GetComponent<translate>().translations.Add(new TextAsset(JsonConvert.SerializeObject(english)) { name = "English (hub)" });
        hub.contactingServerPanel = root.GetComponentInChildren<contactingServer>(true);
        HUB_CoreItemCard card = Host.Add<HUB_CoreItemCard>(hub.itemPrefab);
        card.buttonText.transform.SetParent(card.launchButton.transform, false);
        card.launchButton.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), card, typeof(HubScene).GetMethod(nameof(Launch), BindingFlags.Static | BindingFlags.NonPublic)));
        HUB_Feedback.Feedback.Display display = card.feedbackDisplay;
        display.status = Put<TextMeshProUGUI>(hub.itemPrefab, "status");
        display.daysRemaining = Put<TextMeshProUGUI>(hub.itemPrefab, "daysRemaining");
        display.progress = Put<TextMeshProUGUI>(hub.itemPrefab, "progress");
        display.progressBar = Put<Image>(new GameObject("progressBarBack"), "progressBar");
        display.progressBar.transform.parent.SetParent(hub.itemPrefab.transform, false);
        display.backgroundColor = card.backgroundImage;
        display.score = Put<TextMeshProUGUI>(hub.itemPrefab, "score");
        display.ranking = Put<TextMeshProUGUI>(hub.itemPrefab, "ranking");
        hub.itemPrefab.SetActive(false);
        Filters(hub);
        RollingInfo(hub);
        hub.gameObject.SetActive(false);

        // The hub's sign-in (no Log out in the header): e-mail panel, PIN panel, the connecting panel, the error screen and Contact us.
        SignIn_Hub signIn = Put<SignIn_Hub>(canvas, "SignIn_Hub");
        Host.Add<EMOpenCloseMotion>(signIn.gameObject);
        Host.Add<LogoutButtonOff>(signIn.gameObject);
        signIn.email.transform.SetParent(signIn.panelSignin.transform, false);
        Button(Child(signIn.panelSignin, "next"), "Next", signIn.OnClickSignin);
        signIn.userEnteredPin.transform.SetParent(signIn.panelEnterPin.transform, false);
        Button(Child(signIn.panelEnterPin, "next"), "Next", signIn.OnClick_Pin_Next);
        Button(Child(signIn.panelEnterPin, "back"), "Back", signIn.OnClick_Pin_Back);
        signIn.panelConnecting = Put<OpenClose>(signIn.gameObject, "panelConnecting");
        Host.Add<contactingServer_Hub>(signIn.panelConnecting.gameObject).signInScript = signIn;
        signIn.serverErrorScreen = Put<OpenClose>(signIn.gameObject, "serverErrorScreen");
        serverError error = Host.Add<serverError>(signIn.serverErrorScreen.gameObject);
        error.signInScript_HUB = signIn;
        Button(error.optionalButton, "Contact us", error.Option);
        Button(Child(error.gameObject, "tryAgain"), "Try again", error.TryAgain);
        ContactUs contact = Host.Add<ContactUs>(signIn.contactPanel);
        contact.signInScript_HUB = signIn;
        contact.defaultContactServerData = coreContact.defaultContactServerData;
        // Back_HUB reopens the sign-in; the panel's own motion closes the form.
        EMOpenCloseMotion contactMotion = Host.Add<EMOpenCloseMotion>(signIn.contactPanel);
        UnityAction back = contact.Back_HUB;
        back += () => contactMotion.Close();
        Button(Child(contact.gameObject, "back"), "Back", back);
        CoreScene.ContactForm(contact, back);
        UnityEngine.Object.DestroyImmediate(signIn.AlreadyLoggedInPanel);
        UnityEngine.Object.DestroyImmediate(signIn.panelNewPlayer);
        signIn.AlreadyLoggedInPanel = signIn.panelNewPlayer = hub.gameObject;

        // The hub starts on its own sign-in; the course app's sign-in opens only when a course is launched, and goes on to the
        // progress load (the avatar is chosen in the hub).
        SignIn courseSignIn = root.GetComponentInChildren<SignIn>(true);
        courseSignIn.gameObject.SetActive(false);
        courseSignIn.panelNewPlayer = courseSignIn.AlreadyLoggedInPanel;
        root.GetComponent<GeneralData>().signInPanel = canvas.GetComponent<CanvasManager>().firstPanel = signIn.gameObject;
        root.GetComponentInChildren<LoggedInCheck>(true).signInPanel = signIn.gameObject;
        // A launched course's home leads back to the hub.
        Button(Child(root.GetComponentInChildren<Continue_Welcome>(true).gameObject, "returnToHub"), "Hub", hub.ReturnToHub);
    }
}
