using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the current language's categories on the main panel; tapping a row starts a round on that
/// category.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    public GameObject tutorialPanel;
    public RectTransform categoriesTransform;
    public GameObject categoryRow;

    private float categoryRowHeight;

    //gets called when categories fetched completely
    public void SetUIElemenets()
    {
        //destroy old rows
        foreach (Transform child in categoriesTransform.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (var categories in ContentManager.Instance.categories)
        {
            if (categories.CurrLanguage != LanguageLocalization.Instance.currentLanguage)
            {
                continue;
            }

            // The list height is the row height times the row count, as in the custom game panel.
            categoryRowHeight = categoryRow.GetComponent<RectTransform>().rect.size.y;
            categoriesTransform.sizeDelta = new Vector2(categoriesTransform.sizeDelta.x,
                categoryRowHeight * categories.CurrCategories.Count);

            foreach (Category category in categories.CurrCategories)
            {
                GameObject row = Instantiate(categoryRow, transform.position, Quaternion.identity,
                    categoriesTransform.transform);
                row.GetComponentInChildren<Text>().text = category.Name;
                row.GetComponent<Image>().sprite = Sprite.Create(category.Image,
                    new Rect(0, 0, category.Image.width, category.Image.height), new Vector2(0.5f, 0.5f));
                row.GetComponent<Button>().onClick.AddListener(() => { StartRound(category); });
            }
        }
    }

    private void StartRound(Category category)
    {
        GameManager.Instance.ResetGameVariables();
        GameManager.Instance.selectedCategorie = category;
        GameManager.Instance.StartGame();
    }
}
