/*
 * Toggles one category row between selected and unselected and reports the new state to the custom
 * game manager. The manager then moves the row and updates the selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomSingleCatButton : MonoBehaviour
{
    public CustomGameManager customGameManager;
    public Text currentCatNameText;
    public Category currCategory;
    public Button thisButton;
    public bool isActive;

    void Start()
    {
        // GameObject.Find only finds active objects, so the panel with this exact name must be
        // active when the row starts.
        customGameManager = GameObject.Find("CustomGamePanel").GetComponent<CustomGameManager>();
        thisButton.onClick.AddListener(() => { ButtonPressed(); });
    }

    void Update()
    {
    }

    public void ButtonPressed()
    {
        if (isActive)
        {
            isActive = false;
        }
        else
        {
            isActive = true;
        }

        customGameManager.SingleCatButtonPressed(isActive, currCategory, gameObject);
    }
}
