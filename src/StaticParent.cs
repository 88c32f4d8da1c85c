/*
 * Keeps one persistent object across scene loads, and on first creation stops the screen from
 * dimming and turns on the gyroscope.
 */
using UnityEngine;

public class StaticParent : MonoBehaviour {

    public static StaticParent Instance;
    private string screenShotName = "";

    void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Input.gyro.enabled = true;
        }
        else
        {
            Destroy(this.gameObject);
        }    

        DontDestroyOnLoad(this.gameObject);
    }
}
