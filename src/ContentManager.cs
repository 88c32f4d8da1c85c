/*
 * Loads the word-game categories for every language at startup and opens the main menu once every
 * tracked request has finished. Awake sets the source locations, cleans old cached data and starts
 * a connection probe. Depending on the network, the server and whether data was saved before, the
 * category lists are read online or from persistent storage. Each entry is then filled in by its
 * own coroutine, which either downloads and caches the words and image or reads the cached copies.
 * Every request goes into a shared list that Update polls to drive the loading bar; when all reach
 * full progress, the lists are sorted and the menu is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


/// <summary>
/// Only marks the method it is placed on as a callback that native code may call; the constructor
/// keeps nothing.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type) { }
}

public class ContentManager : MonoBehaviour
{
    /// <summary>
    /// Set to the first instance in Awake; other scripts read the loaded categories through it.
    /// </summary>
    public static ContentManager Instance;

    public Texture2D defaultBg;

    private string calibrationJsonURL;
    public MainMenuManager mainMenuManager;

    public GameObject mainPanel;
    public Image loadingBar;

    public GameObject warningText;

    /// <summary>
    /// These thresholds are overwritten from the calibration file only when the server is
    /// reachable; otherwise the Inspector values stay.
    /// </summary>
    public float androidAnswerTreshold;

    public float IOSAnswerTreshold;

    public float androidDefaultTreshold;

    public float IOSDefaultTreshold;

    private string[] onlineCategoryURL;
    /// <summary>
    /// Must hold at least as many entries as onlineCategoryURL, because both arrays are walked up
    /// to languageCount.
    /// </summary>
    private string[] localCategoryURL;
    /// <summary>
    /// Prefix that turns a local path into a file URL, so WWW can read cached files the same way it
    /// reads web requests.
    /// </summary>
    private string pathHeader;

    public List<Categories> categories = new List<Categories>();
    private List<Category> singleCategory = new List<Category>();

    private string[] temptWordsArray;
    private string savePath;

    private int languageCount;
    private int currentLanguageToFetch;
    /// <summary>
    /// Index of the Categories entry that the next loaded list gets. It only advances in the same
    /// success branch that appends to categories, so it stays equal to the position of the entry
    /// just added.
    /// </summary>
    private int recordedCategoryIndex;

    /// <summary>
    /// Scratch values, overwritten for each entry in ProcessDatas; they are passed as arguments, so
    /// every started coroutine keeps its own copy.
    /// </summary>
    private string jsonCategory;
    private int jsonCategoryOrder;
    private int jsonVersion;

    private string imageURL;

    /// <summary>
    /// Every request whose progress feeds the loading bar; failed ones that never reached full
    /// progress are taken out again.
    /// </summary>
    private List<WWW> yields;
    /// <summary>
    /// Once true it stays true, so YieldDone is started only once.
    /// </summary>
    private bool isYieldsDone;
    private bool checkForYields;

    private string[] categoryURL;

    private bool isInternetConnected;

    void Awake()
    {
        if (Instance == null)
        {
            //If no instance of this class is assigned, assign this clas to the field.
            Instance = this;
            pathHeader = @"file:///";
            //Close main panel
            mainPanel.SetActive(false);
            //Category datas of chosen language
            categories = new List<Categories>();
            //Categories Urls
            onlineCategoryURL = new string[3];
            onlineCategoryURL[0] = @"http://www.wordgame-content.example/whatis/CategoriesENG.json";
            onlineCategoryURL[1] = @"http://www.wordgame-content.example/whatis/CategoriesTR.json";
            onlineCategoryURL[2] = @"http://www.wordgame-content.example/whatis/CategoriesESP.json";
            //CalibrationDatas Url
            calibrationJsonURL = @"http://www.wordgame-content.example/whatis/DeviceCalibration.json";
            //Local Categories Urls
            localCategoryURL = new string[3];
            localCategoryURL[0] = pathHeader + Application.persistentDataPath + "/CategoriesENG.json";
            localCategoryURL[1] = pathHeader + Application.persistentDataPath + "/CategoriesTR.json";
            localCategoryURL[2] = pathHeader + Application.persistentDataPath + "/CategoriesESP.json";
            languageCount = onlineCategoryURL.Length;
            //www Datas
            yields = new List<WWW>();
            // The cleanup runs before the probe starts, so version keys are already wiped when
            // IsNewVersion is first asked.
            RemoveUnnecessarryCategories();
            DeleteOldImageFolders();
            StartCoroutine(CheckInternetConnection());
        }
        else
        {
            // A second copy, for example from a reloaded scene, removes itself so the one Instance
            // keeps its loaded data.
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (checkForYields)
        {
            // Polls every frame only after ProcessDatas has set the flag, until GetYieldConditions
            // sees all requests finished.
            GetYieldConditions();
        }
    }

    public IEnumerator GetCalibrationDatas(string calibJsonURL)
    {
        WWW www = new WWW(calibJsonURL);
        yields.Add(www);
        yield return www;

        // On error the thresholds keep their current values; the request stays in yields, so its
        // progress still counts toward the bar.
        if (www.error == null)
        {
            var jsonData = JSON.Parse(www.text);
            androidAnswerTreshold = jsonData["AndroidAnswerTreshold"].AsFloat;
            IOSAnswerTreshold = jsonData["IOSAnswerTreshold"].AsFloat;
            IOSDefaultTreshold = jsonData["IOSDefaultTreshold"].AsFloat;
            androidDefaultTreshold = jsonData["AndroidDefaultTreshold"].AsFloat;
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
        }
    }

    public IEnumerator GetCategoryDatas(string jsonPath)
    {
        WWW www = new WWW(jsonPath);
        yields.Add(www);
        yield return www;

        if (www.error == null)
        {
            // A fresh list per language. It is handed to the new Categories entry, and later
            // coroutines fill it through categories[index].CurrCategories.
            singleCategory = new List<Category>();
            var jsonData = JSON.Parse(www.text);
            categories.Add(new Categories(CheckAndSetCategoryLang(jsonData["Language"]), singleCategory));
            // The index is passed before it is incremented, so the entries of this list land in
            // the Categories entry just appended.
            ProcessDatas(jsonData, recordedCategoryIndex, isInternetConnected);
            recordedCategoryIndex++;
        }
        else
        {
            // A failed request below full progress is dropped, so it cannot keep the loading bar
            // from ever counting as done.
            if (www.progress < 1)
            {
                yields.Remove(www);
            }

            Debug.Log("WWW Error: " + www.error);
        }
    }

    void ProcessDatas(JSONNode parsedJson, int categoriesIndex, bool isInternetConnected)
    {
        string categoryLanguage = parsedJson["Language"];
        // When online, the whole list is cached as Categories<Language>.json, the name
        // localCategoryURL reads back when the language is ENG, TR or ESP.
        if (isInternetConnected)
            SaveJsonData(parsedJson.ToString(), Application.persistentDataPath, @"Categories" + categoryLanguage);
        for (int i = 0; i < parsedJson["Category"].Count; i++)
        {
            //Yieild Process
            jsonCategory = parsedJson["Category"][i]["Name"].Value;
            jsonVersion = parsedJson["Category"][i]["Version"].AsInt;
            jsonCategoryOrder = parsedJson["Category"][i]["Order"].AsInt;
            if (isInternetConnected)
            {
                // The version key is the language plus the fixed category name, the same key
                // SaveCategoryImage writes after a successful download.
                if (IsNewVersion(categoryLanguage + SpecialCharacterFixer.Instance.FixString(jsonCategory), jsonVersion))
                {
                    // A new array per entry, so each started coroutine owns its own words even
                    // though the field is reused.
                    temptWordsArray = new string[parsedJson["Category"][i]["Words"].Count];
                    for (int j = 0; j < parsedJson["Category"][i]["Words"].Count; j++)
                    {
                        temptWordsArray[j] = parsedJson["Category"][i]["Words"][j];
                    }

                    imageURL = parsedJson["Category"][i]["ImageURL"];
                    savePath = Application.persistentDataPath + "/" + "Category" + "/" +
                               categoryLanguage + "/" + SpecialCharacterFixer.Instance.FixString(jsonCategory);
                    // Cached as Datas.json in Category/<language>/<name>, the file LoadLocalDatas
                    // reads when this version is already stored.
                    SaveJsonData(parsedJson["Category"][i].ToString(), savePath, @"Datas");

                    StartCoroutine(LoadAndSaveDatasFromServer(imageURL, categoryLanguage, jsonCategoryOrder,
                        categoriesIndex, parsedJson["Category"][i].ToString(), temptWordsArray, savePath,
                        jsonVersion));
                }
                else
                {
                    // The stored version is current, so the cached words and image are used
                    // instead of downloading again.
                    string filePath = pathHeader + Application.persistentDataPath + "/" + "Category" + "/" +
                                      (string)parsedJson["Language"] + "/" +
                                      SpecialCharacterFixer.Instance.FixString(jsonCategory);
                    StartCoroutine(LoadLocalDatas(filePath, parsedJson["Language"],
                        jsonCategoryOrder, categoriesIndex));
                }
            }
            else
            {
                // Offline, every entry is read from the cache and nothing is saved.
                string filePath = pathHeader + Application.persistentDataPath+ "/" + "Category" + "/" +
                                  (string)parsedJson["Language"] + "/" + SpecialCharacterFixer.Instance.FixString(jsonCategory);
                StartCoroutine(LoadLocalDatas(filePath, parsedJson["Language"],
                    jsonCategoryOrder, categoriesIndex));
            }
        }
        // Set after all coroutines for this list are started, so their first requests are already
        // in yields when polling begins.
        checkForYields = true;
    }

    public IEnumerator LoadAndSaveDatasFromServer(string imageURL, string catLang, int catOrder, int catIndex,
        string data, string[] words, string savePath, int version)
    {
        JSONNode jsonData = JSON.Parse(data);

        WWW www = new WWW(imageURL);
        yields.Add(www);
        yield return www;
        if (www.error == null)
        {
            Texture2D texture = www.texture;
            // The version is recorded only after the image is saved. If the image fails, no
            // version is stored and the next online run treats the entry as new again.
            SaveCategoryImage(texture, savePath, Path.GetFileNameWithoutExtension(imageURL),
                catLang + SpecialCharacterFixer.Instance.FixString(jsonData["Name"]), version);
            categories[catIndex].CurrCategories.Add(
                new Category(jsonData["Name"], catOrder, texture, jsonData["Info"], words));
        }
        else
        {
            if (www.progress < 1)
            {
                yields.Remove(www);
            }

            Debug.Log("Cannot get image from server assigning default Bg" + www.error + "  URL:" + imageURL);
            // The entry is still added, with the default background, so the category stays
            // playable.
            categories[catIndex].CurrCategories.Add(new Category(jsonData["Name"], catOrder, defaultBg,
                jsonData["Info"], words));
        }
    }

    public IEnumerator LoadLocalDatas(string path, string catLang, int catOrder, int catIndex)
    {
        // Reads the category JSON that ProcessDatas cached; its words, name and info rebuild the
        // entry.
        WWW www = new WWW(path + @"/Datas.json");
        yields.Add(www);
        yield return www;
        if (www.error == null)
        {
            JSONNode currentCategoryJsonData = JSON.Parse(www.text);
            //Words
            string[] words = new string[currentCategoryJsonData["Words"].Count];
            for (int j = 0; j < currentCategoryJsonData["Words"].Count; j++)
            {
                words[j] = currentCategoryJsonData["Words"][j];
            }

            // Image
            www = new WWW(pathHeader + Application.persistentDataPath +
                          @"/Images/" + Path.GetFileNameWithoutExtension
                              (SpecialCharacterFixer.Instance.FixString(currentCategoryJsonData["ImageURL"])) +
                          ".png");
            // The image request joins yields only after the JSON has loaded; the PNG comes from
            // the shared Images folder, named after the image URL's file name.
            yields.Add(www);
            yield return www;
            if (www.error == null)
            {
                categories[catIndex].CurrCategories.Add(new Category(currentCategoryJsonData["Name"],
                    catOrder, www.texture, currentCategoryJsonData["Info"], words));
            }
            else
            {
                if (www.progress < 1)
                {
                    yields.Remove(www);
                }

                Debug.Log("Cannot Get Image From Folder assigning default bg" + www.error);
                categories[catIndex].CurrCategories.Add(new Category(currentCategoryJsonData["Name"],
                    catOrder, defaultBg, currentCategoryJsonData["Info"], words));
            }
        }
        else
        {
            // No entry is added for this category, so that language's list comes out shorter.
            Debug.Log("Cannot resolve json from folder " + www.error);
        }
    }

    void SaveJsonData(string jsonData, string filePath, string jsonDataName)
    {
        string targetPath = filePath + @"/" + jsonDataName + ".json";
        // Paths are built from names in the downloaded JSON, so writing is refused unless both the
        // folder and the file resolve under persistent storage.
        if (!IsInsidePersistentData(filePath) || !IsInsidePersistentData(targetPath))
        {
            Debug.Log("Json path is outside of data folder, not saving: " + targetPath);
            return;
        }

        if (!Directory.Exists(filePath))
        {
            Directory.CreateDirectory(filePath);
        }

        File.WriteAllText(targetPath, jsonData);
    }

    /// <summary>
    /// Compares normalized full paths. With a base of /data/app, the paths /data/app and
    /// /data/app/x pass, while /data/app2/x fails because the base must be followed by a separator.
    /// </summary>
    private static bool IsInsidePersistentData(string path)
    {
        string basePath = Path.GetFullPath(Application.persistentDataPath)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string fullPath = Path.GetFullPath(path)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        return fullPath.Equals(basePath, StringComparison.Ordinal) ||
               fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.Ordinal);
    }

    public void SaveCategoryImage(Texture2D texture, string folderPath, string imageName, string playerPrefSaving,
        int version)
    {
        // Images always go to one shared Images folder under persistent storage, which is where
        // LoadLocalDatas looks for them.
        folderPath = Application.persistentDataPath + "/Images/";

        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        File.WriteAllBytes(folderPath + @"/" + SpecialCharacterFixer.Instance.FixString(imageName) + ".png",
            texture.EncodeToPNG());
        Debug.Log("PlayerPrefs Saving: " + playerPrefSaving);
        // Stores the version under language plus category name, so IsNewVersion skips this entry
        // until a higher version arrives.
        PlayerPrefs.SetInt(playerPrefSaving, version);
    }

    private void RemoveUnnecessarryCategories()
    {
        // Removes one fixed Turkish category folder from the cache if it is present.
        if (Directory.Exists(Application.persistentDataPath + "/Category/TR/Diziler"))
        {
            Debug.Log("Directory Exists Removing: " + Application.persistentDataPath + "/Category/TR/Diziler");
            Directory.Delete(Application.persistentDataPath + "/Category/TR/Diziler", true);
        }
    }

    private void DeleteOldImageFolders()
    {
        // A one-time cleanup, guarded by a flag that is set at the end.
        if (PlayerPrefs.GetInt("IsOldImagesDeleted") != 1)
        {
            // Wiping all prefs also removes every version key, FirstDatas, FirstTutorial and the
            // saved language. The next online run therefore redownloads every category, and an
            // offline run waits for the connection because FirstDatas is gone.
            PlayerPrefs.DeleteAll();

            savePath = Application.persistentDataPath + "/Images/";

            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            if (Directory.Exists(Application.persistentDataPath + "/" + "Category" + "/"))
            {
                var languageDirectories = Directory.GetDirectories(Application.persistentDataPath + "/" + "Category");
                foreach (string languageDirectory in languageDirectories)
                {
                    var categoryDirectories = Directory.GetDirectories(languageDirectory);
                    foreach (string categoryDirectory in categoryDirectories)
                    {
                        // Only PNGs inside Category/<language>/<category> folders are removed; the
                        // cached JSON files stay.
                        var allFiles = Directory.GetFiles(categoryDirectory, "*.png");
                        foreach (string file in allFiles)
                        {
                            Debug.Log("Deleting : " + file);
                            File.Delete(file);
                        }
                    }
                }
            }

            PlayerPrefs.SetInt("IsOldImagesDeleted", 1);
        }
    }

    /// <summary>
    /// A missing key counts as new. A stored 3 against a version of 4 returns true, while a stored
    /// 4 against 4 returns false.
    /// </summary>
    bool IsNewVersion(string categoryName, int version)
    {
        if (PlayerPrefs.HasKey(categoryName))
        {
            if (PlayerPrefs.GetInt(categoryName) < version)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Averages the progress of all tracked requests into the bar. For three requests at 1, 0.5 and
    /// 0, the fill is 1.5 / 3 = 0.5.
    /// </summary>
    void GetYieldConditions()
    {
        int yieldCount = 0;
        float sumOfYieldsProgress = 0;
        yieldCount = yields.Count;
        if (!isYieldsDone)
        {
            isYieldsDone = true;
            foreach (WWW www in yields)
            {
                sumOfYieldsProgress += www.progress;
                if (www.progress < 1)
                {
                    isYieldsDone = false;
                }
            }

            loadingBar.fillAmount = sumOfYieldsProgress / yieldCount;
            if (isYieldsDone)
            {
                checkForYields = false;
                // Polling stops first, so the menu setup in YieldDone is started only once.
                StartCoroutine(YieldDone());
            }
        }
    }

    IEnumerator YieldDone()
    {
        yield return new WaitForSeconds(0.5f);
        if (!PlayerPrefs.HasKey("FirstDatas"))
        {
            // Marks that data has been loaded once, which lets later offline or server-down
            // launches fall back to the cached files.
            PlayerPrefs.SetInt("FirstDatas", 1);
        }

        yield return new WaitForEndOfFrame();
        loadingBar.gameObject.SetActive(false);
        mainPanel.SetActive(true);
        // Coroutines add entries in the order they finish, so they are sorted by Order before the
        // menu uses them.
        SortListsByOrder();
        mainMenuManager.GetComponent<MainMenuManager>().SetUIElemenets();
        //Check if player is new and display tutorial
        if (!PlayerPrefs.HasKey("FirstTutorial"))
        {
            PlayerPrefs.SetInt("FirstTutorial", 1);
            mainMenuManager.GetComponent<MainMenuManager>().tutorialPanel.SetActive(true);
        }

        Debug.Log("Yields done");
    }

    /// <summary>
    /// Matches the JSON language string against the enum names; any other value is treated as ENG.
    /// </summary>
    LANGUAGES CheckAndSetCategoryLang(string lang)
    {
        if (lang.Equals(LANGUAGES.ENG.ToString()))
        {
            return LANGUAGES.ENG;
        }
        else if (lang.Equals(LANGUAGES.TR.ToString()))
        {
            return LANGUAGES.TR;
        }
        else if (lang.Equals(LANGUAGES.ESP.ToString()))
        {
            return LANGUAGES.ESP;
        }
        else
        {
            return LANGUAGES.ENG;
        }
    }

    private IEnumerator CheckInternetConnection()
    {
        // A request to a fixed public site serves only as a connectivity check; its content is not
        // used.
        var www = new WWW("http://google.com");
        yield return www;
        if (www.error != null)
        {
            isInternetConnected = false;
            Debug.Log("There is No internet Connection");
            // Without a connection, cached data is used only if a previous run finished loading.
            if (PlayerPrefs.HasKey("FirstDatas"))
            {
                warningText.SetActive(false);
                loadingBar.gameObject.SetActive(true);
                // Set source path of local files
                categoryURL = localCategoryURL;
                //Get local datas
                currentLanguageToFetch = 0;
                while (currentLanguageToFetch < languageCount)
                {
                    StartCoroutine(GetCategoryDatas(categoryURL[currentLanguageToFetch]));
                    currentLanguageToFetch++;
                }
            }
            else
            {
                loadingBar.gameObject.SetActive(false);
                warningText.SetActive(true);
                // With no connection and no cached data, the warning stays up and the probe
                // retries every second until a connection appears.
                yield return new WaitForSeconds(1);
                StartCoroutine(CheckInternetConnection());
                Debug.Log("No Internet Connection");
            }
        }
        else
        {
            //There is Internet Connection Check connection to server
            Debug.Log("There is internet Connection. Check server down ? and contirnue");
            isInternetConnected = true;
            loadingBar.gameObject.SetActive(true);
            // The first category file is fetched only to check that the content server answers;
            // GetCategoryDatas downloads it again.
            www = new WWW(onlineCategoryURL[0]);
            yield return www;
            if (www.error == null)
            {
                Debug.Log("Server working");
                // Calibration is fetched in parallel with the category lists, and its request is
                // also tracked in yields.
                StartCoroutine(GetCalibrationDatas(calibrationJsonURL));
                warningText.SetActive(false);
                categoryURL = onlineCategoryURL;
                currentLanguageToFetch = 0;
                while (currentLanguageToFetch < languageCount)
                {
                    StartCoroutine(GetCategoryDatas(categoryURL[currentLanguageToFetch]));
                    currentLanguageToFetch++;
                }
            }
            else
            {
                //Server error
                if (PlayerPrefs.HasKey("FirstDatas"))
                {
                    Debug.Log("Server Down but recorded Datas available. Check for them");
                    // Cleared so that ProcessDatas neither overwrites the cache nor downloads
                    // anything, and loads every entry locally.
                    isInternetConnected = false;
                    warningText.SetActive(false);
                    categoryURL = localCategoryURL;
                    //Get local datas
                    currentLanguageToFetch = 0;
                    while (currentLanguageToFetch < languageCount)
                    {
                        StartCoroutine(GetCategoryDatas(categoryURL[currentLanguageToFetch]));
                        currentLanguageToFetch++;
                    }
                }
                else
                {
                    // Server Down and no recorded Datas
                    loadingBar.gameObject.SetActive(false);
                    // In this branch no retry is started, so the warning stays until the app is
                    // restarted.
                    warningText.SetActive(true);
                    Debug.Log("Server Down and no recorded Datas");
                }
            }
        }
    }

    private void SortListsByOrder()
    {
        for (int i = 0; i < categories.Count; i++)
        {
            // Ascending by Order. For example, entries with orders 3, 1 and 2 end up as 1, 2, 3.
            categories[i].CurrCategories.Sort((Category A, Category B) => { return A.Order.CompareTo(B.Order); });
        }
    }
}

/// <summary>
/// Pairs a language with its category list. The list object is shared with the loading coroutines,
/// which keep adding to it after construction.
/// </summary>
[Serializable]
public class Categories
{
    public LANGUAGES CurrLanguage;
    public List<Category> CurrCategories;

    public Categories(LANGUAGES currLanguage, List<Category> currCategories)
    {
        CurrLanguage = currLanguage;
        CurrCategories = currCategories;
    }
}

/// <summary>
/// One playable category: its display name, its sort position, its background image, its info text
/// and its word list.
/// </summary>
[Serializable]
public class Category
{
    public string Name;
    public int Order;
    public Texture2D Image;
    public string Info;
    public string[] Words;

    public Category(string name, int order, Texture2D image, string info, string[] words)
    {
        Name = name;
        Order = order;
        Image = image;
        Info = info;
        Words = words;
    }

    public Category()
    {
    }
}
