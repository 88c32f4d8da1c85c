/*
 * Keeps one game-wide instance that draws words at random, without repeats, from the chosen
 * categories. FillTempList copies every word of selectedCategories into unplayedWords, or of
 * selectedCategorie when that list is empty. GetRandomWord removes one word per call and refills
 * the pool once it runs out, so a word comes back only after all others have been drawn.
 * ResetGameVariables empties the pool and the category list and restores the timer, so categories
 * should be chosen after it and before StartGame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    //Needed Variables
    public List<string> unplayedWords = new List<string>();
    public static GameManager Instance;
    public Category selectedCategorie;
    public List<Category> selectedCategories;
    public int wordCount;
    public int randomWordIndex;
    public string currentWord;
    public int defaultGameTime = 60;
    public int currentGameTime;

    //Awake is always called before any Start functions
    void Awake()
    {
        //Check if instance already exists
        if (Instance == null)
        {
            //if not, set instance to this
            Instance = this;
            // Only the surviving instance creates the category list.
            selectedCategories = new List<Category>();
            currentGameTime = defaultGameTime;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    //Setting variables
    public void ResetGameVariables()
    {
        unplayedWords.Clear();
        currentGameTime = defaultGameTime;
        selectedCategories.Clear();
    }

    //Game Is Started
    public void StartGame()
    {
        // An existing pool is kept, so a game resumes with the words not yet drawn.
        if (unplayedWords.Count <= 0)
            FillTempList();
        wordCount = unplayedWords.Count;
    }

    //Random words are returned
    public string GetRandomWord()
    {
        wordCount = unplayedWords.Count;
        if (wordCount > 0)
        {
            randomWordIndex = Random.Range(0, wordCount);
            currentWord = unplayedWords[randomWordIndex];
            // Removing the drawn word is what stops repeats until the pool is refilled.
            unplayedWords.RemoveAt(randomWordIndex);
            return currentWord;
        }
        else
        {
            FillTempList();
            wordCount = unplayedWords.Count;
            randomWordIndex = Random.Range(0, wordCount);
            currentWord = unplayedWords[randomWordIndex];
            unplayedWords.RemoveAt(randomWordIndex);
            return currentWord;
        }
    }

    //Fills temp lists from selected category
    private void FillTempList()
    {
        if (selectedCategories.Count > 0)
        {
            foreach (Category aCategory in selectedCategories)
            {
                // A word listed in two categories is added twice and can be drawn twice per cycle.
                foreach (string word in aCategory.Words)
                {
                    unplayedWords.Add(word);
                }
            }
        }
        else
        {
            foreach (string word in selectedCategorie.Words)
            {
                unplayedWords.Add(word);
            }
        }
    }
}
