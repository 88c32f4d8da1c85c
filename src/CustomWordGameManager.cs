using UnityEngine;

public class CustomWordGameManager : MonoBehaviour
{
    public TimeButton[] timeButtons;

    /// <summary>
    /// Highlights the pressed time button and makes its time the round time.
    /// </summary>
    public void TimeButtonPressed(TimeButton timeButton)
    {
        foreach (TimeButton tBut in timeButtons)
        {
            tBut.selectedLabel.SetActive(tBut == timeButton);
            tBut.secText.color = tBut == timeButton ? tBut.activeColor : Color.white;
        }

        GameManager.Instance.currentGameTime = timeButton.time;
    }
}
