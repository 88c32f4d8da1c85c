/*
 * Shows the store price of the custom game on its price label until that game is purchased, and
 * hides the label afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomGameButton : MonoBehaviour
{
    public Text priceText;

    void Start()
    {
        if (!PlayerPrefsManager.Instance.IsCustomGamePurchased)
        {
            priceText.text = InAppManager.Instance.CheckItemPrice(InAppManager.Instance.customGameID);
            priceText.gameObject.SetActive(true);
        }
        else
        {
            priceText.gameObject.SetActive(false);
        }
    }
}
