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
        var videos = Videos(canvas.gameObject, home.gameObject);

        canvas.firstPanel = Re(ref gd.signInPanel, signIn.gameObject);
        gd.signInScript = signIn;
        Re(ref loggedInCheck.signInPanel, signIn.gameObject);
        Re(ref signIn.AlreadyLoggedInPanel, progress.gameObject);
        Re(ref home.getProgressPanel, progress.gameObject);
        Re(ref progress.nextObject, videos.gameObject);
        gd.updateQuestions = update;
        Re(ref home.getServerQuestions, update.gameObject);
        Re(ref update.nextObject, videos.gameObject);
        gd.panelContinueWelcome = home;
        Event(canvas.gameObject, gd, home, signIn);
        var results = TopicResults(canvas.gameObject, home.gameObject);
        home.roundIntros = new[] { Topic(canvas.gameObject, results.gameObject, cards).gameObject };
        Re(ref gd.scheduleList.dayPrefab.scheduleItem.quiz, home.roundIntros[0]);
        GameEnd(canvas.gameObject, canvas.GetComponentsInChildren<TopicOrMinigameHandler>(true));
        HighScores(canvas.gameObject, gd, home);
        ReplayLevel(canvas.gameObject, home);
        DebugMenu(canvas.gameObject, home);
        Re(ref home.avatarSelectPanel, Re(ref signIn.panelNewPlayer, AvatarPanel(canvas.gameObject, gd, progress.gameObject)));
        Logout(gd, signIn.gameObject, home.gameObject);
        return root;
    }

    // The scene's English file for translate: the texts these screens show through it, in English.
    static void English(translate translate)
    {
        var english = new TranslationData();
        foreach (string text in new[] { "Error Oops...", "Error Please make sure...", "Getting player progress", "Updating Data From Server",
            "Getting latest questions", "Saving Data", "Days Remaining", "Days Overdue", "Please try again.",
            "Question {0} of {1}", "Select one:", "Select all that apply:", "WRONG", "I Don't Know", "Out Of Time", "Explanation:",
            "Sorry, you have answered incorrectly", "Sorry, you ran out of timed",
            "Next", "Back", "Yes", "No Thanks", "Finished", "[select]", "Please select ", "Please select a rating", "Sending Data",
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
        // The course's own data files (read offline only; the debug info names them).
        (loader.courseData.json, loader.courseData.minigameJson) = (new TextAsset("") { name = mnemonic + ".json" }, new TextAsset("") { name = mnemonic + "_minigame.json" });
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
        Add<ErrorReporting>(root, "ErrorReporting");
        gd.buttonAudio = Add<ButtonAudio>(root, "ButtonAudio");
    }

    static PanelHeader Header(GameObject root)
    {
        var header = Add<PanelHeader>(root, "header");
        Host.Add<ScoreSystem>(header.score).scoreTexts.Add(Leaf<TextMeshProUGUI>(header.score, "scoreText"));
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

    // Home: the player's name, days left and progress, the award images (one a completed session), and the schedule and exhibitor tabs the quiz data fills.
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
        home.courseFinished = true; // the course app's Continue goes to the topic's intro (the event app's registers a session)
        Button(Child(go, "continue"), "Continue", home.OnClickContinue);
        Button(Child(go, "changeAvatar"), "Change avatar", home.OnClickChangeAvatar);
        var awards = Add<Awards>(go, "awards");
        awards.images = home.awards = new Image[3];
        for (int i = 0; i < awards.images.Length; i++)
            (awards.images[i] = Leaf<Image>(awards.gameObject, "award" + (i + 1))).sprite = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 4, 4), Vector2.zero);

        gd.scheduleList = Host.Add<ScheduleList>(home.schedulePanel);
        var day = Add<ScheduleDay>(gd.scheduleList.scrollRect.content.gameObject, "dayPrefab", false);
        day.scheduleItem = Add<ScheduleItem>(day.gameObject, "scheduleItem");
        day.scheduleItem.speakerPrefab = Add<SpeakerItem>(day.scheduleItem.gameObject, "speakerPrefab");
        gd.scheduleList.dayPrefab = day;

        gd.exhibitorList = Host.Add<ExhibitorList>(home.exhibitorPanel);
        gd.exhibitorList.dayPrefab = Add<ExhibitorItem>(gd.exhibitorList.scrollRect.content.gameObject, "dayPrefab", false);
        return home;
    }

    // Log out: the header's button (hidden on sign-in, shown on home) opens the logout dialog.
    static void Logout(GeneralData gd, GameObject signIn, GameObject home)
    {
        Button(gd.header.logoutButton, "Log out", gd.Logout_OnClick);
        Host.Add<LogoutButtonOff>(signIn);
        Host.Add<LogoutButtonOff>(home).TurnOff = false;
        var dialog = Host.Add<LogoutPanel>(gd.logoutDialog);
        Button(Child(gd.logoutDialog, "yes"), "Yes", dialog.OnClickYes);
        Button(Child(gd.logoutDialog, "no"), "No", dialog.OnClickNo);
    }

    // The avatar chooser: a grid of avatarButton copies of itemPrefab, the header's avatar; a new player's first panel, Next
    // on to the progress load, or back to where it was opened (home).
    static GameObject AvatarPanel(GameObject canvas, GeneralData gd, GameObject progress)
    {
        var choose = Add<ChooseAvatar>(canvas, "avatarSelectPanel", false);
        var intro = Host.Add<IntroPanel>(choose.gameObject);
        Drop(ref intro.SalesVersionNextPanel);
        Re(ref intro.nextObject, progress);
        choose.gridLayout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        var item = Host.Add<avatarButton>(choose.itemPrefab);
        choose.itemPrefab.AddComponent<Button>().onClick.AddListener(item.AvatarButton_OnClick);
        Button(Child(choose.gameObject, "next"), "Next", choose.NextButton).onClick.AddListener(intro.PanelButtonPressed);
        gd.chooseAvatar = choose;
        gd.avatarImages = new[] { Leaf<Image>(gd.header.gameObject, "avatar") };
        return choose.gameObject;
    }

    // The image/video loader: it sets its instance in Awake and then hides itself until a Load.
    static void Downloads(GameObject canvas)
    {
        var downloads = Add<DownloadManager>(canvas, "DownloadManager");
        Drop(ref downloads.nextObject);
        downloads.elementPrefab = Add<DownloadElement>(downloads.gameObject, "elementPrefab");
    }

    // The topics' videos and subtitles, fetched between the progress load (or question update) and home; its progress bar.
    static DownloadVideos Videos(GameObject canvas, GameObject home)
    {
        var videos = Add<DownloadVideos>(canvas, "downloadVideos", false);
        Host.Add<UpdateVideoFiles_panel>(videos.gameObject);
        Re(ref videos.nextObject, home);
        return videos;
    }

    // A topic's play: its intro, the play panel (the question round, or the card quiz) and the round end that routes on to `next`.
    static IntroPanel Topic(GameObject canvas, GameObject next, bool cards)
    {
        var intro = Add<IntroPanel>(canvas, "topicIntro", false);
        Drop(ref intro.SalesVersionNextPanel);
        Button(Child(intro.gameObject, "start"), "Start", intro.PanelButtonPressed);
        var play = Add<PlaceholderPanel>(canvas, "playPanel", false);
        Re(ref intro.nextObject, play.gameObject);
        if (cards) Cards(play); else Quiz(play.gameObject);

        var end = Add<TopicOrMinigameHandler>(canvas, "roundEnd", false);
        Host.Add<EMOpenCloseMotion>(end.gameObject);
        Button(Child(end.gameObject, "continue"), "Continue", end.PanelButtonPressed);
        end.thisIsRound2 = end.AdvanceTopic = true;
        Drop(ref end.nextObjectMinigame);
        Drop(ref end.nextObjectSkippingMinigame);
        Re(ref end.nextObjectRound3, cards ? play.gameObject : Practice(canvas, next));
        Re(ref end.nextObjectNewTopic, next);
        Re(ref play.nextObject, end.gameObject);
        return intro;
    }

    // The practice round (round 3): the questions answered wrongly in the graded round, then its end, which routes on to `next`.
    static GameObject Practice(GameObject canvas, GameObject next)
    {
        var practice = Add<PlaceholderPanel>(canvas, "practicePanel", false);
        Quiz(practice.gameObject);
        var end = Add<TopicOrMinigameHandler>(canvas, "practiceEnd", false);
        Host.Add<EMOpenCloseMotion>(end.gameObject);
        Button(Child(end.gameObject, "continue"), "Continue", end.PanelButtonPressed);
        end.AdvanceTopic = true;
        Drop(ref end.nextObjectMinigame);
        Drop(ref end.nextObjectSkippingMinigame);
        Drop(ref end.nextObjectRound3);
        Re(ref end.nextObjectNewTopic, next);
        Re(ref practice.nextObject, end.gameObject);
        return practice.gameObject;
    }

    // The question round: the answer-button sets (multi-answer, true/false, four, three, two answers), the question's texts
    // with the motions the game drives itself, the timer and the wrong/don't-know dialog.
    static void Quiz(GameObject panel)
    {
        var quiz = Add<QuizQuestionsGame>(panel, "quiz");
        quiz.thisPanelOpenClose = Host.Add<EMOpenCloseMotion>(quiz.gameObject);
        quiz.QuestionTitleAnimation = Motion(quiz.QuestionTitle);
        quiz.QuestionNumberAnimation = Motion(quiz.QuestionNumber);
        quiz.QuestionTextAnimation = Motion(quiz.QuestionText);
        quiz.timerGraphic.AddComponent<Image>();
        Leaf<TextMeshProUGUI>(quiz.timerGraphic, "points");
        quiz.answerButtonDatas = new[] { Answers(quiz, "multiAnswer", 4), Answers(quiz, "trueFalse", 2), Answers(quiz, "fourAnswers", 4),
            Answers(quiz, "threeAnswers", 3), Answers(quiz, "twoAnswers", 2) };

        var dialog = quiz.wrongOrDontKnowDialog = Add<WrongOrDontKnowDialog>(quiz.gameObject, "wrongOrDontKnowDialog");
        dialog.gameObject.AddComponent<Image>();
        dialog.scrollbar.gameObject.AddComponent<Image>();
        Object.DestroyImmediate(dialog.explanationTextInput.gameObject);
        var ok = Child(dialog.gameObject, "ok");
        ok.AddComponent<Button>();
        ok.AddComponent<TextMeshProUGUI>().text = "OK";
        var motion = Host.Add<EMOpenCloseMotion>(dialog.gameObject);
        motion.triggeredAnimation = true;
        motion.onOpenEnd.AddListener(quiz.WrongAnswer_MoveInFinished);
        motion.onCloseEnd.AddListener(dialog.OnClosed);
    }

    // A text the game opens and closes itself, inside its motion.
    static EMOpenCloseMotion Motion(Component text)
    {
        var motion = Add<EMOpenCloseMotion>(text.transform.parent.gameObject, text.name + "Motion");
        text.transform.SetParent(motion.transform, false);
        motion.triggeredAnimation = true;
        return motion;
    }

    // One answer-button set: its answers, then "don't know" (OnClickAnswer 4) and "submit" (5) for multi-answer questions.
    static QuizQuestionsGame.AnswerButtonData Answers(QuizQuestionsGame quiz, string name, int answers)
    {
        var buttons = Add<AnswerButtons>(quiz.gameObject, name);
        buttons.hasDontKnowButton = true;
        var motion = Shown(Host.Add<EMOpenCloseMotion>(buttons.gameObject));
        motion.onOpenEnd.AddListener(quiz.MoveIn_AnswerButtons_Done);
        for (int i = 0; i < answers + 2; i++)
        {
            int n = i < answers ? i : i == answers ? 4 : 5;
            var go = Child(buttons.gameObject, i < answers ? "answer" + i : n == 4 ? "dontKnow" : "submit");
            go.AddComponent<Image>();
            Button(go, n == 4 ? "I don't know" : n == 5 ? "Submit" : "", () => quiz.OnClickAnswer(n));
            go.AddComponent<ColourPingPongImage>();
        }
        return new QuizQuestionsGame.AnswerButtonData { answerButtons = buttons, answerButtonsOpenClose = motion };
    }

    // The card quiz: flash cards (question, answer), then the timed question with its answer selections, the explanation and next.
    static void Cards(PlaceholderPanel panel)
    {
        var game = Add<QuizCardGame>(panel.gameObject, "cards");
        game.placeholderPanel = panel;
        game.cardQuestion = Card(game, "cardQuestion", "showAnswer", "Show the answer", game.OnClickCardQuestion);
        game.cardAnswer = Card(game, "cardAnswer", "showQuestion", "Show the question", game.OnClickCardAnswer);
        game.question = Card(game, "question", "showHint", "Hint", game.OnClickQuestion);
        var hint = Child(game.question.gameObject, "hint");
        game.question.explanation.transform.SetParent(hint.transform, false);
        game.explain = Card(game, "explain", "explainNext", "Next", game.OnClickExplain);
        game.selections = Shown(Add<EMOpenCloseMotion>(game.gameObject, "selections"));
        for (int i = 0; i < 4; i++)
        {
            int n = i;
            var select = Child(game.selections.gameObject, "select" + i);
            select.AddComponent<Image>();
            Button(select, "", () => game.OnClickSelect(n));
            select.AddComponent<ColourPingPongImage>();
        }
        game.nextCard = Shown(Add<EMOpenCloseMotion>(game.gameObject, "nextCard"));
        Button(game.nextCard.gameObject, "Next card", game.OnClickNextCard);
    }

    // A card and the button that taps it.
    static QuizCard Card(QuizCardGame game, string name, string button, string label, UnityAction onClick)
    {
        var card = Add<QuizCard>(game.gameObject, name);
        Button(Child(card.gameObject, button), label, onClick);
        return card;
    }

    // A motion the game opens itself; it hides once closed.
    static EMOpenCloseMotion Shown(EMOpenCloseMotion motion)
    {
        motion.triggeredAnimation = true;
        motion.onCloseEnd.AddListener(() => motion.gameObject.SetActive(false));
        return motion;
    }

    // The end of a topic: its results, a row per round (the lines of each round's questions) over the round summary and
    // score bar, and the exit home.
    static Panel_TopicResults2 TopicResults(GameObject canvas, GameObject home)
    {
        var results = Add<Panel_TopicResults2>(canvas, "Panel_TopicResults2", false);
        Drop(ref results.SalesVersionNextPanel);
        for (int i = 0; i < results.roundRow.Length; i++)
        {
            results.roundRow[i] = Add<EndofTopic_scoreRow>(results.gameObject, "round" + (i + 1));
            for (int q = 1; q <= 5; q++)
                Add<EndOfTopicQuestion>(results.roundRow[i].gameObject, "question" + q);
        }
        var summary = Add<Panel_TopicResults>(results.gameObject, "summary");
        summary.round1Row = Row(summary.gameObject, "round1Row");
        summary.round2Row = Row(summary.gameObject, "round2Row");
        summary.round3Row = Row(summary.gameObject, "round3Row");
        var bar = summary.scoreBar = Add<ScoreBar>(summary.gameObject, "scoreBar");
        foreach (var (marker, name) in new[] { (bar.me, "me"), (bar.previous, "previous"), (bar.next, "next") })
        {
            marker.playerName = Leaf<TextMeshProUGUI>(bar.gameObject, name + "Name");
            marker.score = Leaf<TextMeshProUGUI>(bar.gameObject, name + "Score");
            marker.image = Leaf<Image>(bar.gameObject, name + "Avatar");
        }
        Button(Child(results.gameObject, "exit"), "Continue", results.PanelButtonPressed);
        Re(ref results.nextObject, home);
        return results;
    }

    static RowWithGraphic Row(GameObject parent, string name)
    {
        var row = Add<RowWithGraphic>(parent, name);
        row.row1 = Add<TopicResult_Row>(row.gameObject, "row1");
        row.row2 = Add<TopicResult_Row>(row.gameObject, "row2");
        return row;
    }

    // The pass/fail report, shown while it is sent once the course is complete: the round ends check for it.
    static void GameEnd(GameObject canvas, TopicOrMinigameHandler[] roundEnds)
    {
        var gameEnd = Add<GameEndSendServerData>(canvas, "gameEndSendServerData", false);
        Leaf<TextMeshProUGUI>(gameEnd.gameObject, "sending").text = "Sending your results";
        foreach (var roundEnd in roundEnds)
        {
            roundEnd.GameOverCheck = true;
            roundEnd.nextObjectSkippingMinigame = gameEnd.gameObject;
        }
    }

    // Home's high scores, also the schedule's Hall of Fame: the overall table, a row per player (rank, name, score, the
    // player's own row marked), and back.
    static void HighScores(GameObject canvas, GeneralData gd, Continue_Welcome home)
    {
        var panel = Add<IntroPanel>(canvas, "highScorePanel", false);
        Drop(ref panel.SalesVersionNextPanel);
        Re(ref panel.nextObject, home.gameObject);
        Re(ref home.highScorePanel, panel.gameObject);
        var list = Host.Add<LeaderboardList>(panel.gameObject);
        list.itemPrefab = Add<leaderboardItem>(Child(panel.gameObject, "scores"), "row", false);
        list.itemPrefab.me.AddComponent<TextMeshProUGUI>().text = "(you)";
        Button(Child(panel.gameObject, "back"), "Back", panel.PanelButtonPressed);
        Button(Child(home.gameObject, "highScoresButton"), "High scores", home.OnClickHighScores);
        var item = gd.scheduleList.dayPrefab.scheduleItem;
        Re(ref item.leaderboard, panel.gameObject);
        Button(item.hallOfFame, "Hall of Fame", item.OnClickHallOfFame);
    }

    // Home's replay list: the pass/fail message and a row per valid topic (name, stars, score) made from itemPrefab in the
    // scroll content, which is its grid; a row's tap does nothing; the continue button goes back home.
    static void ReplayLevel(GameObject canvas, Continue_Welcome home)
    {
        var panel = Add<Panel_ReplayLevel>(canvas, "Panel_ReplayLevel", false);
        var intro = Host.Add<IntroPanel>(panel.gameObject);
        Drop(ref intro.SalesVersionNextPanel);
        Re(ref intro.nextObject, home.gameObject);
        Re(ref home.replayLevelPanel, panel.gameObject);
        Button(Child(home.gameObject, "replay"), "Replay", home.OnClickReplayLevel);
        var list = Add<ProgressItemList>(panel.gameObject, "ProgressItemList");
        Object.DestroyImmediate(list.gridLayout.gameObject);
        list.gridLayout = list.scrollRect.content.gameObject.AddComponent<GridLayoutGroup>();
        Host.Add<ProgressItem>(list.itemPrefab);
        (list.SucessText.text, list.FailedText.text) = ("You have passed every topic.", "You have not passed every topic yet.");
        (list.ButtonSucessText.text, list.ButtonFailedText.text) = ("Finished", "Back");
        list.ButtonSucessText.transform.SetParent(list.continueButton.transform, false);
        list.ButtonFailedText.transform.SetParent(list.continueButton.transform, false);
        list.continueButton.AddComponent<Button>().onClick.AddListener(intro.PanelButtonPressed);
    }

    // Home's debug button (debugButtonScript keeps it only after the hub's debug PIN) and the menu it opens: info, options, reset; exit goes home.
    static void DebugMenu(GameObject canvas, Continue_Welcome home)
    {
        var menu = Add<DebugMenu>(canvas, "debugMenu", false);
        var info = Host.Add<debugInfo1>(menu.DebugInfo1Dialogue);
        Button(Child(info.gameObject, "exit"), "Exit", info.OnClickExit);
        Leaf<InputField>(menu.percentCorrect, "input");
        Button(Child(menu.gameObject, "info"), "Info", menu.OnClickInfoButton);
        Button(Child(menu.gameObject, "forceResetProgress"), "Reset progress", menu.OnClickForceResetProgress);
        Button(Child(menu.gameObject, "exit"), "Exit", menu.ExitButtonPressed).onClick.AddListener(() => home.gameObject.SetActive(true));
        Button(Add<debugButtonScript>(home.gameObject, "debugButton").gameObject, "Debug", () => home.OnClickDebug(menu.gameObject));
    }

    // The event's taps: a schedule row (session), its survey button, a speaker's company, an exhibitor row; the survey; the contact form.
    static void Event(GameObject canvas, GeneralData gd, Continue_Welcome home, SignIn signIn)
    {
        var item = gd.scheduleList.dayPrefab.scheduleItem;
        item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnClickSession);
        item.survey.AddComponent<Button>().onClick.AddListener(item.OnClickSurvey);
        item.buttonText.transform.SetParent(item.survey.transform, false);
        item.surveyCourseName.transform.SetParent(item.survey.transform, false);
        item.complete.AddComponent<TextMeshProUGUI>().text = "Surveyed";
        item.speakerPrefab.companyURL.gameObject.AddComponent<Button>().onClick.AddListener(item.speakerPrefab.OnClickCompany);
        var exhibitor = gd.exhibitorList.dayPrefab;
        exhibitor.gameObject.AddComponent<Button>().onClick.AddListener(exhibitor.OnClickExhibitor);
        gd.survey = SurveyPanel(canvas, home.gameObject);
        var contact = signIn.contact.GetComponent<ContactUs>();
        ContactForm(contact, contact.Back);
    }

    // The pulse survey over home: each stage opens through its onEnable event; Back/Next; the prefabs its questions are made from.
    static Survey SurveyPanel(GameObject canvas, GameObject home)
    {
        var survey = Add<Survey>(canvas, "survey", false);
        var go = survey.gameObject;
        Re(ref survey.nextObject, home);
        survey.backButtonText.transform.SetParent(survey.buttonBack.transform, false);
        survey.nextButtonText.transform.SetParent(survey.buttonNext.transform, false);
        survey.buttonBack.AddComponent<Button>().onClick.AddListener(survey.ClickOnButtonBack);
        survey.buttonNext.AddComponent<Button>().onClick.AddListener(survey.ClickOnButtonNext);

        var partake = survey.partakeData;
        partake.partake = Child(go, "partake");
        partake.text = Leaf<TextMeshProUGUI>(partake.partake, "text");
        partake.onEnable.AddListener(survey.PartakeOnEnable);

        var select = survey.selectData;
        select.select = Child(go, "select");
        select.intro = Leaf<TextMeshProUGUI>(select.select, "intro");
        select.selectName = Leaf<TextMeshProUGUI>(select.select, "selectName");
        select.selectorParent = Child(select.select, "selectors").transform;
        select.dropdownPrefab = Add<SurveyDropDown>(select.select, "dropdownPrefab", false);
        select.dropdownPrefab.dropdown.captionText = Leaf<TextMeshProUGUI>(select.dropdownPrefab.dropdown.gameObject, "caption");
        select.spacer = Child(select.select, "spacer");
        select.onEnable.AddListener(survey.SelectOnEnable);

        var star = survey.starData;
        star.star = Child(go, "stars");
        star.question = Leaf<TextMeshProUGUI>(star.star, "question");
        star.subQuestion = Leaf<TextMeshProUGUI>(star.star, "subQuestion");
        star.starQuestionParent = Child(star.star, "questions").transform;
        star.starQuestionPrefab = Add<ButtonList>(star.star, "starQuestionPrefab", false);
        star.starButtonPrefab = Add<SurveyButton>(star.star, "star", false);
        star.starButtonPrefab.gameObject.AddComponent<Button>();
        star.onEnable.AddListener(survey.StarOnEnable);

        var radio = survey.radioData;
        radio.radio = Child(go, "radios");
        radio.question = Leaf<TextMeshProUGUI>(radio.radio, "question");
        radio.unanswered = Leaf<TextMeshProUGUI>(radio.radio, "unanswered");
        radio.unansweredImage = Leaf<Image>(radio.radio, "unansweredImage");
        radio.questionParent = Child(radio.radio, "questions").transform;
        radio.questionPrefab = Add<SurveyRadioQuestion>(radio.radio, "questionPrefab", false);
        radio.answerPrefab = Radio(radio.radio, "answer", false);
        radio.onEnable.AddListener(survey.RadioOnEnable);

        var scale = survey.scaleData;
        scale.scale = Child(go, "scales");
        scale.scaleObject = Child(scale.scale, "rating");
        scale.question = Leaf<TextMeshProUGUI>(scale.scaleObject, "question");
        scale.start = Leaf<TextMeshProUGUI>(scale.scaleObject, "start");
        scale.end = Leaf<TextMeshProUGUI>(scale.scaleObject, "end");
        scale.questionParent = Leaf<ToggleGroup>(scale.scaleObject, "points");
        for (int i = 1; i <= 5; i++) Radio(scale.questionParent.gameObject, "point" + i, true);
        scale.unanswered = Leaf<TextMeshProUGUI>(scale.scaleObject, "unanswered");
        scale.unansweredImage = Leaf<Image>(scale.scaleObject, "unansweredImage");
        scale.textObject = Child(scale.scale, "comment");
        scale.why = Leaf<TextMeshProUGUI>(scale.textObject, "why");
        scale.inputField = Leaf<InputField>(scale.textObject, "inputField");
        scale.explanation = Leaf<Text>(scale.textObject, "explanation");
        scale.uncommented = Leaf<Text>(scale.textObject, "uncommented");
        scale.onEnable.AddListener(survey.ScaleOnEnable);

        survey.endingData.ending = Child(go, "ending");
        survey.endingData.endingText = Leaf<TextMeshProUGUI>(survey.endingData.ending, "text");
        survey.endingData.onEnable.AddListener(survey.EndingOnEnable);
        survey.thanksData.thanks = Child(go, "thanks");
        survey.thanksData.thanksText = Leaf<TextMeshProUGUI>(survey.thanksData.thanks, "text");
        return survey;
    }

    // A radio answer (or scale point) that is itself the toggle the player taps.
    static SurveyRadio Radio(GameObject parent, string name, bool active)
    {
        var radio = Add<SurveyRadio>(parent, name, active);
        Object.DestroyImmediate(radio.toggle.gameObject);
        radio.toggle = radio.gameObject.AddComponent<Toggle>();
        return radio;
    }

    // The contact form's fields, each checked by its own rule; send opens the popup with the server's answer, whose button goes back (the hub's form too).
    internal static void ContactForm(ContactUs contact, UnityAction back)
    {
        var go = contact.gameObject;
        Host.Add<SelectableHandler>(go);
        contact.nameField = Field(go, "nameField", f => f.ValidName);
        contact.emailField = Field(go, "emailField", f => f.ValidEmail);
        contact.phoneField = Field(go, "phoneField", f => f.ValidPhone);
        contact.messageField = Field(go, "messageField", null);
        Button(Child(go, "send"), "Send", contact.Contact);
        Leaf<TextMeshProUGUI>(contact.popup, "text");
        contact.popupButton.transform.SetParent(contact.popup.transform, false);
        Button(contact.popupButton, "Back", back);
    }

    static ContactField Field(GameObject form, string name, System.Func<ContactField, UnityAction> rule)
    {
        var field = Add<ContactField>(form, name);
        if (rule != null) field.onValidate.AddListener(rule(field));
        return field;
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
