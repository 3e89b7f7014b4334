/*
 * Shows a four-answer quiz taken from a TPMCharacter, and only the first click counts. A correct
 * answer stores 1 under the character's videoKey, adds 2000 coins and plays a sound. Either
 * outcome reveals the result text and continue button and disables the other three answer labels.
 * CloseOrContinue clears the RECOVER_QUIZ flag, continues the game only after a correct answer,
 * and deactivates the quiz a few frames later.
 */
using UnityEngine;
using System.Collections;

public class TPMQuiz : MonoBehaviour {
    public static string RECOVER_QUIZ = "ReCovrQuz"; // short for recovery quiz

    public GameObject continueButton;
    public UILabel question;
    public UILabel answer1,answer2,answer3,answer4;
    public UILabel result;
    TPMCharacter character;
    bool answerCorrect;
    /// <summary>
    /// Any value above zero locks out further answers. InitTpmQuiz resets it for each new quiz.
    /// </summary>
    int answerClicked = 0;

    void Awake()
    {
        result.enabled = false;
    }

    /// <summary>
    /// Resets all per-quiz state, so one instance can be reused for each character.
    /// </summary>
    public void InitTpmQuiz(TPMCharacter tpmChar)
    {
        gameObject.SetActive(true);
        continueButton.SetActive(false);
        result.enabled = false;
        answerClicked = 0;
        answerCorrect = false;
        answer1.enabled = answer2.enabled = answer3.enabled = answer4.enabled = true;
        character = tpmChar;
        question.text = character.question;
        answer1.text = character.answer1;
        answer2.text = character.answer2;
        answer3.text = character.answer3;
        answer4.text = character.answer4;
    }

    void Answer1()
    {
        if (answerClicked > 0) return;
        // answerClicked must be set before the outcome methods, because LeaveClicked reads it to
        // choose which labels to keep.
        answerClicked = 1;
        Debug.Log(" answer 1 clicked, character "+character.name + " correct answer = " + character.correctAnswer);
        if (character.correctAnswer == 1)
        {
            AnsweredCorrect();
        }
        else
        {
            AnsweredWrong();
        }
    }


    void Answer2()
    {
        if (answerClicked > 0) return;
        answerClicked = 2;
        Debug.Log(" answer 2 clicked, character " + character.name + " correct answer = " + character.correctAnswer);
        if (character.correctAnswer == 2)
        {
            AnsweredCorrect();
        }
        else
        {
            AnsweredWrong();
        }
    }

    void Answer3()
    {
        if (answerClicked > 0) return;
        Debug.Log(" answer 3 clicked, character " + character.name + " correct answer = " + character.correctAnswer);
        answerClicked = 3;
        if (character.correctAnswer == 3)
        {
            AnsweredCorrect();
        }
        else
        {
            AnsweredWrong();
        }
    }

    void Answer4()
    {
        if (answerClicked > 0) return;
        answerClicked = 4;
        Debug.Log(" answer 4 clicked, character " + character.name + " correct answer = " + character.correctAnswer);
        if (character.correctAnswer == 4)
        {
            AnsweredCorrect();
        }
        else
        {
            AnsweredWrong();
        }
    }

    void AnsweredCorrect() {
        continueButton.SetActive(true);
        KeychainPrefs.SetInt(character.videoKey, 1);
        result.enabled = true;
        result.text = "Correct! Click video button on main menu to check out unlocked videos!";
        answerCorrect = true;
        InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, 2000, InventoryManager.TransactionType.Earned, true);
        SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_buy", false);
        LeaveClicked(answerClicked);
    }

    /// <summary>
    /// Switches on the answerClicked field and keeps only the chosen answer's label enabled; with 0
    /// no case matches and all labels stay enabled.
    /// </summary>
    void LeaveClicked(int clicked) {
        switch(answerClicked) {
        case 1: answer2.enabled = false;
            answer3.enabled = false;
            answer4.enabled = false;
            break;
        case 2: answer1.enabled = false;
            answer3.enabled = false;
            answer4.enabled = false;
            break;
        case 3: answer1.enabled = false;
            answer2.enabled = false;
            answer4.enabled = false;
            break;
        case 4: answer1.enabled = false;
            answer2.enabled = false;
            answer3.enabled = false;
            break;
        }
    }

    void AnsweredWrong() {
        continueButton.SetActive(true);
        LeaveClicked(answerClicked);
        result.enabled = true;
        result.text = "Wrong Answer! Better luck next time!";
    }

    public void CloseOrContinue()
    {
        // StartCoroutine runs DelayClose only up to its first yield, so the flag deletion and the
        // continue call below complete before the object is deactivated.
        StartCoroutine(DelayClose());

        KeychainPrefs.DeleteKey(RECOVER_QUIZ);

        if (answerCorrect)
        {
            ObjectBroker.Get<InGameHud>().DoContinueFromTPMQuiz();
        }
    }

    IEnumerator DelayClose()
    {
        // Deactivation is the last step because deactivating the object stops its coroutines.
        yield return null;
        yield return null;
        yield return null;
        gameObject.SetActive(false);
    }

    public void PlayVideo()
    {
        // The flag is written and saved before OpenURL hands control to the video.
        KeychainPrefs.SetInt(RECOVER_QUIZ, 1);
        KeychainPrefs.Save();
        Application.OpenURL(Videos.GetVideoURL(character.videoKey));
    }
}
