using System;
using System.Linq;
using SA.CrossPlatform.Advertisement;
using SA.Foundation.Templates;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : SceneTest
{
    [Fact]
    public void ARoundDrawsEveryWordOnceThenRefills()
    {
        Start();
        GameManager game = GameManager.Instance;
        game.selectedCategorie = new Category("Letters", 1, null, "", new[] { "a", "b", "c" });
        game.StartGame();

        // The three draws empty the pool of three words; sorting makes the check independent of
        // the random order.
        Assert.Equal(new[] { "a", "b", "c" }, new[] { game.GetRandomWord(), game.GetRandomWord(), game.GetRandomWord() }.OrderBy(w => w));
        // The fourth draw finds the pool empty, refills it with all three words and takes one, so
        // 3 - 1 = 2 words are left.
        Assert.Contains(game.GetRandomWord(), new[] { "a", "b", "c" });
        Assert.Equal(2, game.unplayedWords.Count);
    }

    [Fact]
    public void SelectedCategoriesWinAndResetClearsTheRound()
    {
        Start();
        GameManager game = GameManager.Instance;
        game.selectedCategorie = new Category("Letters", 1, null, "", new[] { "a" });
        game.selectedCategories.Add(new Category("Digits", 2, null, "", new[] { "1", "2" }));
        game.currentGameTime = 90;
        game.StartGame();
        // When selectedCategories is not empty, only its words fill the round, so "a" from
        // selectedCategorie is left out.
        Assert.Equal(new[] { "1", "2" }, game.unplayedWords);

        game.ResetGameVariables();
        Assert.Empty(game.unplayedWords);
        Assert.Empty(game.selectedCategories);
        // A reset puts the round time back to 60, even though it was 90.
        Assert.Equal(60, game.currentGameTime);
    }

    [Fact]
    public void CustomGameSelectsCategoriesAndTimeAndPlaysTheSelection()
    {
        StartToMenu();
        Find("MainPanel").SetActive(false);
        Find("CustomGamePanel").SetActive(true);
        // Running a frame lets the newly shown panel build its rows before their sizes are read.
        Engine.RunFrame();
        var all = (RectTransform)Find("AllCategories").transform;
        var selected = (RectTransform)Find("SelectedCategories").transform;
        TimeButton[] times = Find("CustomGamePanel").GetComponent<CustomGameManager>().timeButtons;
        Button play = Find("Play").GetComponent<Button>();
        // Both categories start in the full list; 160 here falls to 80 in each list once one row
        // moves, so each row takes 80.
        Assert.Equal(160, all.sizeDelta.y);
        Assert.True(times[0].selectedLabel.activeSelf);
        Assert.False(play.interactable);

        // Tapping a category in the full list moves its row to the selected list, and this enables
        // Play.
        Assert.True(Program.Tap("Movies"));
        Engine.RunFrame();
        Assert.Equal("Movies", selected.Cast<Transform>().Single().gameObject.GetComponentInChildren<Text>().text);
        Assert.Equal(80, selected.sizeDelta.y);
        Assert.Equal(80, all.sizeDelta.y);
        Assert.True(play.interactable);

        // Time90 is the third time button, index 2. Selecting it clears the label of the default
        // first button.
        Assert.True(Program.Tap("Time90"));
        Assert.Equal(90, GameManager.Instance.currentGameTime);
        Assert.True(times[2].selectedLabel.activeSelf);
        Assert.False(times[0].selectedLabel.activeSelf);
        Assert.Equal((Color)times[2].activeColor, times[2].secText.color);
        Assert.Equal("90 seconds", times[2].secText.text);

        Assert.True(Program.Tap("Play"));
        // Play fills the round from the selected categories; both sides are sorted because the
        // draw order is random.
        Assert.Equal(Category("Movies").Words.OrderBy(w => w), GameManager.Instance.unplayedWords.OrderBy(w => w));

        // A second tap on the same name moves the row back, which restores 160 and disables Play
        // again.
        Assert.True(Program.Tap("Movies"));
        Engine.RunFrame();
        Assert.Empty(selected.Cast<Transform>());
        Assert.Equal(160, all.sizeDelta.y);
        Assert.False(play.interactable);
    }

    [Fact]
    public void CustomWordGameTimeButtonsSetTheRoundTime()
    {
        Start();
        Find("CustomWordGamePanel").SetActive(true);
        Engine.RunFrame();
        TimeButton[] times = Find("CustomWordGamePanel").GetComponent<CustomWordGameManager>().timeButtons;

        // Time120 is the fourth button, index 3. The chosen button takes its activeColor and the
        // others go back to white.
        Assert.True(Program.Tap("Time120"));
        Assert.Equal(120, GameManager.Instance.currentGameTime);
        Assert.True(times[3].selectedLabel.activeSelf);
        Assert.Equal((Color)times[3].activeColor, times[3].secText.color);
        Assert.False(times[0].selectedLabel.activeSelf);
        Assert.Equal(Color.white, times[0].secText.color);
    }

    [Fact]
    public void LanguageComesFromTheSavedValueElseTheSystemElseEnglish()
    {
        // LANG is set before Start so that the first Initialize sees a Spanish system language.
        Environment.SetEnvironmentVariable("LANG", "es_ES.UTF-8");
        Start();
        LanguageLocalization localization = LanguageLocalization.Instance;
        Assert.Equal(LANGUAGES.ESP, localization.currentLanguage);
        Assert.Equal("segundos", localization.ConvertText("second"));

        // German is not one of the languages, so the system language falls back to English.
        Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
        localization.Initialize();
        Assert.Equal(LANGUAGES.ENG, localization.currentLanguage);

        // A saved language wins over LANG, which is still German here.
        PlayerPrefs.SetString(localization.PlayerPrefsLanguageTag, "TR");
        localization.Initialize();
        Assert.Equal("saniye", localization.ConvertText("second"));

        // An explicit language wins over both. A key with no translation comes back unchanged.
        localization.Initialize(LANGUAGES.ESP);
        Assert.Equal(LANGUAGES.ESP, localization.currentLanguage);
        Assert.Equal("unknown", localization.ConvertText("unknown"));
    }

    [Fact]
    public void LocalizedTextTranslatesAgainFromItsKeyWhenReEnabled()
    {
        Start();
        GameObject warning = Find("WarningText");
        warning.SetActive(true);
        Assert.Equal("No connection. Trying again...", warning.GetComponent<Text>().text);

        LanguageLocalization.Instance.Initialize(LANGUAGES.TR);
        // Turning the text off and on translates it again from its key, so the Turkish switch
        // shows up without any other call.
        warning.SetActive(false);
        warning.SetActive(true);
        Assert.Equal("Bağlantı yok. Tekrar deneniyor...", warning.GetComponent<Text>().text);
    }

    static Text CustomGamePrice => Find("CustomGameButton").GetComponent<CustomGameButton>().priceText;
    static Text CustomWordGamePrice => Find("CustomWordGameButton").GetComponent<CustomWordGameButton>().priceText;

    [Fact]
    public void UnpaidExtrasShowTheStorePrice()
    {
        StartToMenu();
        Engine.RunFrame();
        Assert.Equal("$0.99", CustomGamePrice.text);
        Assert.Equal("$1.99", CustomWordGamePrice.text);
    }

    [Fact]
    public void TheWordGamePricePollsUntilTheStoreAnswers()
    {
        Start();
        Find("MainPanel").SetActive(true);
        Engine.RunFrame();
        Text price = CustomWordGamePrice;
        // Right after the menu shows, the store has not answered yet, so the word game price is
        // still empty; RunUntil then keeps running frames for up to 10 seconds.
        Assert.Equal("", price.text);

        RunUntil(() => price.text == "$1.99");
    }

    [Fact]
    public void PurchasedExtrasHideThePrice()
    {
        Start();
        // The flags are saved before MainPanel is enabled, so the buttons read them when they
        // appear and hide their price objects.
        PlayerPrefs.SetInt("IsCustomGamePurchased", 1);
        PlayerPrefs.SetInt("IsCustomWordGamePurchased", 1);
        Find("MainPanel").SetActive(true);
        Engine.RunFrame();

        Assert.False(CustomGamePrice.gameObject.activeSelf);
        Assert.False(CustomWordGamePrice.gameObject.activeSelf);
    }

    [Fact]
    public void EachSoundTypePlaysItsSourceAndOnlyTheMenuMusicStops()
    {
        Start();
        // This collects the names of playing AudioSources under SoundManager, upper-cased so that
        // they match the SoundTypes names.
        string[] Playing() => Program.All(Find("SoundManager")).Select(go => go.GetComponent<AudioSource>())
            .Where(source => source != null && source.isPlaying).Select(source => source.gameObject.name.ToUpper()).ToArray();

        foreach (SoundTypes type in Enum.GetValues<SoundTypes>())
        {
            SoundManager.Instance.PlaySound(type);
            Assert.Contains(type.ToString(), Playing());
        }
        Assert.Equal(11, Playing().Length);

        foreach (SoundTypes type in Enum.GetValues<SoundTypes>()) SoundManager.Instance.StopSound(type);
        // After every type is stopped, one source fewer is playing and MAINMENU is gone, so
        // StopSound has stopped only the menu music.
        Assert.Equal(10, Playing().Length);
        Assert.DoesNotContain("MAINMENU", Playing());
    }

    [Fact]
    public void FixStringReplacesTurkishLettersAndSpacesAndDropsApostrophes()
    {
        Start();
        // ı becomes i, the space becomes '-', and each apostrophe is dropped: "Kız'ın Adı" gives
        // "Kizin-Adi".
        Assert.Equal("Kizin-Adi", SpecialCharacterFixer.Instance.FixString("Kız'ın Adı"));
        Assert.Equal("ab", SpecialCharacterFixer.Instance.FixString("a''b"));
    }

    [Fact]
    public void AnInterstitialLoadsShowsAndClosesAndAnEmptyIdFails()
    {
        // No scene is built; the ads object works alone. Show calls its close callback before
        // returning, as the next assert shows.
        var ads = new UM_GoogleNonRewardedAds();
        SA_Result result = null;
        bool closed = false;
        ads.Load(r => result = r);
        Assert.True(result.IsSucceeded);
        Assert.True(ads.IsReady);

        ads.Show(() => closed = true);
        Assert.True(closed);
        Assert.False(ads.IsReady);

        ads.Load("", r => result = r);
        Assert.False(result.IsSucceeded);
        Assert.False(ads.IsReady);
    }

    [Fact]
    public void StaticParentKeepsTheScreenOnTheGyroOnAndOneCopy()
    {
        // The screen timeout and the gyro are set to other values before Start, so the asserts
        // prove that Start changes them.
        Screen.sleepTimeout = 0;
        Input.gyro.enabled = false;
        Start();
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.True(Input.gyro.enabled);

        // A second StaticParent does not stay. The check uses == rather than Assert.Null, because
        // the engine's object equality makes a destroyed object equal null while the reference is
        // still set.
        StaticParent copy = new GameObject("StaticParent").AddComponent<StaticParent>();
        Assert.True(copy == null);
        Assert.True(StaticParent.Instance == Find("StaticParent").GetComponent<StaticParent>());
    }
}
