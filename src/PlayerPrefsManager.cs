/*
 * Keeps one instance in a static field and tells whether each paid extra is bought; a flag counts
 * only when its stored int is 1, and a missing key reads as 0.
 */
using UnityEngine;

/// <summary>
/// Reads the purchase flags kept in PlayerPrefs.
/// </summary>
public class PlayerPrefsManager : MonoBehaviour
{
    public static PlayerPrefsManager Instance;

    public bool IsCustomGamePurchased
    {
        get { return PlayerPrefs.GetInt("IsCustomGamePurchased") == 1; }
    }

    public bool IsCustomWordGamePurchased
    {
        get { return PlayerPrefs.GetInt("IsCustomWordGamePurchased") == 1; }
    }

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }
}
