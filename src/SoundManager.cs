/*
 * Plays the game's sound effects and menu music through one AudioSource per sound, reached through
 * a single static instance; extra copies destroy their own game object in Awake. PlaySound maps
 * each SoundTypes value to its source, while StopSound can only halt the main menu track.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public static SoundManager Instance;

    public AudioSource gameStart;
    public AudioSource countDownClick;
    public AudioSource turnStarting;
    public AudioSource wrongAnswer;
    public AudioSource correctAnswer;
    public AudioSource newQuestion;
    public AudioSource timeWarningClick;
    public AudioSource endGame;
    public AudioSource gameWon;
    public AudioSource buttonClick;
    public AudioSource mainMenu;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }    

    /// <summary>
    /// Each case calls Play, which starts its source from the beginning. Values without a case fall
    /// to default and play nothing.
    /// </summary>
    public void PlaySound(SoundTypes soundType)
    {
        switch (soundType)
        {
            case SoundTypes.GAMESTART:
                gameStart.Play();
                break;
            case SoundTypes.COUNTDOWNCLICK:
                countDownClick.Play();
                break;
            case SoundTypes.TURNSTARTING:
                turnStarting.Play();
                break;
            case SoundTypes.WRONGANSWER:
                wrongAnswer.Play();
                break;
            case SoundTypes.CORRECTANSWER:
                correctAnswer.Play();
                break;
            case SoundTypes.NEWQUESTION:
                newQuestion.Play();
                break;
            case SoundTypes.TIMEWARNINGCLICK:
                timeWarningClick.Play();
                break;
            case SoundTypes.ENDGAME:
                endGame.Play();
                break;
            case SoundTypes.GAMEWON:
                gameWon.Play();
                break;
            case SoundTypes.BUTTONCLICK:
                buttonClick.Play();
                break;
            case SoundTypes.MAINMENU:
                mainMenu.Play();
                break;
            default:
                break;
        }
    }

    public void StopSound(SoundTypes soundType)
    {
        // Only the main menu music is stopped; any other sound type does nothing here, so
        // StopSound cannot cut effects short.
        if (soundType == SoundTypes.MAINMENU)
            mainMenu.Stop();
    }
}
