/*
 * Fills a list of cross-promotion entries from a remote JSON file at start-up. Awake starts
 * CheckInternetConnection, which requests a fixed web address once a second until a request
 * succeeds, then starts GetMoreAppInfos. That coroutine reads the Applications array and downloads
 * each entry's image in turn. GetRandomApp picks from whatever has arrived so far, so it returns
 * null before the first entry loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class MoreApps : MonoBehaviour
{
    public List<CrossPromotionApp> apps = new List<CrossPromotionApp>();
    private string moreAppsJsonURL = "http://www.promo-apps.example/MoreApps/MoreApps.json";
    private JSONNode parsedJson;
    private int appCount;

    public static MoreApps Instance;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            StartCoroutine(CheckInternetConnection());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public CrossPromotionApp GetRandomApp()
    {
        if (apps.Count > 0)
        {
            // With int bounds Random.Range excludes the maximum, so the index runs from 0 to Count
            // - 1.
            int random = Random.Range(0, apps.Count);
            return apps[random];
        }
        else
            return null;
    }

    IEnumerator GetMoreAppInfos()
    {
        WWW www = new WWW(moreAppsJsonURL);
        yield return www;
        if(www.error == null)
        {
            parsedJson = JSON.Parse(www.text);
            // Entries are read by position, and each needs Name, ImageURL and AndroidURL fields.
            appCount = parsedJson["Applications"].Count;
            for(int i = 0 ; i < appCount ; i++)
            {
                // Releases the previous request before the variable points to the next image
                // download.
                www.Dispose();
                www = new WWW(parsedJson["Applications"][i]["ImageURL"].Value);
                yield return www;
                if(www.error == null)
                {
                    Texture2D texture = www.texture;
                    // The sprite spans the whole texture with a centred pivot. An entry whose
                    // image fails is skipped, so apps can end up with fewer items than appCount.
                    apps.Add(new CrossPromotionApp(parsedJson["Applications"][i]["Name"].Value, 
                                                 Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)),
                                                 parsedJson["Applications"][i]["AndroidURL"].Value));
                }
                else
                {
                    Debug.Log("Application Image Cannot Be Fetched");
                }
            }
        }
        else
        {
            Debug.Log("WWW Error: "+www.error);
        }
    }

    IEnumerator CheckInternetConnection()
    {
        WWW www = new WWW("http://google.com");
        yield return www;
        if(www.error == null)
        {
            Debug.Log("Getting More Apps");
            StartCoroutine(GetMoreAppInfos());
        }
        else
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(CheckInternetConnection());
            Debug.Log("No Internet Connection");
        }
    }
}
