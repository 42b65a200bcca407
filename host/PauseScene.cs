/*
 * The pause interface of the world scene: PauseUI with its default panel (continue, exit, the
 * left-handed toggle and the drag sensitivity slider) and its message panels named after
 * PausePanel (really exit, the in-level offer, the generic OK / Yes-No message, debug, star rating).
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Adds PauseUI and its panels under the paused panel of the camera manager.</summary>
    static void PauseScreen(Transform pausedPanel)
    {
        // PauseUI is added directly, not through Add, and its fields are filled step by step below
        // before Fill runs.
        GameObject go = Obj("PauseUI", pausedPanel);
        PauseUI pause = go.AddComponent<PauseUI>();
        GameObject def = Obj("panel_default", go.transform);
        Label(def.transform, "title", "PAUSED");
        Button(def.transform, ButtonType.pauseContinue, "CONTINUE");
        Button(def.transform, ButtonType.pauseExit, "EXIT");
        pause.leftHandToggle = Obj("leftHandToggle", def.transform).AddComponent<UIToggle>();
        // Both handlers pass the control itself, so PauseUI reads the toggle's and the slider's
        // current state.
        EventDelegate.Add(pause.leftHandToggle.onChange, () => pause.OnToggleLeftHanded(pause.leftHandToggle));
        pause.leftHandLabel = Label(def.transform, "leftHandLabel");
        pause.sensitivitySlider = Obj("sensitivitySlider", def.transform).AddComponent<UISlider>();
        EventDelegate.Add(pause.sensitivitySlider.onChange, () => pause.OnUpdateSensitivity(pause.sensitivitySlider));
        pause.panel_default = def;
        // messageObjects must exist before Message runs, since Message adds each panel to it.
        pause.messageObjects = new List<GameObject>();

        // Each message panel is named after its PausePanel value and created with false.
        GameObject exit = Message(pause, PausePanel.reallyexit);
        Label(exit.transform, "title", "Really exit?");
        Button(exit.transform, ButtonType.reallyExitYes, "YES");
        Button(exit.transform, ButtonType.reallyExitNo, "NO");

        GameObject generic = Message(pause, PausePanel.generic);
        pause.genericTitle = Label(generic.transform, "genericTitle");
        pause.genericBody = Label(generic.transform, "genericBody");
        pause.genericIcon = Obj("genericIcon", generic.transform).AddComponent<UISprite>();
        // The generic panel's OK, Yes and No buttons are stored as GameObjects.
        pause.okButton = Button(generic.transform, ButtonType.cachedPauseOK, "OK").gameObject;
        pause.yesButton = Button(generic.transform, ButtonType.cachedPauseYes, "YES").gameObject;
        pause.noButton = Button(generic.transform, ButtonType.cachedPauseNo, "NO").gameObject;

        GameObject debug = Message(pause, PausePanel.debug);
        Button(debug.transform, ButtonType.debugNo, "BACK");

        // The offer window is a message panel carrying IngameIAB, with yes and no wired to it.
        pause.IABWindow = Add<IngameIAB>(Message(pause, PausePanel.IngameIAB));
        Delegate(pause.IABWindow.transform, "iab_yes", pause.IABWindow, "YesClicked");
        Delegate(pause.IABWindow.transform, "iab_no", pause.IABWindow, "NoClicked");
        Add<StarRating>(Message(pause, PausePanel.StarRating), s =>
        {
            s.stars_on = new List<GameObject>();
            // Stars 1 to 5 create star_on_1 to star_on_5 and buttons star1 to star5 calling
            // SetRating1 to SetRating5.
            for (int i = 1; i <= 5; i++)
            {
                s.stars_on.Add(Obj("star_on_" + i, s.transform));
                Delegate(s.transform, "star" + i, s, "SetRating" + i);
            }
            s.okButton = Delegate(s.transform, "rating_ok", s, "OkClicked").gameObject;
            Delegate(s.transform, "skip", s, "SetRatingSkipped");
        });
        // The generic icon is the only entry in icons.
        pause.icons = new List<UISprite> { pause.genericIcon };
        // Fill runs last, after every field above is set.
        Fill(pause);
    }

    static GameObject Message(PauseUI pause, PausePanel panel)
    {
        // The panel's name comes from its PausePanel value.
        GameObject go = Obj(panel.ToString(), pause.transform, false);
        pause.messageObjects.Add(go);
        return go;
    }
}
