/*
 * Builds the custom-game setup screen from the loaded categories of the current language. Each
 * category becomes a row that moves between an all-categories list and a selected list when
 * pressed. The selection and the chosen time are written into GameManager, and Play is enabled
 * only while at least one category is selected. Container heights follow the row count.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class CustomGameManager : MonoBehaviour
{
    public int currentGameTime = 30;
    public Categories selectedLangCategories;
    public RectTransform allCategoriesTransform;
    public RectTransform selectedCategoriesTransform;
    public GameObject singleCustomGameCat;
    public float singleCustomGameCatHeight;
    public TimeButton[] timeButtons;

    public Button playButton;

    private GameObject createdSingleCustomGameCat;
    private CustomSingleCatButton createdCustomSingleCatbutton;
    
    void Start()
    {
    }

    void Update()
    {
        // Re-evaluated every frame, so the button follows selections made anywhere in
        // GameManager.selectedCategories.
        if (GameManager.Instance.selectedCategories.Count > 0)
        {
            playButton.interactable = true;
        }
        else
        {
            playButton.interactable = false;
        }
    }

    private void OnEnable()
    {
        if (ContentManager.Instance != null)
        {
            // The first time button is selected on every enable, so the game time resets to its
            // value.
            TimeButtonPressed(timeButtons[0]);
            SetCategories();
        }
    }

    //gets called when categories fetched completely
    public void SetCategories()
    {
        DestroyAllCategories();

        foreach (var category in ContentManager.Instance.categories)
        {
            // The last entry matching the current language wins; if none matches, the previous
            // selection is kept.
            if (category.CurrLanguage == LanguageLocalization.Instance.currentLanguage)
            {
                selectedLangCategories = category;
            }
        }

        singleCustomGameCatHeight = singleCustomGameCat.GetComponent<RectTransform>().rect.size.y;
        //set height of CETEGORIES
        allCategoriesTransform.sizeDelta = new Vector2(allCategoriesTransform.sizeDelta.x,
            singleCustomGameCatHeight * (selectedLangCategories.CurrCategories.Count));
       
        for (int i = 0; i < selectedLangCategories.CurrCategories.Count; i++)
        {
            createdSingleCustomGameCat = Instantiate(singleCustomGameCat, transform.position,
                Quaternion.identity, allCategoriesTransform.transform);
            createdCustomSingleCatbutton = createdSingleCustomGameCat.GetComponent<CustomSingleCatButton>();
            createdCustomSingleCatbutton.currCategory = selectedLangCategories.CurrCategories[i];
            createdCustomSingleCatbutton.currentCatNameText.text = selectedLangCategories.CurrCategories[i].Name;
        }
    }

    public void TimeButtonPressed(TimeButton timeButton)
    {
        foreach (TimeButton tBut in timeButtons)
        {
            if (tBut == timeButton)
            {
                tBut.selectedLabel.SetActive(true);
                tBut.secText.color = tBut.activeColor;
            }
            else
            {
                tBut.selectedLabel.SetActive(false);
                tBut.secText.color = Color.white;
            }
        }

        // The time is kept both here and in GameManager, which is what the game reads.
        currentGameTime = timeButton.time;
        GameManager.Instance.currentGameTime = currentGameTime;
    }

    public void SingleCatButtonPressed(bool isActive, Category currCat, GameObject currButton)
    {
        if (isActive)
        {
            GameManager.Instance.selectedCategories.Add(currCat);
            // The row is moved rather than copied, so each row sits in exactly one of the two
            // containers.
            currButton.transform.SetParent(selectedCategoriesTransform.transform);
        }
        else
        {
            GameManager.Instance.selectedCategories.Remove(currCat);
            currButton.transform.SetParent(allCategoriesTransform.transform);
        }

        SetContentsHeight();
    }

    private void SetContentsHeight()
    {
        // Splits the total height by the selected count: with 8 rows of 100 and 3 selected, the
        // selected list gets 300 and the rest 500.
        selectedCategoriesTransform.sizeDelta = new Vector2(allCategoriesTransform.sizeDelta.x,
            singleCustomGameCatHeight * (GameManager.Instance.selectedCategories.Count));
        allCategoriesTransform.sizeDelta = new Vector2(allCategoriesTransform.sizeDelta.x,
            singleCustomGameCatHeight * (selectedLangCategories.CurrCategories.Count -
                                         GameManager.Instance.selectedCategories.Count));
    }

    //destroy old categories
    private void DestroyAllCategories()
    {
        // The selection is cleared together with the rows, because the rows it referred to are
        // about to be destroyed.
        GameManager.Instance.selectedCategories.Clear();
        foreach (Transform child in allCategoriesTransform.transform)
        {
            // Destroy takes effect at the end of the frame, so old rows still exist while the new
            // ones are created.
            Destroy(child.gameObject);
        }

        foreach (Transform child in selectedCategoriesTransform.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
