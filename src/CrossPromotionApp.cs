/// <summary>
/// Serializable record of one promoted app: its name, sprite and link, all set together by the
/// constructor.
/// </summary>
[System.Serializable]
public class CrossPromotionApp
{
    public string AppName;
    public UnityEngine.Sprite AppImage;
    public string AppURL;

    public CrossPromotionApp(string appName,UnityEngine.Sprite appImage,string appURL)
    {
        this.AppName = appName;
        this.AppImage = appImage;
        this.AppURL = appURL;
    }
}
