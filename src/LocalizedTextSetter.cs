using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedTextSetter : MonoBehaviour
{
    public Text thisText;
    private string originalText;

    private bool isAssignmentsDone;

    void Awake()
    {
    }

    private void OnEnable()
    {
        StartCoroutine(ConvertText());
    }

    private void Assignments()
    {
        thisText = GetComponent<Text>();
        // The text set in the editor is kept as the lookup key, so switching language again
        // translates from the key, not from the previous translation.
        originalText = thisText.text;
        isAssignmentsDone = true;
    }

    public IEnumerator ConvertText()
    {
        if (!isAssignmentsDone)
        {
            //To prevent LocalizationText run later than Awake, run it from onEnable if its disabled at start of the scene.
            Assignments();
        }

        if (thisText != null)
        {
            // The key is restored before the wait, so the untranslated key shows until the
            // instance exists.
            thisText.text = originalText;
            //During game goanaways event, LanguageLocalization instance could get destroyed thats why wait until instance is set.
            while (LanguageLocalization.Instance == null)
            {
                yield return new WaitForEndOfFrame();
            }

            thisText.text = LanguageLocalization.Instance.ConvertText(thisText.text);
        }
    }
}
