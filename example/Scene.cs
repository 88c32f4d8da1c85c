// Builds the game's scene as the Unity scene would hold it: its objects, components, references and
// inspector values, under an inactive root that is then activated, so that it loads like a Unity scene.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// The root stays inactive while the scene is built, so no behaviour wakes before its
    /// references and inspector values are set.
    /// </summary>
    public static GameObject Build()
    {
        var root = new GameObject("Scene");
        root.SetActive(false);
        // Prefabs stay outside the scene.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        // Children are added in this order, and when the root is activated they wake in the same
        // order, parent before children.
        GameObject persistent = Make("StaticParent", root);
        persistent.AddComponent<StaticParent>();
        Make("LanguageLocalization", persistent).AddComponent<LanguageLocalization>();
        Make("SpecialCharacterFixer", persistent).AddComponent<SpecialCharacterFixer>();
        GameManager gameManager = Make("GameManager", persistent).AddComponent<GameManager>();
        GameObject soundObject = Make("SoundManager", persistent);
        SoundManager soundManager = soundObject.AddComponent<SoundManager>();
        // Each public AudioSource field gets its own child object named after the field.
        foreach (var field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
        {
            field.SetValue(soundManager, Make(field.Name, soundObject).AddComponent<AudioSource>());
        }
        Make("MoreApps", persistent).AddComponent<MoreApps>();
        InAppManager inAppManager = Make("InAppManager", persistent).AddComponent<InAppManager>();
        // InAppManager reads these ids in its Awake, which runs only when the root is activated,
        // after they are set.
        inAppManager.customGameID = "com.wordgame.customgame";
        inAppManager.customWordGameID = "com.wordgame.customwordgame";
        Make("PlayerPrefsManager", persistent).AddComponent<PlayerPrefsManager>();

        ContentManager contentManager = Make("ContentManager", root).AddComponent<ContentManager>();
        contentManager.defaultBg = new Texture2D(8, 8) { name = "DefaultBg" };
        contentManager.loadingBar = Make("LoadingBar", root).AddComponent<Image>();
        // It starts empty; Program prints each later change while the bar is shown.
        contentManager.loadingBar.fillAmount = 0;
        // The Text starts out holding the key itself, here noConnection.
        contentManager.warningText = Localized("WarningText", root, "noConnection");
        contentManager.warningText.SetActive(false);

        GameObject mainPanel = Make("MainPanel", root);
        contentManager.mainPanel = mainPanel;
        MainMenuManager mainMenu = mainPanel.AddComponent<MainMenuManager>();
        contentManager.mainMenuManager = mainMenu;
        // The list starts 600 wide and 0 high; MainMenuManager sets its height to the row height
        // times the row count, so 5 rows of 120 give 600.
        mainMenu.categoriesTransform = List("Categories", mainPanel);
        // The template carries what SetUIElemenets reads from each clone: an Image for the sprite,
        // a Button for the tap and a Text below it for the name.
        mainMenu.categoryRow = Make("CategoryRow", prefabs);
        mainMenu.categoryRow.AddComponent<Image>();
        mainMenu.categoryRow.AddComponent<Button>();
        Make("Name", mainMenu.categoryRow).AddComponent<Text>();
        ((RectTransform)mainMenu.categoryRow.transform).sizeDelta = new Vector2(600, 120);
        mainMenu.tutorialPanel = Make("TutorialPanel", mainPanel);
        mainMenu.tutorialPanel.SetActive(false);
        Localized("TutorialText", mainMenu.tutorialPanel, "tutorial");
        GameObject customGameButton = Make("CustomGameButton", mainPanel);
        customGameButton.AddComponent<CustomGameButton>().priceText = Make("PriceText", customGameButton).AddComponent<Text>();
        GameObject customWordGameButton = Make("CustomWordGameButton", mainPanel);
        customWordGameButton.AddComponent<CustomWordGameButton>().priceText = Make("PriceText", customWordGameButton).AddComponent<Text>();

        GameObject customGamePanel = Make("CustomGamePanel", root);
        customGamePanel.SetActive(false);
        CustomGameManager customGame = customGamePanel.AddComponent<CustomGameManager>();
        customGame.allCategoriesTransform = List("AllCategories", customGamePanel);
        customGame.selectedCategoriesTransform = List("SelectedCategories", customGamePanel);
        customGame.singleCustomGameCat = Make("CustomCategoryRow", prefabs);
        CustomSingleCatButton row = customGame.singleCustomGameCat.AddComponent<CustomSingleCatButton>();
        row.thisButton = customGame.singleCustomGameCat.AddComponent<Button>();
        row.currentCatNameText = Make("Name", customGame.singleCustomGameCat).AddComponent<Text>();
        ((RectTransform)customGame.singleCustomGameCat.transform).sizeDelta = new Vector2(600, 80);
        // Each panel passes only its own manager, so a TimeButton has one manager set and the
        // other null.
        customGame.timeButtons = TimeButtons(customGamePanel, customGame, null);
        customGame.playButton = Make("Play", customGamePanel).AddComponent<Button>();
        // Play calls GameManager.StartGame directly through the button's listener.
        customGame.playButton.onClick.AddListener(gameManager.StartGame);

        GameObject customWordGamePanel = Make("CustomWordGamePanel", root);
        customWordGamePanel.SetActive(false);
        CustomWordGameManager customWordGame = customWordGamePanel.AddComponent<CustomWordGameManager>();
        customWordGame.timeButtons = TimeButtons(customWordGamePanel, null, customWordGame);

        // Activation runs Awake and OnEnable down the hierarchy in creation order, skipping the
        // inactive panels and the warning.
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// SetParent triggers a lifecycle sync, but nothing wakes while the new object sits under the
    /// inactive root.
    /// </summary>
    static GameObject Make(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static RectTransform List(string name, GameObject parent)
    {
        var list = (RectTransform)Make(name, parent).transform;
        list.sizeDelta = new Vector2(600, 0);
        return list;
    }

    static GameObject Localized(string name, GameObject parent, string key)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Text>().text = key;
        go.AddComponent<LocalizedTextSetter>();
        return go;
    }

    static TimeButton[] TimeButtons(GameObject panel, CustomGameManager customGame, CustomWordGameManager customWordGame)
    {
        // These build four buttons named Time30 to Time120, each with an amber active color and a
        // text child that starts empty, so "tap Time60" finds one by its name.
        return new[] { 30, 60, 90, 120 }.Select(time =>
        {
            GameObject go = Make("Time" + time, panel);
            TimeButton button = go.AddComponent<TimeButton>();
            button.time = time;
            button.currButton = go.AddComponent<Button>();
            button.selectedLabel = Make("SelectedLabel", go);
            button.secText = Make("Text", go).AddComponent<Text>();
            button.activeColor = new Color32(255, 196, 0, 255);
            button.customGameManager = customGame;
            button.customWordGameManager = customWordGame;
            return button;
        }).ToArray();
    }
}
