/*
 * Shows the store price of the custom word game until it is purchased. If the store returns an
 * empty price at start, a coroutine asks again every half second until a non-empty price arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomWordGameButton : MonoBehaviour
{
    public Text priceText;
    private bool isPriceSet;
    // Start is called before the first frame update
    void Start()
    {
        if (!PlayerPrefsManager.Instance.IsCustomWordGamePurchased)
        {
            priceText.text = InAppManager.Instance.CheckItemPrice(InAppManager.Instance.customWordGameID);
            // An empty string means the price is not known yet, so polling begins.
            if (priceText.text.Equals(""))
            {
                isPriceSet = false;
                StartCoroutine(CheckPrice());
            }

            priceText.gameObject.SetActive(true);
        }
        else
        {
            priceText.gameObject.SetActive(false);
        }
    }

    IEnumerator CheckPrice()
    {
        // Runs until a price arrives; if none ever arrives, it keeps polling as long as the object
        // lives.
        while (!isPriceSet)
        {
            yield return new WaitForSeconds(0.5f);
            priceText.text = InAppManager.Instance.CheckItemPrice(InAppManager.Instance.customWordGameID);
            if (!priceText.text.Equals(""))
            {
                isPriceSet = true;
            }
        }
    }
}
