// The question editor's scene: GeneralData with the course data and the lists every quiz-data decode fills, and the
// editor canvas (infobox, its two question views and its popup).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

static class EditorScene
{
    public static void Build()
    {
        var root = new GameObject("GeneralData");
        var gd = Host.Add<GeneralData>(root);
        gd.silentQuit = true;
        gd.panelMinigame = gd.panelMinigameIntro = null;
        var course = Child(root, "amll");
        course.tag = "CourseData";
        var loader = Host.Add<CourseDataLoader>(course);
        loader.courseData = new RENSANOR.CourseData { CourseMnemonic = "amll", translations = new List<TextAsset>() };
        loader.min_app_version = "1.0";

        // Not shown in the editor: the decode rebuilds them from the course's dataWeek.
        var exhibitors = Child(root, "exhibitorList");
        gd.exhibitorList = Host.Add<ExhibitorList>(exhibitors);
        gd.exhibitorList.dayPrefab = Host.Add<ExhibitorItem>(Child(exhibitors, "dayPrefab"));
        var schedule = Child(root, "scheduleList");
        gd.scheduleList = Host.Add<ScheduleList>(schedule);
        gd.scheduleList.dayPrefab = Host.Add<ScheduleDay>(Child(schedule, "dayPrefab"));
        gd.scheduleList.dayPrefab.scheduleItem = Host.Add<ScheduleItem>(Child(gd.scheduleList.dayPrefab.gameObject, "scheduleItem"));
        gd.scheduleList.dayPrefab.scheduleItem.speakerPrefab = Host.Add<SpeakerItem>(Child(gd.scheduleList.dayPrefab.scheduleItem.gameObject, "speakerPrefab"));
        exhibitors.SetActive(false);
        schedule.SetActive(false);
        gd.serverPanel = Host.Add<ServerPanel>(Child(root, "serverPanel"));  // the image loader shows its progress there
        var downloads = Host.Add<DownloadManager>(Child(root, "downloadManager"));
        downloads.elementPrefab = Host.Add<DownloadElement>(Child(downloads.gameObject, "elementPrefab"));

        var canvas = new GameObject("Canvas");
        var panels = Host.Add<CanvasManager>(canvas);
        var editor = Child(canvas, "infobox");
        var info = Host.Add<infobox>(editor);
        panels.firstPanel = gd.signInPanel = editor;
        View(info.round1, 2);
        View(info.round2, 4);
        info.popupDialog = Host.Add<reviewpopup>(Child(editor, "popupDialog"));
        info.popupDialog.okButton.onClick.AddListener(info.popupDialog.OnOkButton);
        info.popupDialog.cancelButton.onClick.AddListener(info.popupDialog.OnCancelButton);
        info.popupDialog.gameObject.SetActive(false);
    }

    // One question view: the topic, the question and its answers (0 the correct one) are input fields that write back on end of edit.
    static void View(GameObject view, int answers)
    {
        var r = Host.Add<Round1Test>(view);
        r.topicText[0] = Field(view, "topicText", r.UpdateHeaderFromInput);
        r.questionText[0] = Field(view, "questionText", r.UpdateQuestionFromInput);
        var edits = new Action<InputField>[] { r.UpdateButtonFromInput0, r.UpdateButtonFromInput1, r.UpdateButtonFromInput2, r.UpdateButtonFromInput3 };
        r.buttons = new GameObject[answers];
        for (int i = 0; i < answers; i++)
            r.buttons[i] = Field(view, "button" + i, edits[i]);
        r.problemQuestion.onValueChanged.AddListener(_ => r.UpdateProblemQuestion());
        view.SetActive(false);
    }

    static GameObject Field(GameObject parent, string name, Action<InputField> edit)
    {
        var go = Child(parent, name);
        var field = go.AddComponent<InputField>();
        field.onEndEdit.AddListener(_ => edit(field));
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
