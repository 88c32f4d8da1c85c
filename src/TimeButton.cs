/*
 * One selectable game-time option. On start it wires its click to whichever custom-game manager is
 * assigned and labels itself with its time in seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeButton : MonoBehaviour
{
    public int time;
    public GameObject selectedLabel;
    public Button currButton;
    public Text secText;
    public Color32 activeColor;
    public CustomGameManager customGameManager;
    public CustomWordGameManager customWordGameManager;

    void Start()
    {
        // If both managers are assigned, only the custom game manager gets the click.
        if (customGameManager)
        {
            currButton.onClick.AddListener(() => { customGameManager.TimeButtonPressed(this); });    
        }
        else if (customWordGameManager)
        {
            currButton.onClick.AddListener(() => { customWordGameManager.TimeButtonPressed(this); });    
        }
        
        // Needs the localization instance to exist at start. For a time of 30, the label reads 30
        // followed by the translated word for "second".
        secText.text = time + " " + LanguageLocalization.Instance.ConvertText("second");
    }

    void Update()
    {
    }
}
