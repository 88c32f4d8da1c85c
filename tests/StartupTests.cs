/*
 * Tests start-up content loading against the local content server from SceneTest. The first online
 * start downloads every language's categories, sorts them, and caches the lists, word files and
 * images. Later starts read that cache offline or with the content host missing. A newer Version
 * on the server downloads a category again. With neither connection nor cache, a warning shows and
 * the check retries. Tests change what the server returns by serving a ContentCopy they edited,
 * and RestartToMenu runs start-up again with the data kept.
 */
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartupTests : SceneTest
{
    /// <summary>
    /// These are the category names held for one language, in stored order; Single requires exactly
    /// one entry per language.
    /// </summary>
    static string[] Names(LANGUAGES language) =>
        ContentManager.Instance.categories.Single(c => c.CurrLanguage == language).CurrCategories.Select(c => c.Name).ToArray();

    /// <summary>
    /// These are the texts of the main menu rows, in child order.
    /// </summary>
    static string[] Rows() =>
        Find("Categories").transform.Cast<Transform>().Select(row => row.gameObject.GetComponentInChildren<Text>().text).ToArray();

    /// <summary>
    /// This is shared by the online and the cached starts, so the English content must come out the
    /// same either way. A width of 8 and a non-default image show that the served picture loaded.
    /// </summary>
    static void AssertEnglishMenu()
    {
        Assert.Equal(new[] { "Animals", "Movies" }, Names(LANGUAGES.ENG));
        Assert.Equal(new[] { "Animals", "Movies" }, Rows());
        Assert.Equal(new[] { "Titanic", "Jaws", "Rocky" }, Category("Movies").Words);
        Assert.Equal(8, Category("Movies").Image.width);
        Assert.False(Category("Movies").Image == ContentManager.Instance.defaultBg);
    }

    [Fact]
    public void OnlineFirstStartLoadsSortsAndCachesEveryLanguage()
    {
        StartToMenu();

        AssertEnglishMenu();
        Assert.Equal(new[] { "Hayvanlar", "Türkiye'nin Şehirleri" }, Names(LANGUAGES.TR));
        Assert.Equal(new[] { "Animales", "Comida", "Deportes" }, Names(LANGUAGES.ESP));
        Assert.True(File.Exists(Path.Combine(Data, "CategoriesTR.json")));
        // The cache path uses the fixed form of the name: "Türkiye'nin Şehirleri" becomes the
        // folder "Turkiyenin-Sehirleri".
        JSONNode cached = JSON.Parse(File.ReadAllText(Path.Combine(Data, "Category/TR/Turkiyenin-Sehirleri/Datas.json")));
        Assert.Equal("İzmir", (string)cached["Words"][1]);
        Assert.True(File.Exists(Path.Combine(Data, "Images/Sehirler.png")));
        // The PlayerPrefs key is the language plus the fixed name, and it holds the cached
        // version, 1.
        Assert.Equal(1, PlayerPrefs.GetInt("TRTurkiyenin-Sehirleri"));
        Assert.Equal(0.6f, ContentManager.Instance.androidAnswerTreshold);
        Assert.Equal(0.25f, ContentManager.Instance.IOSDefaultTreshold);
        Assert.False(Find("LoadingBar").activeSelf);
        // Only the first start shows the tutorial; the later start in the next test hides it.
        Assert.True(Find("TutorialPanel").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("FirstDatas"));
    }

    [Fact]
    public void LaterStartsReadTheCacheWithNoConnectionOrWithTheServerDown()
    {
        StartToMenu();
        // With the server stopped, the restarted menu can come only from the cache.
        StopServer();
        RestartToMenu();
        AssertEnglishMenu();
        Assert.False(Find("TutorialPanel").activeSelf);

        string serverDown = ContentCopy();
        // The server still runs but no longer has the content host's folder.
        Directory.Delete(Path.Combine(serverDown, "www.wordgame-content.example"), true);
        Serve(serverDown);
        // A cached language file that is gone fails without holding up the rest.
        File.Delete(Path.Combine(Data, "CategoriesESP.json"));
        RestartToMenu();
        AssertEnglishMenu();
    }

    [Fact]
    public void ANewerServerVersionDownloadsAgainAndTheSameVersionReadsTheCache()
    {
        StartToMenu();
        string folder = ContentCopy();
        string english = Path.Combine(folder, "www.wordgame-content.example/whatis/CategoriesENG.json");
        // The replace changes only the entry whose text reads "Version":1,"Order":1, which the
        // asserts show to be Animals. Movies keeps its version, so it keeps the cached "Jaws" even
        // though the server now says "Alien".
        File.WriteAllText(english, File.ReadAllText(english)
            .Replace("\"Version\":1,\"Order\":1", "\"Version\":2,\"Order\":1").Replace("Lion", "Wolf").Replace("Jaws", "Alien"));
        Serve(folder);

        RestartToMenu();

        Assert.Equal("Wolf", Category("Animals").Words[0]);
        // The saved version follows the download, going from 1 to 2.
        Assert.Equal(2, PlayerPrefs.GetInt("ENGAnimals"));
        Assert.Equal("Jaws", Category("Movies").Words[1]);
    }

    [Fact]
    public void WithNeitherConnectionNorCacheTheWarningShowsAndTheCheckRetries()
    {
        // The server is stopped before the very first start, so there is neither a connection nor
        // a cache.
        StopServer();
        Start();
        RunUntil(() => Find("WarningText").activeSelf);
        Assert.False(Find("LoadingBar").activeSelf);
        Assert.Equal("No connection. Trying again...", Find("WarningText").GetComponent<Text>().text);

        // Serving again lets the retrying check reach the menu, and this hides the warning.
        Serve(Content);
        RunUntil(() => Find("MainPanel").activeSelf);
        Assert.False(Find("WarningText").activeSelf);
    }

    [Fact]
    public void AFailedImageGivesDefaultBg()
    {
        string folder = ContentCopy();
        // Only Movies loses its picture; Animals shows that one failed image does not affect the
        // others.
        File.Delete(Path.Combine(folder, "www.wordgame-content.example/whatis/Movies.png"));
        Serve(folder);
        StartToMenu();

        Assert.True(Category("Movies").Image == ContentManager.Instance.defaultBg);
        Assert.False(Category("Animals").Image == ContentManager.Instance.defaultBg);
    }

    [Fact]
    public void MainMenuRowsShowTheCurrentLanguageAndATapStartsARound()
    {
        StartToMenu();
        GameObject firstRow = Find("Categories").transform.Cast<Transform>().First().gameObject;
        // The row's sprite wraps the very same texture object as the category's Image.
        Assert.Same(Category("Animals").Image, firstRow.GetComponent<Image>().sprite.texture);
        Assert.Equal(240, ((RectTransform)Find("Categories").transform).sizeDelta.y);

        Assert.True(Program.Tap("Movies"));
        Assert.Equal("Movies", GameManager.Instance.selectedCategorie.Name);
        Assert.Contains(GameManager.Instance.GetRandomWord(), Category("Movies").Words);

        // Changing the language and calling SetUIElemenets rebuilds the rows. The frame lets them
        // replace the old rows before Rows reads them.
        LanguageLocalization.Instance.Initialize(LANGUAGES.TR);
        ContentManager.Instance.mainMenuManager.SetUIElemenets();
        Engine.RunFrame();
        Assert.Equal(new[] { "Hayvanlar", "Türkiye'nin Şehirleri" }, Rows());
    }

    [Fact]
    public void CrossPromotionListsTheAppsWhoseImageLoads()
    {
        string folder = ContentCopy();
        // The QuizNight picture is deleted, so only Draw Party is listed. Right after Start, no
        // app has loaded yet, so GetRandomApp gives null.
        File.Delete(Path.Combine(folder, "www.promo-apps.example/MoreApps/QuizNight.png"));
        Serve(folder);
        Start();
        Assert.Null(MoreApps.Instance.GetRandomApp());

        RunUntil(() => MoreApps.Instance.apps.Count == 1);
        CrossPromotionApp app = MoreApps.Instance.GetRandomApp();
        Assert.Equal("Draw Party", app.AppName);
        Assert.Equal("https://play.example/drawparty", app.AppURL);
        Assert.Equal(8, app.AppImage.texture.width);
    }
}
