// "GameScene" as the scene file held it: the managers, the camera, the road, the UI and the
// popup and pool templates, with their serialized references set. Registered with the stand-in's
// SceneManager, so a restart rebuilds it the same way.
using GarnoNo;
using GarnoNo.CustomConsentDialog;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
    public static void Build(string sceneName)
    {
        var w = new SceneWiring();

        if (Object.FindObjectOfType<AdsManager>() == null)
        {
            // The app-wide managers, made once as a boot scene would and kept across loads.
            var app = new GameObject("AppManagers");
            Object.DontDestroyOnLoad(app);
            w.Make<CarLoadingManager>("CarLoadingManager");
            w.Make<AdsManager>("AdsManager", app.transform);
            w.Make<PurchaseManager>("PurchaseManager", app.transform);
            w.Make<GameCenterManager>("GameCenterManager", app.transform);
            w.Make<FirebaseManager>("FirebaseManager", app.transform);
            w.Make<FacebookManager>("FacebookManager", app.transform);
            w.Make<TenjinSDKManager>("TenjinSDKManager", app.transform);
        }

        var settings = ScriptableObject.CreateInstance<GameSettings>();
        AssetData.FillFromFile(settings);
        w.Wire(settings);

        // The rig follows the car; the camera, which Shake holds at its rest spot, sits in it at local zero.
        var rig = w.Make<Camera2DFollow>("CameraRig");
        rig.transform.position = new Vector3(0, 0, -10);
        var camera = w.Make<Camera>("Main Camera", rig.transform);
        camera.gameObject.tag = "MainCamera";
        camera.orthographicSize = settings.NormalCamSize;
        w.Make<BackgroundHandler>(camera.gameObject);
        var shake = w.Make<Shake>(camera.gameObject);
        shake.camTransform = camera.transform;
        SceneWiring.Set(w.Make<LevelChangerUIHandler>("LevelChanger"), "currentCamera", camera);

        var game = w.Make<GameManager>("GameManager");
        game.GameSettings = settings;
        w.Make<RacingManager>("RacingManager");
        w.Make<CarUserDataManager>("CarUserDataManager");
        w.Make<MissionsManager>("MissionsManager");
        var factory = w.Make<CarFactory>("CarFactory");
        var driver = ScriptableObject.CreateInstance<AIControlInput>();
        AssetData.FillFromFile(driver);
        SceneWiring.Set(factory, "aiDriverTemplate", driver);
        var roads = w.Make<RoadCreator>("RoadCreator");
        var line = w.Make<HighScoreLine>("HighScoreLine", roads.transform);
        line.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        line.gameObject.SetActive(false);
        w.Make<ObjectPooler>("ObjectPooler");
        w.Make<CustomConsentDialogManager>("CustomConsentDialogManager");
        w.Make<DailyRewardsManager>("DailyRewardsManager");
        var sound = w.Make<SoundManager>("SoundManager");
        var clips = new ReorderableList_AudioClip();
        foreach (var type in System.Enum.GetNames(typeof(AudioTypes)))
        {
            clips.List.Add(new AudioClip(type));
        }
        SceneWiring.Set(sound, "clips", clips);
        foreach (var loop in new[] { "tireScreechSource", "lightningShockSource" })
        {
            var source = w.Make<AudioSource>(loop, sound.transform);
            source.clip = new AudioClip(loop);
            source.loop = true;
            SceneWiring.Set(sound, loop, source);
        }

        BuildUI(w, camera);
        w.Finish();

        // Art the assets named: blank placeholders.
        var cars = Object.FindObjectOfType<CarUserDataManager>().carDetails.List;
        foreach (var car in cars)
        {
            car.Image = new Sprite(car.Key);
            car.PerfectImage = new Sprite(car.Key + "Perfect");
        }
        var daily = Object.FindObjectOfType<DailyRewardsManager>();
        for (int i = 0; i < 4; i++)
        {
            daily.DailyCarImages.Add(new Sprite("DailyCar" + (i + 1)));
        }
        var dailyPopup = (DailyRewardsPopup)SceneWiring.Get(daily, "popupTemplate");
        ((GameObject)SceneWiring.Get(dailyPopup, "carUnlockedPanel")).SetActive(false);
        var dailyButtons = (System.Collections.Generic.List<DailyRewardButton>)SceneWiring.Get(dailyPopup, "buttons");
        for (int day = 1; day <= 5; day++)
        {
            var button = w.Prefab<DailyRewardButton>("Day" + day, true);
            button.transform.SetParent(dailyPopup.transform, false);
            SceneWiring.Set(button, "rewardDay", day);
            dailyButtons.Add(button);
        }
        // Texts the scene's UI held.
        var tutorial = Object.FindObjectOfType<Tutorial>();
        foreach (var (step, text) in new[] { ("tapAndHoldStep", "Tap and hold"), ("holdStep", "Hold"), ("releaseStep", "Release") })
        {
            ((GameObject)SceneWiring.Get(tutorial, step)).AddComponent<TextMeshProUGUI>().text = text;
        }
        tutorial.gameObject.SetActive(false);
        ((TextMeshProUGUI)SceneWiring.Get(Object.FindObjectOfType<TapToStart>(), "text")).text = "Tap to start";
        var menu = Object.FindObjectOfType<MenuButtons>();
        var market = (PopupMarket)SceneWiring.Get(menu, "marketPopupTemplate");
        // One ruby bonus button, the popup's, shared with the handler; the list scrolls its cars in a view four wide.
        var marketHandler = (MarketHandler)SceneWiring.Get(market, "marketHandler");
        Object.DestroyImmediate(((Component)SceneWiring.Get(marketHandler, "rubyBonusButton")).gameObject);
        SceneWiring.Set(marketHandler, "rubyBonusButton", SceneWiring.Get(market, "rubyBonusButton"));
        SetScroll(marketHandler.GetComponent<ScrollRect>(), (RectTransform)SceneWiring.Get(marketHandler, "contentTransform"),
            new Vector2(4, 1), new Vector2(cars.Count, 1));
        var missions = SceneWiring.Get(menu, "missionsPopupTemplate");
        SetScroll((ScrollRect)SceneWiring.Get(missions, "scroll"), (RectTransform)SceneWiring.Get(missions, "missionsList"),
            new Vector2(1, 5), new Vector2(1, Object.FindObjectOfType<MissionsManager>().Missions.List.Count));
        var carItem = SceneWiring.Get(marketHandler, "marketButtonTemplate");
        ((GameObject)SceneWiring.Get(carItem, "selectedIcon")).AddComponent<Animator>();
        var vip = SceneWiring.Get(Object.FindObjectOfType<GameManager>(), "vipPopupTemplate");
        ((TextMeshProUGUI)SceneWiring.Get(vip, "termsText")).gameObject.AddComponent<OpenHyperlinks>();
        var consent = (Component)SceneWiring.Get(Object.FindObjectOfType<CustomConsentDialogManager>(), "popupTemplate");
        var consentText = w.Prefab<CustomConsentDialogLinkHandler>("consentText", true).GetComponent<TextMeshProUGUI>();
        consentText.text = "We and our partners use your data for personalised ads and analytics. See the privacy policies of " +
            "<link=\"google\">Google</link>, <link=\"facebook\">Facebook</link>, <link=\"mopub-privacy\">MoPub</link>, " +
            "<link=\"mopub-partners\">its partners</link>, <link=\"tenjin\">Tenjin</link>, <link=\"gameanalytics\">GameAnalytics</link> " +
            "and <link=\"belvotec\">ours</link>.";
        consentText.transform.SetParent(consent.transform, false);
        var endRace = Object.FindObjectOfType<EndRaceScript>();
        var completed = (RaceCompletedPanelHandler)SceneWiring.Get(endRace, "raceCompletedPanel");
        var failed = SceneWiring.Get(endRace, "raceFailedPanel");
        ((Component)SceneWiring.Get(failed, "rubyBonusButton")).gameObject.SetActive(false);
        var modeButton = SceneWiring.Get(Object.FindObjectOfType<GameModeController>(), "buttonItem");
        ((GameObject)SceneWiring.Get(modeButton, "notificationIcon")).SetActive(false);
        SceneWiring.Set(completed, "rankingBackgrounds", new[] { new Sprite("First"), new Sprite("Second"), new Sprite("Third"), new Sprite("Other") });
        SceneWiring.Set(Object.FindObjectOfType<ObjectPooler>(), "pooledObjectTemplates", Prefabs.Templates(w));
    }

    // The content holds items of the default size; the view shows part of them.
    static void SetScroll(ScrollRect scroll, RectTransform content, Vector2 viewItems, Vector2 contentItems)
    {
        scroll.content = content;
        var item = content.sizeDelta;
        ((RectTransform)scroll.transform).sizeDelta = Vector2.Scale(item, viewItems);
        content.sizeDelta = Vector2.Scale(item, contentItems);
    }

    static void BuildUI(SceneWiring w, Camera camera)
    {
        var canvas = w.Make<Canvas>(new GameObject("Canvas", typeof(RectTransform)));
        canvas.worldCamera = camera;
        var ui = canvas.transform;

        var start = w.Make<StartMenu>("StartMenu", ui);
        w.Make<MenuButtons>("MenuButtons", start.transform);
        w.Make<GameModeController>("GameModeController", start.transform);
        var settingsPanel = w.Make<SettingsPanel>("SettingsPanel", start.transform);
        foreach (var button in new[] { "soundButton", "hapticButton", "restoreButton", "consentButton" })
        {
            var item = w.Make<Button>(button, settingsPanel.transform);
            item.gameObject.AddComponent<Animator>();
            ((RectTransform)item.transform).sizeDelta = Vector2.zero;
            item.gameObject.SetActive(false);
            SceneWiring.Set(settingsPanel, button, item.transform);
        }
        w.Make<TapToStart>("TapToStart", start.transform);
        w.Make<Currency>("Currency", ui);
        w.Make<Tutorial>("Tutorial", ui);
        w.Make<PerfectText>("PerfectText", ui);
        w.Make<ThrowCommentHandler>("ThrowCommentHandler", ui);
        var racingPanel = w.Make<RacingPanelHandler>("RacingPanel", ui);
        var top3 = new RankingIndicatorHandler[3];
        for (int i = 0; i < 3; i++)
        {
            top3[i] = w.Make<RankingIndicatorHandler>("Rank" + (i + 1), racingPanel.transform);
        }
        SceneWiring.Set(racingPanel, "top3Indicators", top3);
        var end = w.Make<EndGameScript>("EndGamePanel", ui);
        w.Make<ContinuePanel>("ContinuePanel", end.transform).gameObject.SetActive(false);
        end.gameObject.SetActive(false);
        w.Make<EndRaceScript>("EndRacePanel", ui);
        var countdown = w.Make<TextMeshProUGUI>("ResumeCountdown", ui);
        countdown.enabled = false;
        SceneWiring.Set(Object.FindObjectOfType<GameManager>(), "resumeCountdownText", countdown);
        w.Make<PopupManager>("PopupManager", ui);

        var startLine = w.Make<StartLine>("StartLine");
        startLine.transform.position = new Vector3(0, 2, 0);
        var lineCollider = startLine.gameObject.AddComponent<BoxCollider2D>();
        lineCollider.isTrigger = true;
        lineCollider.size = new Vector2(3, 0.2f);
        SceneWiring.Set(startLine, "text", w.Make<TextMeshPro>(new GameObject("StartText", typeof(RectTransform))));
    }
}
