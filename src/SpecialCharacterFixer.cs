/*
 * Rewrites strings by replacing Turkish letters with plain ASCII ones, turning spaces into hyphens
 * and dropping apostrophes. It uses a lookup table built once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class SpecialCharacterFixer : MonoBehaviour {

    public static SpecialCharacterFixer Instance;
    public Dictionary<string, string> charDictionary = new Dictionary<string, string>();

    // Use this for initialization
    void Awake ()
    {
        if(Instance == null)
        {
            Instance = this;
            SetDictionary();
        }        
    }
	
    public string FixString(string word)
    {
        StringBuilder sb = new StringBuilder(word);
        string temp;
        // Removing a character shifts the rest left, so i is decremented to check the character
        // that moves into the same index. For example, "Ağaç'ı" becomes "Agaci".
        for (int i = 0; i < sb.Length; i++)
        {
            if (charDictionary.ContainsKey(sb[i].ToString()))
            {
                charDictionary.TryGetValue(sb[i].ToString(), out temp);
                if (temp.Length > 0)
                    sb[i] = temp.ToCharArray()[0];
                else
                    sb.Remove(i--, 1);
            }
        }

        return sb.ToString();
    }

    public void SetDictionary()
    {
        // Add throws on an existing key, so this method can run only once per instance.
        charDictionary.Add(" ", "-");
        charDictionary.Add("ü", "u");
        charDictionary.Add("ğ", "g");
        charDictionary.Add("ş", "s");
        charDictionary.Add("ç", "c");
        charDictionary.Add("ö", "o");
        charDictionary.Add("ı", "i");
        charDictionary.Add("Ü", "U");
        charDictionary.Add("Ğ", "G");
        charDictionary.Add("Ş", "S");
        charDictionary.Add("Ç", "C");
        charDictionary.Add("Ö", "O");
        charDictionary.Add("İ", "I");
        charDictionary.Add("'", "");
    }
}
