/*
 * Runs the four-answer question panel of the multiplayer game: it shows a question, reports the
 * player's choice to the SmartFoxServer extension, animates the outcome and applies the three
 * per-question weapons. drawQuestion resets per-question state, fills the panel and refreshes the
 * weapon buttons, then answers become clickable 1.2 seconds later in disbaleQuestionAnimation. A
 * pick goes through sendAnswer(string), which checks it against the stored correct letter and
 * sends the result via sendAnswer(bool), while changeAnswerColor animates using the
 * isAnswerCorrect flag that check leaves behind. Weapon counts live on gamePlayScript and the
 * selection flags on weaponsScript, and closeQuestion hands control back to the hexa board through
 * resetColors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;


/// <summary>
/// Answer buttons, images and texts are indexed in parallel, with index 0 to 3 meaning letters a to
/// d, so the three arrays must be assigned in that same order.
/// </summary>
public class GameSceneQuestionScript : MonoBehaviour
{

    public Image questionPanel,categoryIdImage;

    public Text questionCoinsText, QuestionText, weaponHintText,
    weaponBombText, weaponDoubleChanceText, RemoveTwoText, PassQuestionText,
    TryTwiceText,categoryName,correctText;

    public Button RemoveTwoButton, PassQuestionButton, TryTwiceButton;

    public Sprite RemoveTwoOffSprite,
    PassQuestionOffSprite, TryTwiceOffSprite,
    RemoveTwoSprite, PassQuestionSprite, TryTwiceSprite;


    public Button[] answersButtons;
    public Image[] answersImages;
    public Text[] answersTexts;


    public GameScenePlayScript gamePlayScript;

    public GameSceneWeaponsScript weaponsScript;

    public bool isCorrectAnswer;

    /// <summary>
    /// questionAnswerColorChanged latches after the first handled click so that further clicks do
    /// nothing until resetColors clears it, unless try twice is active.
    /// </summary>
    bool questionAnimationDisabled,
    questionAnswerColorChanged,
    isAnswerCorrect, colorChanged, answerClicked;

    /// <summary>
    /// Holds the letter from Question.ca, compared case-insensitively against "a" to "d"
    /// everywhere, so any other value leaves the correct-answer branches unmatched.
    /// </summary>
    string questionId = string.Empty;

    string correctAnswer = string.Empty;

    /// <summary>
    /// Counts wrong clicks made while try twice is active, and changeAnswerColor reveals the answer
    /// only at 0 or 2.
    /// </summary>
    int TryTwiceTimesSelected;

    /// <summary>
    /// The mapping string given to drawQuestion, sent back unchanged with each answer.
    /// </summary>
    string maping = string.Empty;

    /// <summary>
    /// Counts wrong answers sent while try twice is active, so the first miss is held back and the
    /// second is reported.
    /// </summary>
    int sendAnswerTimes;

    void Start()
    {
        print("question script starts");
    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// Ends the current question and starts the delayed teardown in resetColors.
    /// </summary>
    public void closeQuestion()
    {
        print("close question ");

        // Clears try twice here so the next question does not start with a second chance already
        // armed.
        weaponsScript.tryTwiceSelected = false;

        StartCoroutine(resetColors());

    }

    /// <summary>
    /// Resets the per-question flags and counters, then fills and animates the panel, and must run
    /// before any answer or weapon call for that question.
    /// </summary>
    public void drawQuestion(GlobalScript.QuestionData Question, string QMaping)
    {
        gamePlayScript.GetComponent<GameSceneTimerScript>().blueTimerText.gameObject.SetActive(false);

        gamePlayScript.turnPopupPanel.GetComponent<GameSceneTurnScript>().turnText.gameObject.SetActive(false);


        isCorrectAnswer = false;

        isAnswerCorrect = false;

        TryTwiceTimesSelected = 0;

        sendAnswerTimes = 0;

        weaponsScript.weaponSelected = false;

        questionAnswerColorChanged = false;

        correctAnswer = string.Empty;


        // 10 is the no-weapon value: sendAnswer leaves out the "wp" key while weaponNumber is 10,
        // and the weapon actions set it back to 10 once done.
        weaponsScript.weaponNumber = 10;


        questionCoinsText.text = GlobalScript.formatString(GlobalScript.playerPoints);

        gamePlayScript.turnPopupPanel.GetComponent<GameSceneTurnScript>().turnText.gameObject.SetActive(false);

        if (gamePlayScript.myTurn)
        {
            //ملكك
            gamePlayScript.turnPopupPanel.GetComponent<GameSceneTurnScript>().turnText.text = GlobalScript.currentLanguagesValues["Key.YourTurn"];
        }
        else
        {
            //خصمك
            gamePlayScript.turnPopupPanel.GetComponent<GameSceneTurnScript>().turnText.text = GlobalScript.currentLanguagesValues["Key.Turn"];
        }

        gamePlayScript.turnPopupPanel.GetComponent<GameSceneTurnScript>().turnText.gameObject.SetActive(true);

        QuestionText.GetComponent<FixGUITextCS>().ResetValues();

        // Buttons start visible but locked with a transparent overlay, which undoes any hiding by
        // removeExtraAnswers or setInCorrectAnswers on the last question.
        for (int i = 0; i < answersButtons.Length; i++)
        {
            answersButtons[i].gameObject.SetActive(true);

            answersButtons[i].interactable = false;

            answersTexts[i].color = Color.black;

            answersButtons[i].transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 0);

        }

        // setWeaponsData writes gamePlayScript.answers into the answer texts, and the later
        // assignments from Question overwrite them, so the question's own answers are what shows.
        setWeaponsData();

        var points = GlobalScript.sfs.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();

        GlobalScript.formatString(points);


        questionPanel.GetComponent<Animator>().enabled = true;


        questionPanel.gameObject.SetActive(true);

        questionPanel.GetComponent<Animator>().Play("QuestionViewAnimation");

        QuestionText.text = Question.q;

        var answerA = Question.a;

        var answerB = Question.b;

        var answerC = Question.c;

        var answerD = Question.d;

        var category = Question.scn;

        var categoryId = Question.sci;

        Sprite s = Instantiate(Resources.Load<Sprite>("category_" + categoryId));

        print("Hexa Question " + answerA + " " + answerB + " " + answerC + " " + answerD + " Correct Answer : " + Question.ca);

        correctAnswer = Question.ca;


        questionId = Question.qi.ToString();

        // With the global testing flag on, the correct letter is shown on screen.
        if (GlobalScript.isTesting)
        {
            correctText.gameObject.SetActive(true);
            correctText.text = correctAnswer;
        }


        maping = QMaping;


        categoryName.text = category;
        // Answers map by position: a to button 0, b to 1, c to 2 and d to 3, matching the letter
        // checks in the rest of the class.
        answersTexts[0].text = answerA;
        answersTexts[1].text = answerB;
        answersTexts[2].text = answerC;
        answersTexts[3].text = answerD;

        answersTexts[0].color = Color.black;
        answersTexts[1].color = Color.black;
        answersTexts[2].color = Color.black;
        answersTexts[3].color = Color.black;

        // Invoke looks the method up by this exact string, so renaming disbaleQuestionAnimation
        // without changing the string quietly stops the answers from ever becoming clickable.
        Invoke("disbaleQuestionAnimation", 1.2f);
    }

    /// <summary>
    /// Runs 1.2 seconds after drawQuestion: it unlocks the answers and stops the panel Animator so
    /// later per-button animations are not overridden by the intro.
    /// </summary>
    void disbaleQuestionAnimation()
    {

        for (int i = 0; i < answersButtons.Length; i++)
        {
            answersButtons[i].interactable = true;
        }

        questionPanel.GetComponent<Animator>().enabled = false;

        // Reaches a child by its position in the hierarchy, so reordering the panel's children
        // changes which object gets hidden.
        questionPanel.transform.GetChild(7).gameObject.SetActive(false);

        questionAnimationDisabled = true;

    }

    /// <summary>
    /// Sets the weapon labels and enables or greys out each weapon button from its remaining count
    /// on gamePlayScript, pairing RemoveTwo with the bomb label, PassQuestion with the hint label
    /// and TryTwice with the double-chance label.
    /// </summary>
    void setWeaponsData()
    {

        weaponHintText.text = GlobalScript.currentLanguagesValues["Key.WeaponHint"];

        weaponBombText.text = GlobalScript.currentLanguagesValues["Key.WeaponBomb"];

        weaponDoubleChanceText.text = GlobalScript.currentLanguagesValues["Key.WeaponDoubleChance"];

        for (int i = 0; i < answersButtons.Length; i++)
        {

            answersTexts[i].text = gamePlayScript.answers[i];

            answersTexts[i].color = Color.black;

            answersButtons[i].gameObject.SetActive(true);

            // disbaleQuestionAnimation enables them once the intro has played.
            answersButtons[i].interactable = false;

            answersButtons[i].transform.GetChild(0).GetComponent<Image>().color = new Color(0, 0, 0, 0);
        }

        RemoveTwoText.text = gamePlayScript.RemoveTwoTimes.ToString();

        PassQuestionText.text = gamePlayScript.PassQuestionTimes.ToString();

        TryTwiceText.text = gamePlayScript.TryTwiceTimes.ToString();




        // A count of 0 swaps in the off sprite and greys the label with the same grey used in
        // updateWeapons; any other count, including a negative one, leaves the weapon enabled.
        if (gamePlayScript.RemoveTwoTimes == 0)
        {
            RemoveTwoButton.interactable = false;

            RemoveTwoButton.image.sprite = RemoveTwoOffSprite;

            RemoveTwoText.text = 0.ToString();

            weaponBombText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);



        }
        else
        {
            RemoveTwoButton.interactable = true;

            RemoveTwoButton.image.sprite = RemoveTwoSprite;

            weaponBombText.color = Color.white;


        }

        if (gamePlayScript.PassQuestionTimes == 0)
        {
            PassQuestionButton.interactable = false;

            PassQuestionButton.image.sprite = PassQuestionOffSprite;

            PassQuestionText.text = 0.ToString();

            weaponHintText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);


        }
        else
        {
            PassQuestionButton.interactable = true;

            PassQuestionButton.image.sprite = PassQuestionSprite;

            weaponHintText.color = Color.white;

        }

        if (gamePlayScript.TryTwiceTimes == 0)
        {
            TryTwiceButton.interactable = false;

            TryTwiceButton.image.sprite = TryTwiceOffSprite;

            TryTwiceText.text = 0.ToString();

            weaponDoubleChanceText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);
        }
        else
        {
            TryTwiceButton.interactable = true;

            TryTwiceButton.image.sprite = TryTwiceSprite;

            weaponDoubleChanceText.color = Color.white;

        }


    }

    /// <summary>
    /// Animates the result of a pick and prunes the other answers, relying on isAnswerCorrect
    /// already set by sendAnswer(string) or by updateWeapons for pass question; without it a
    /// correct pick takes the wrong-answer path.
    /// </summary>
    public void changeAnswerColor(Button bt)
    {

        if (!questionAnswerColorChanged)
        {
            // Under try twice the latch stays open so a second click can still be handled.
            if (!weaponsScript.tryTwiceSelected)
            {
                questionAnswerColorChanged = true;
            }
            bt.GetComponent<Animator>().Play("Pressed");

            // Correct pick: try twice is cancelled, the correct button plays its animation after
            // 0.2 seconds, and only the correct and clicked buttons remain.
            if (isAnswerCorrect && !colorChanged)
            {
                weaponsScript.weaponSelected = false;

                weaponsScript.tryTwiceSelected = false;

                if (correctAnswer.ToLower().Equals("a"))
                {
                    StartCoroutine(correctAnswerAnimation(answersButtons[0]));

                    removeExtraAnswers(0, bt);

                }
                else if (correctAnswer.ToLower().Equals("b"))
                {
                    StartCoroutine(correctAnswerAnimation(answersButtons[1]));

                    removeExtraAnswers(1, bt);

                }
                else if (correctAnswer.ToLower().Equals("c"))
                {
                    StartCoroutine(correctAnswerAnimation(answersButtons[2]));

                    removeExtraAnswers(2, bt);

                }
                else if (correctAnswer.ToLower().Equals("d"))
                {
                    StartCoroutine(correctAnswerAnimation(answersButtons[3]));

                    removeExtraAnswers(3, bt);

                }


            }
            else if (!isAnswerCorrect && !colorChanged)
            {

                if (weaponsScript.tryTwiceSelected)
                {
                    TryTwiceTimesSelected++;
                }


                // Vibration happens only when the "effectSound" preference reads 0, which is also
                // what GetInt returns when the key was never saved.
                if (PlayerPrefs.GetInt("effectSound") == 0)
                {
                    print("viberate .. ");

                    Handheld.Vibrate();

                }

                questionPanel.GetComponent<Animator>().enabled = false;

                bt.GetComponent<Animator>().Play("IncorrectAnswerAnimation");

                // Without try twice the count stays 0 and the answer is revealed at once; with try
                // twice the first miss makes it 1, so only the wrong shake plays and the panel
                // waits, and the second miss makes it 2 and reveals the answer.
                if (TryTwiceTimesSelected == 0 || TryTwiceTimesSelected == 2)
                {

                    if (correctAnswer.ToLower().Equals("a"))
                    {
                        StartCoroutine(correctAnswerAnimation(answersButtons[0]));

                        removeExtraAnswers(0, bt);

                    }
                    else if (correctAnswer.ToLower().Equals("b"))
                    {
                        StartCoroutine(correctAnswerAnimation(answersButtons[1]));

                        removeExtraAnswers(1, bt);

                    }
                    else if (correctAnswer.ToLower().Equals("c"))
                    {
                        StartCoroutine(correctAnswerAnimation(answersButtons[2]));

                        removeExtraAnswers(2, bt);

                    }
                    else if (correctAnswer.ToLower().Equals("d"))
                    {
                        StartCoroutine(correctAnswerAnimation(answersButtons[3]));

                        removeExtraAnswers(3, bt);

                    }

                }

            }

        }

    }


    /// <summary>
    /// Waits 0.2 seconds, then stops the panel Animator before playing so the panel animation
    /// cannot override the button.
    /// </summary>
    IEnumerator correctAnswerAnimation(Button bt)
    {
        yield return new WaitForSeconds(.2f);

        questionPanel.GetComponent<Animator>().enabled = false;
        bt.GetComponent<Animator>().Play("CorrectAnswer");
    }



    /// <summary>
    /// Hides every button that is neither the correct one nor the clicked one, for example correct
    /// index 2 and clicked button 0 hide buttons 1 and 3, and a correct click leaves only that
    /// button.
    /// </summary>
    void removeExtraAnswers(int correctIndex, Button clickedAnswer)
    {

        for (int i = 0; i < answersButtons.Length; i++)
        {
            if (correctIndex != i && clickedAnswer != answersButtons[i])
            {
                answersButtons[i].gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Tears down the question in two stages: after 1 second the panel hides and the turn popup
    /// switches, and after a further 0.3 seconds clicks are unlatched and the player's hexa cells
    /// become clickable again, 1.3 seconds in all.
    /// </summary>
    IEnumerator resetColors()
    {
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < answersImages.Length; i++)
        {
            answersImages[i].color = new Color(0, 0, 0, 0);

        }

        questionPanel.gameObject.SetActive(false);

        gamePlayScript.turnPopupPanel.GetComponent<GameSceneTurnScript>().setBlockButton(true);

        gamePlayScript.turnPopupPanel.GetComponent<GameSceneTurnScript>().switchAnimation(gamePlayScript.myTurn);

        answerClicked = false;

        colorChanged = false;

        yield return new WaitForSeconds(.3f);

        questionAnswerColorChanged = false;

        for (int i = 0; i < gamePlayScript.gameSceneHexas.PlayerHexas.Count; i++)
        {
            gamePlayScript.gameSceneHexas.PlayerHexas[i].cellCanClicked = true;
        }

    }

    /// <summary>
    /// Compares the picked letter with the correct one without regard to case and reports the
    /// result, except that under try twice the first miss is held back.
    /// </summary>
    public void sendAnswer(string answerId)
    {
        if (answerId.ToLower().Equals(correctAnswer.ToLower()))
        {
            // Clearing try twice on a correct pick means changeAnswerColor sets its latch and the
            // question ends on this click.
            weaponsScript.tryTwiceSelected = false;

            isAnswerCorrect = true;


            sendAnswer(true);
        }
        else
        {
            // For example, under try twice a first miss makes sendAnswerTimes 1 and sends nothing,
            // and a second miss makes it 2 and is sent as incorrect; any later miss goes unsent
            // because the counter is past 2.
            if (weaponsScript.tryTwiceSelected)
            {
                sendAnswerTimes++;

                if (sendAnswerTimes == 2)
                {
                    if (answerId.ToLower().Equals(correctAnswer.ToLower()))
                    {
                        isAnswerCorrect = true;

                        sendAnswer(true);
                    }
                    else
                    {

                        sendAnswer(false);

                    }

                }

            }
            else
            {
                sendAnswer(false);
            }



        }

    }

    /// <summary>
    /// Logs a correct or incorrect analytics event, then packs the result with the stored mapping,
    /// the question id, a guest flag and, when one was used, the weapon number into an SFSObject
    /// sent as the "QA" extension request.
    /// </summary>
    public void sendAnswer(bool isCorrectAnswer)
    {

        if (isCorrectAnswer)
        {
            GlobalScript.sendAnalyticsLog(AnalyticsData.MULTI_GAME_CORRECT_ANSWER, "correct", "correct", string.Empty);
        }
        else
        {
            GlobalScript.sendAnalyticsLog(AnalyticsData.MULTI_GAME_INCORRECT_ANSWER, "Incorrect", "Incorrect", string.Empty);
        }

        print("weaponsScript.weaponNumber " + weaponsScript.weaponNumber);

        var data = new SFSObject();

        data.PutBool("gica", isCorrectAnswer);

        data.PutUtfString("gqi", maping);


        if (weaponsScript.weaponNumber != 10)
        {
            data.PutInt("wp", weaponsScript.weaponNumber);
        }



        data.PutUtfString("qi", questionId);


        if (GlobalScript.isGuestLogin)
        {
            data.PutBool("ig", true);
        }
        else
        {
            data.PutBool("ig", false);
        }


        //send the answer to the server extention to decide wither the answer is correct or wrong

        GlobalScript.sfs.Send(new ExtensionRequest("QA", data));



    }

    /// <summary>
    /// Applies a weapon's effects on this client, with 1 for remove two, 2 for pass question and 3
    /// for try twice, indexing weaponsPoints by that same number for the analytics value, and
    /// ignores other numbers apart from the all-used check.
    /// </summary>
    public void updateWeapons(int weaponNo)
    {

        switch (weaponNo)
        {
            case 1:
                GlobalScript.sendAnalyticsLog("Weapon Successflly Used: Map Game Mode", "Remove two answers", gamePlayScript.weaponsPoints[1].ToString(), string.Empty);

                // The count is decremented with no lower bound, so it only stops at 0 because
                // setWeaponsData and this method disable the button when it reaches 0.
                gamePlayScript.RemoveTwoTimes = gamePlayScript.RemoveTwoTimes - 1;

                RemoveTwoText.text = gamePlayScript.RemoveTwoTimes.ToString();

                if (gamePlayScript.RemoveTwoTimes == 0)
                {
                    RemoveTwoButton.image.sprite = RemoveTwoOffSprite;

                    RemoveTwoButton.interactable = false;

                    weaponBombText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);



                }

                // Whatever counts remain, all three weapon buttons are locked and greyed for the
                // rest of this question, allowing one weapon per question, and setWeaponsData
                // restores them when the next question is drawn.
                RemoveTwoButton.interactable = false;

                PassQuestionButton.interactable = false;

                TryTwiceButton.interactable = false;


                PassQuestionButton.image.sprite = PassQuestionOffSprite; ;

                TryTwiceButton.image.sprite = TryTwiceOffSprite;

                RemoveTwoButton.image.sprite = RemoveTwoOffSprite;

                weaponDoubleChanceText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);
                weaponHintText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);
                weaponBombText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);

                break;
            case 2:
                GlobalScript.sendAnalyticsLog("Weapon Successflly Used: Map Game Mode", "Pass Question", gamePlayScript.weaponsPoints[2].ToString(), string.Empty);

                gamePlayScript.PassQuestionTimes = gamePlayScript.PassQuestionTimes - 1;

                PassQuestionText.text = gamePlayScript.PassQuestionTimes.ToString();

                if (gamePlayScript.PassQuestionTimes == 0)
                {
                    PassQuestionButton.image.sprite = PassQuestionOffSprite;

                    PassQuestionButton.interactable = false;

                    weaponHintText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);



                }



                // Marks the answer as correct so changeAnswerColor takes its correct branch when
                // the pass is shown through PassQuestion.
                isAnswerCorrect = true;

                RemoveTwoButton.interactable = false;

                TryTwiceButton.interactable = false;

                PassQuestionButton.interactable = false;


                RemoveTwoButton.image.sprite = RemoveTwoOffSprite;

                TryTwiceButton.image.sprite = TryTwiceOffSprite;

                PassQuestionButton.image.sprite = PassQuestionOffSprite;


                weaponBombText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);
                weaponDoubleChanceText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);
                weaponHintText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);

                break;
            case 3:
                GlobalScript.sendAnalyticsLog("Weapon Successflly Used: Map Game Mode", "Try Twice", gamePlayScript.weaponsPoints[3].ToString(), string.Empty);

                // Shakes every answer as the visible sign of the second chance, then sets
                // tryTwiceSelected, which changes how changeAnswerColor and sendAnswer treat
                // misses.
                for (int i = 0; i < answersButtons.Length; i++)
                {
                    answersButtons[i].GetComponent<Animator>().Play("ShakeAnswerAnimation");

                }

                weaponsScript.tryTwiceSelected = true;

                gamePlayScript.TryTwiceTimes = gamePlayScript.TryTwiceTimes - 1;

                TryTwiceText.text = gamePlayScript.TryTwiceTimes.ToString();

                if (gamePlayScript.TryTwiceTimes == 0)
                {
                    TryTwiceButton.image.sprite = TryTwiceOffSprite;

                    TryTwiceButton.interactable = false;

                    weaponDoubleChanceText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);
                }


                RemoveTwoButton.interactable = false;

                PassQuestionButton.interactable = false;

                TryTwiceButton.interactable = false;


                RemoveTwoButton.image.sprite = RemoveTwoOffSprite;

                PassQuestionButton.image.sprite = PassQuestionOffSprite;

                TryTwiceButton.image.sprite = TryTwiceOffSprite;


                weaponDoubleChanceText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);


                weaponBombText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);
                weaponHintText.color = new Color(0.5764f, 0.5764f, 0.5764f, 1);

                break;


        }

        // Checked after every use, so the all-weapons event fires on the call that brings the last
        // count to 0 and on any later call while all are still 0.
        if (gamePlayScript.TryTwiceTimes==0&&gamePlayScript.PassQuestionTimes==0&&gamePlayScript.RemoveTwoTimes==0)
        {
            GlobalScript.sendAnalyticsLog(AnalyticsData.MULTI_GAME_ALL_WEAPONS_USED, "All Weapons", "All Weapons Used", "Multi Game Scene");

        }


    }


    /// <summary>
    /// Hides two wrong answers and resets the weapon number to the no-weapon value 10.
    /// </summary>
    public void RemoveTwoAnswers()
    {

        setInCorrectAnswers();

        weaponsScript.weaponNumber = 10;

    }


    /// <summary>
    /// Collects the three wrong buttons for the correct letter and hides two of them at random,
    /// leaving nothing in the list when the letter is not a to d.
    /// </summary>
    void setInCorrectAnswers()
    {

        List<Button> inCorAnswers = new List<Button>();

        if (correctAnswer.ToLower().Equals("a"))
        {

            inCorAnswers.Add(answersButtons[1]);
            inCorAnswers.Add(answersButtons[2]);
            inCorAnswers.Add(answersButtons[3]);
        }
        else if (correctAnswer.ToLower().Equals("b"))
        {

            inCorAnswers.Add(answersButtons[0]);
            inCorAnswers.Add(answersButtons[2]);
            inCorAnswers.Add(answersButtons[3]);

        }
        else if (correctAnswer.ToLower().Equals("c"))
        {

            inCorAnswers.Add(answersButtons[1]);
            inCorAnswers.Add(answersButtons[0]);
            inCorAnswers.Add(answersButtons[3]);

        }
        else if (correctAnswer.ToLower().Equals("d"))
        {

            inCorAnswers.Add(answersButtons[1]);
            inCorAnswers.Add(answersButtons[2]);
            inCorAnswers.Add(answersButtons[0]);

        }

        // The loop condition uses the shrinking Count, so it runs exactly twice: at i 0 the count
        // is 3, then at i 1 it is 2, then i 2 is not below 1, which leaves one wrong answer
        // visible.
        for (int i = 0; i < inCorAnswers.Count; i++)
        {

            int index = UnityEngine.Random.Range(0, inCorAnswers.Count);

            inCorAnswers[index].GetComponent<Animator>().Play("RemoveAnswer");

            inCorAnswers[index].gameObject.SetActive(false);

            inCorAnswers.Remove(inCorAnswers[index]);

        }




    }


    /// <summary>
    /// Resolves the correct letter to its button and runs changeAnswerColor as though the player
    /// had clicked it, then resets the weapon number to 10.
    /// </summary>
    public void PassQuestion()
    {
        Button bt = null; 

        if (correctAnswer.ToLower().Equals("a"))
        {
            bt = answersButtons[0];
        }
        else if (correctAnswer.ToLower().Equals("b"))
        {

            bt = answersButtons[1];
        }
        else if (correctAnswer.ToLower().Equals("c"))
        {
            bt = answersButtons[2];
        }
        else if (correctAnswer.ToLower().Equals("d"))
        {

            bt = answersButtons[3];
        }

        changeAnswerColor(bt);

        weaponsScript.weaponNumber = 10;

    }

}
