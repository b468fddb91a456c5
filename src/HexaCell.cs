/*
 * Drives one hexagonal board cell in a quiz game, for either a networked multi-player scene
 * (Parent) or a single-player scene (soloParent). Whichever of the two setCellData or
 * setSoloModeCellData filled in decides the branch most later methods take, by testing Parent for
 * null. A click goes through OnCellClick to doQuestionThings, which hands the cell's question to
 * the scene's drawQuestion and, in multi mode, also reports the pick to the server. DidAnswerWith,
 * OtherPlayerAnswered, KillHexa, BlockHexa and idleHexaCell then settle the cell by switching
 * Animator states, toggling the overlay child and clearing clickable and the scene's click flag.
 * AnalyticsData only holds string constants that name app events.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// Children are reached both by field and by index: child 1 holds the category icon Image, and
    /// child 3 holds the overlay Image that is switched on whenever the cell's Button is made
    /// non-interactable and off when it is made interactable. Reordering the children breaks these
    /// lookups.
    /// </summary>
    public class HexaCell : MonoBehaviour
    {

        /// <summary>
        /// Supplies every cell-specific value read here: sci picks the category icon, scs the
        /// obstacle type, ca the correct answer letter, and Maping the cell's key passed to
        /// drawQuestion, KillHexaFromMap and the server.
        /// </summary>
        public GlobalScript.QuestionData Question;
        /// <summary>
        /// Compared only against 1, and any other value takes the else branch. That choice sets the
        /// colors in KillHexa, DidAnswerWith and OtherPlayerAnswered.
        /// </summary>
        private int PlayerID;
        /// <summary>
        /// Non-null only in multi mode, and the null checks on it choose between the networked
        /// scene and soloParent.
        /// </summary>
        public GameScene Parent;
        public Image btnImage, selectedImage, ColorImage, pendingImage;
        public Button obstacleButton;
        public Button blockCellButton;
        /// <summary>
        /// Black, Blue and Red are compared by reference with ColorImage.sprite in OnCellClick and
        /// showNotMyTurnPopup. A cell showing any of these three counts as already taken.
        /// </summary>
        public Sprite Black;

        public Sprite Blue;

        public Sprite Red;

        public Sprite whiteCellSprite;

        public Sprite IdleCell;
        public Sprite iceSprite;
        public Sprite stoneSprite;

        ArabicText arabicText;
        /// <summary>
        /// Stays -1 until the cell is won, then 1 marks a red owner and 0 a blue one, matching the
        /// animations chosen in DidAnswerWith and OtherPlayerAnswered. WinAnimation only animates
        /// cells whose value matches the winner, so a cell still at -1 never animates there.
        /// </summary>
        private int CellID = -1;
        /// <summary>
        /// Set false by every path that starts or settles a question, and set back to true only by
        /// retrieveCell.
        /// </summary>
        public bool clickable = true;

        /// <summary>
        /// Set only by setSoloModeCellData, and used wherever Parent is null.
        /// </summary>
        SingleModeScript soloParent;

        public Text cellText;

        // Use this for initialization
        void Start()
        {

            // The cell starts at zero scale, so it is invisible; no method in this class restores
            // the scale.
            transform.localScale = new Vector3(0, 0, 0);

        }



        /// <summary>
        /// this method is called when the questions were generated in the single mode 
        /// scene
        /// </summary>
        public void setSoloModeCellData(float XMulti, float YMulti, int ID, GlobalScript.QuestionData Quest, SingleModeScript Pare)
        {
            Question = Quest;
            PlayerID = ID;
            soloParent = Pare;


            // Resources.Load finds the sprite by name, so sci 3 loads "category_3". Instantiate
            // then makes a separate copy for this cell.
            Sprite CategoryIconSprite = Instantiate(Resources.Load<Sprite>("category_" + Question.sci));

            gameObject.transform.GetChild(1).GetComponent<Image>().sprite = CategoryIconSprite;

            // Obstacle types are matched case-insensitively, so "Dead" and "DEAD" both hit the
            // second branch. Any unlisted type leaves both buttons as the prefab set them.
            string obstacleType = Question.scs;

            print("obsticalesTypeStr " + obstacleType);
            if (obstacleType.ToLower().Equals("empty"))
            {
                // An empty cell hides the obstacle and shows blockCellButton in its place.
                obstacleButton.gameObject.SetActive(false);
                blockCellButton.gameObject.SetActive(true);
            }
            else if (obstacleType.ToLower().Equals("dead"))
            {
                obstacleButton.gameObject.SetActive(true);
                // A dead cell becomes a static stone: the obstacle's Animator is turned off and
                // the category icon is hidden, so nothing of the question shows.
                obstacleButton.GetComponent<Animator>().enabled = false;
                gameObject.transform.GetChild(1).gameObject.SetActive(false);
                obstacleButton.image.sprite = stoneSprite;
                blockCellButton.gameObject.SetActive(false);
            }
            else if (obstacleType.ToLower().Equals("freeze"))
            {
                // A frozen cell keeps its obstacle Animator enabled, unlike the dead case, so
                // shakeCell can still play on it.
                obstacleButton.gameObject.SetActive(true);
                obstacleButton.image.sprite = iceSprite;
                blockCellButton.gameObject.SetActive(false);
            }

        }


        /// <summary>
        /// this method is called when the questions were generated in Multi-mode 
        /// scene
        /// </summary>
        public void setCellData(float XMulti, float YMulti, int ID, GlobalScript.QuestionData Quest, GameScene Pare)
        {

            // Multi mode sets the same question and icon but no obstacle state, so the obstacle
            // and block buttons keep their prefab settings.
            Question = Quest;
            PlayerID = ID;
            Parent = Pare;

            Sprite CategoryIconSprite = Instantiate(Resources.Load<Sprite>("category_" + Question.sci));

            gameObject.transform.GetChild(1).GetComponent<Image>().sprite = CategoryIconSprite;


        }

        void Update()
        {
        }


        public void BlockHexa()
        {

            // Locks the cell like the turn branch of KillHexa, but plays no sound and always plays
            // the red killed animation whatever PlayerID is.
            selectedImage.gameObject.SetActive(false);
            gameObject.GetComponent<Button>().interactable = false;
            transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(true);

            clickable = false;

            // The scene's click flag is cleared on whichever scene owns the cell; in solo mode
            // that field is hexaCellClicble.
            if (Parent != null)
            {
                Parent.hexaCellClicked = false;
            }
            else
            {
                soloParent.hexaCellClicble = false;
            }


            GetComponent<Animator>().Play("RedKilledCell");
        }

        public void KillHexa(bool turn)
        {
            // When turn is true the cell is locked. When it is false the cell stays interactable
            // and its overlay is hidden, so the same kill animation can play on a cell that
            // remains usable.
            selectedImage.gameObject.SetActive(false);
            if (turn)
            {
                gameObject.GetComponent<Button>().interactable = false;
                transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(true);

                clickable = false;
                if (Parent != null)
                {
                    Parent.hexaCellClicked = false;
                }
                else
                {
                    soloParent.hexaCellClicble = false;
                }
            }
            else
            {
                gameObject.GetComponent<Button>().interactable = true;
                transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(false);
            }
            if (Parent != null)
            {
                StartCoroutine(Parent.hexaSelectedSound());
            }
            else
            {
                StartCoroutine(soloParent.hexaSelectedSound());
            }

            // PlayerID 1 plays the blue kill animation, and any other value plays the red one.
            if (PlayerID == 1)
            {
                GetComponent<Animator>().Play("BlueKilledCell");
            }
            else
            {
                GetComponent<Animator>().Play("RedKilledCell");
            }
        }

        public void dimCell(bool myTurn)
        {


            // Reads Parent without a null check, so it relies on multi mode, where setCellData set
            // it. On the player's own turn the cell is enabled and the scene's block button
            // hidden; otherwise the cell is disabled, the overlay shown and the block button
            // shown.
            if (myTurn)
            {

                gameObject.GetComponent<Button>().interactable = true;
                transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(false);
                Parent.blockHexaButton.gameObject.SetActive(false);

            }
            else
            {
                gameObject.GetComponent<Button>().interactable = false;
                transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(true);
                Parent.blockHexaButton.gameObject.SetActive(true);
            }


        }


        public void DidAnswerWith(string AnsLetter)
        {

            // The sound and state updates run before the answer is checked, so the cell is locked
            // whether the answer is right or wrong.
            if (Parent != null)
            {
                StartCoroutine(Parent.hexaSelectedSound());
                Parent.wasOldQuestion = false;

            }
            else
            {
                StartCoroutine(soloParent.hexaSelectedSound());
                soloParent.wasOldQuestion = false;
            }

            clickable = false;

            if (Parent != null)
            {
                Parent.hexaCellClicked = false;
            }
            else
            {
                soloParent.hexaCellClicble = false;
            }

            // Both sides are lower-cased, so "b" matches a correct answer stored as "B".
            if (AnsLetter.ToLower().Equals(Question.ca.ToLower()))
            {
                if (Parent != null)
                    Parent.isBounceQuestion = false;
                // A correct answer by PlayerID 1 makes the cell red with CellID 1; any other
                // PlayerID makes it blue with CellID 0.
                if (PlayerID == 1)
                {

                    CellID = 1;

                    GetComponent<Animator>().Play("RedSelectedCell");
                }
                else
                {

                    CellID = 0;

                    GetComponent<Animator>().Play("BlueSelectedCell");
                }
                selectedImage.gameObject.SetActive(false);
            }
            else
            {

                // In multi mode a wrong answer plays the click and, through updatePendingCell, the
                // opponent's pending color. In solo mode the scene removes the cell by its Maping
                // key. The test if (Parent) uses Unity's object truth test, which is also false
                // for a destroyed scene object.
                if (Parent)
                {
                    Camera.main.GetComponent<AudioSource>().PlayOneShot(Parent.hexaClick);

                    StartCoroutine(updatePendingCell());

                }
                else
                {

                    soloParent.KillHexaFromMap(Question.Maping, true);

                }

            }

        }

        /// <summary>
        /// Mirrors the correct branch of DidAnswerWith with the colors swapped: PlayerID 1 gets
        /// blue and CellID 0 here, because the opponent took the cell.
        /// </summary>
        public void OtherPlayerAnswered()
        {
            clickable = false;

            if (Parent != null)
            {
                Parent.hexaCellClicked = false;
            }
            else
            {
                soloParent.hexaCellClicble = false;
            }

            StartCoroutine(Parent.hexaSelectedSound());


            if (PlayerID == 1)
            {

                CellID = 0;
                GetComponent<Animator>().Play("BlueSelectedCell");

                print("OTHER PLAYER ANSWERED 1");
            }
            else
            {

                CellID = 1;
                GetComponent<Animator>().Play("RedSelectedCell");

                print("OTHER PLAYER ANSWERED 2");
            }


            selectedImage.gameObject.SetActive(false);

        }


        public void OnCellClick()
        {
            print("Question Drawn OnCellClick : " + clickable + " Quesiton " + Question.Maping);
            // clickable is cleared at once inside the guard, so a second click before the question
            // resolves prints the refusal instead of drawing the question again.
            if (clickable && (ColorImage.sprite != Red && ColorImage.sprite != Blue && ColorImage.sprite != Black))
            {
                clickable = false;

                // An Animator that retrieveCell turned off is switched back on here, with
                // pendingImage shown, before any pending animation plays.
                if (GetComponent<Animator>().enabled == false)
                {
                    if (!pendingImage.gameObject.activeSelf)
                    {
                        pendingImage.gameObject.SetActive(true);
                    }
                    GetComponent<Animator>().enabled = true;
                }

                //Check the multi or single modes 
                if (Parent != null)
                {
                    // Multi mode shows the block button and draws the question locally before the
                    // request is sent, so the local view does not wait on the server.
                    Parent.blockHexaButton.gameObject.SetActive(true);
                    Parent.hexaCellClicked = false;

                    doQuestionThings();

                    // The request is a SmartFoxServer extension call named GOS. It carries gps
                    // "A", the question key under gqi and a guest flag under ig.
                    Sfs2X.Entities.Data.SFSObject objData = new Sfs2X.Entities.Data.SFSObject();
                    // Name this Message as General Operation Request // GOS
                    objData.PutUtfString("gps", "A");
                    // Write the way that how we inform the question Number // GameQuestionID for the case of Multi Player mode
                    objData.PutUtfString("gqi", Question.Maping);

                    if (GlobalScript.isGuestLogin)
                        objData.PutBool("ig", true);
                    else
                        objData.PutBool("ig", false);

                    // Send Event
                    Parent.SFox.Send(new Sfs2X.Requests.ExtensionRequest("GOS", objData));

                    print("GOS Sent ..");
                }
                else
                {
                    print("solo clickble : true");
                    soloParent.hexaCellClicble = false;
                    doQuestionThings();
                }

            }
            else
            {
                print("this cell can not be clicked .. ");
            }
        }


        /// <summary>
        /// Called from OnCellClick and also public. It locks the cell, asks the scene to draw this
        /// cell's question, then starts the pending animation in the local player's color.
        /// </summary>
        public void doQuestionThings()
        {

            clickable = false;
            if (Parent != null)
            {
                Parent.hexaCellClicked = false;
                gameObject.GetComponent<Button>().interactable = false;
                transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(true);
                Camera.main.GetComponent<AudioSource>().PlayOneShot(Parent.hexaClick);

                Parent.wasOldQuestion = false;


                Parent.drawQuestion(Question, Question.Maping);

                // Cleared again after drawQuestion returns, so the flag ends false whatever
                // drawQuestion left it as.
                Parent.hexaCellClicked = false;
            }
            else
            {
                soloParent.hexaCellClicble = false;

                soloParent.wasOldQuestion = false;

                soloParent.drawQuestion(Question, Question.Maping);
            }

            StartCoroutine(updateMyPendingCell());
        }


        /// <summary>
        /// Locks the cell as an unanswered pick and shows the opponent's pending color; the click
        /// sound plays only in multi mode.
        /// </summary>
        public void idleHexaCell()
        {

            clickable = false;

            if (Parent != null)
            {

                Parent.hexaCellClicked = false;
            }
            else
            {
                print("idle : " + soloParent.hexaCellClicble);
                soloParent.hexaCellClicble = false;
            }


            if (Parent != null)
            {

                Camera.main.GetComponent<AudioSource>().PlayOneShot(Parent.hexaClick);

            }

            StartCoroutine(updatePendingCell());
        }

        /// <summary>
        /// Yields once before playing, so the state change lands on a later frame. playerColorId 1
        /// plays red, 0 plays blue, and any other value plays nothing.
        /// </summary>
        IEnumerator updateMyPendingCell()
        {

            clickable = false;

            yield return new WaitForSeconds(0.0f);

            if (GlobalScript.playerColorId == 1)
            {

                GetComponent<Animator>().Play("RedCellPending");

            }
            else if (GlobalScript.playerColorId == 0)
            {

                GetComponent<Animator>().Play("BlueCellPending");
            }
        }

        /// <summary>
        /// Only cells owned by the winner replay a pending animation: GREEN_WINS matches CellID 0
        /// and RED_WINS matches CellID 1. Other strings and unowned cells do nothing, though
        /// isBounceQuestion on Parent is cleared first in every case.
        /// </summary>
        public void WinAnimation(string Winner)
        {
            Parent.isBounceQuestion = false;
            if (Winner.Equals("GREEN_WINS") && CellID == 0)
                GetComponent<Animator>().Play("BlueCellPending");
            else if (Winner.Equals("RED_WINS") && CellID == 1)
                GetComponent<Animator>().Play("RedCellPending");
        }

        /// <summary>
        /// The counterpart of updateMyPendingCell with the colors swapped, showing the other
        /// player's pending color. playerColorId 1 plays blue and any other value plays red, so
        /// unlike updateMyPendingCell no value plays nothing.
        /// </summary>
        IEnumerator updatePendingCell()
        {

            clickable = false;

            yield return new WaitForSeconds(0.0f);

            if (GlobalScript.playerColorId == 1)
            {

                GetComponent<Animator>().Play("BlueCellPending");

            }
            else
            {

                GetComponent<Animator>().Play("RedCellPending");

            }

        }


        /// <summary>
        /// this questions appear when you click on a question when it 
        /// is not your turn
        /// </summary>
        public void showNotMyTurnPopup()
        {
            // Only logs. The selected sprite name is always printed, and printed again when there
            // is no Parent or ColorImage shows Red, Blue or Black; the other branch is empty.
            print("selected sprite : " + selectedImage.sprite.name);
            if (Parent != null && (ColorImage.sprite != Red && ColorImage.sprite != Blue && ColorImage.sprite != Black))
            {
            }
            else
            {
                print("current sprite : " + selectedImage.sprite.name);
            }

        }

        public void shakeCell()
        {

            // Plays on the obstacle button's Animator, not on the cell's own Animator.
            obstacleButton.GetComponent<Animator>().Play("ShakeCellAnimation");

        }

        public void retrieveCell()
        {
            // Returns the cell to a fresh white, clickable state. The Animator is disabled first
            // so no played state keeps running, and that disabled state is what makes OnCellClick
            // re-enable it and show pendingImage on the next pick.
            GetComponent<Animator>().enabled = false;
            ColorImage.sprite = whiteCellSprite;

            clickable = true;
            pendingImage.gameObject.SetActive(false);
            selectedImage.gameObject.SetActive(false);
            blockCellButton.gameObject.SetActive(false);


            gameObject.GetComponent<Button>().interactable = true;
            transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(false);

            // Writes to soloParent without a check, so this reset belongs to solo mode.
            soloParent.hexaCellClicble = false;
        }


    }//cls


/// <summary>
/// Each constant is a fixed event label. Because they are const, each value is copied into every
/// caller at compile time, so changing the text changes what every caller reports once it is
/// rebuilt.
/// </summary>
public class AnalyticsData
{
	public const string MULTI_GAME_INCORRECT_ANSWER = "Incorrect Answer: Multi Game Mode";
	public const string LOBBY_VISIT = "Visit: Lobby";
	public const string MULTI_GAME_CORRECT_ANSWER = "Correct Answer: Multi Game Mode";
	public const string MULTI_GAME_VISIT = "Visit: Multi Game Mode";
	public const string MULTI_GAME_EXIT_TO_LOBBY = "Exit to Lobby From Multi Game Mode";
	public const string LOBBY_SELECT_CHALLENGE = "Select Challenge From Main Screen";
	public const string MULTI_GAME_ROUND_COMPLETED = "Round Completed: Multi Game Mode";
	/// <summary>
	/// Red and Green name the two multi-game sides, with separate lost and won labels for each
	/// side.
	/// </summary>
	public const string MULTI_GAME_RED_LOST = "Game Lost: Red Player";
	public const string MULTI_GAME_GREEN_LOST = "Game Lost: Green Player";
	public const string LOGIN_FACEBOOK = "Facebook Login";
	public const string LOGIN_GPLUS = "GPlus Login";
	public const string LOGIN_TWITTER = "Twitter Login";
	public const string STORE_VISIT = "Visit: Store View";
	public const string MULTI_GAME_WEAPON_USED = "Weapon Used: Multi Game Mode";
	public const string LOGIN_VISIT = "Visit: Login View";
	public const string MULTI_GAME_SOCIAL_SHARE = "Social Share: Multi";
	public const string SETTINGS_SOCIAL_SHARE = "Social Share: Settings";
	public const string MAP_GAME_SOCIAL_SHARE = "Social Share: Map Game";
	public const string LEAGUE_VIEW_SOCIAL_SHARE = "Social Share: Leuage View";
	public const string MAP_VIEW_VISIT = "Visit: Map View";
	public const string LANGUAGE_CHANGED = "Language Changed";
	public const string SETTING_VISIT = "Visit: Setting View";
	public const string MAP_SCENE_VISIT = "Visit: Map Scene Mode ";
	public const string SELECT_LEVEL_MAP_MODE = "Select Level: Map Mode";
	public const string ROUND_COMPLETED = "Round completed win/lose view will appear";
	public const string WAITING_VISIT = "Visit: Waiting View";
	public const string WAITING_OPPONENT = "Waiting: Searching for opponent";
	public const string WAITING_TO_INVITE = "Waiting: To Invite Friends";
	public const string WAITING_TO_CHALLENGE = "Waiting: To Challenge Friends";
	public const string WAITING_TO_SINGLEMODE = "Waiting: To Map View";
	public const string WAITING_TO_SEARCH_AGAIN = "Waiting: Search Again";
	public const string TOP_10_VISIT = "Visit: Top 10 View";
	public const string MULTI_GAME_DRAW = "Game Draw: Multi Game Mode";
	public const string LOGIN_GUEST = "Guest Login";
	public const string SILENT_LOGIN_VISIT = "Visit: Silent Login";
	public const string PROFILE_VISIT = "Visit: Profile View"; 
	public const string MULTI_GAME_RED_WON = "Game Won: Red Player";
	public const string MULTI_GAME_GREEN_WON = "Game Won: Green Player";
	public const string QUESTION_ADD_VISIT = "Visit: Add Question View";
	public const string INVITE_USERS = "Invite View: Facebook Friends Invited";
	public const string MAP_LEADERBOARD_VISIT = "Visit: Map Leaderboard View"; 




	/// Communication Analaytics 
	public const string INVITE_VISIT = "Visit: Invite View";
	public const string EDIT_PROFILE_VISIT = "Visit: Edit Profile View";
	public const string SEND_RECEIVE_VIEW_VISIT = "Visit: Send/Request View";
	public const string HEART_RECEIVED = "Heart Recieved";
	public const string MAIL_CONFIRMED = "Mail Confirmed";
	
	/// Map Prize Won Interaction
	public const string MAP_PRIZE_WON = "Prize Won: Map View";
	
	public const string LIVE_SENT = "Heart Sent";
	public const string LIVE_REQUESTED = "Heart Request Sent";
	public const string LIVES_REFILLED = "Hearts Refilled";
	
	/// 400 Number Visited & Purchased clicks
	public const string MULTI_GAME_400_VIEWED = "400 Points Viewed - Multi Game Mode";
	public const string MAP_GAME_400_VIEWED = "400 Points Viewed - Map Game Mode";
	
	public const string MULTI_GAME_400_PURCHASED = "400 Points Purchased - Multi Game Mode";
	public const string MAP_GAME_400_PURCHASED = "400 Points Purchased - Map Game Mode";
	
	/// SHOP store features
	public const string STORE_ITEM_PURCHASED = "Store Item Purchased";
	public const string STORE_VISIT_FROM_MULTI_GAME_SCENE = "Visit: Store From Multi Game Mode";
	public const string STORE_VISIT_FROM_MAP_GAME_SCENE = "Visit: Store From Map Game Mode";
	public const string STORE_VISIT_FROM_MAP_VIEW = "Visit: Store From Map Game View";

	public const string STORE_ITEM_SELECTED = "Store Item Selected";


	public const string MAP_GAME_SCENE_VISIT = "Visit: Map Game Scene";
	public const string MAP_GAME_TIMEOUT = "Timeout: Map Game Scene";
	public const string MAP_GAME_EXIT_TO_LOBBY = "Exit to Lobby: Map Game Mode";
	public const string MAP_GAME_NEXT_LEVEL = "Next Level: Map Game Mode";
	public const string MAP_GAME_REPLAY_LEVEL = "Replay Level: Map Game Mode";
	public const string MAP_GAME_ROUND_COMPLETED = "Round Completed: Map Game Mode";
	public const string MAP_GAME_WON = "Game Won: Map Game Mode";
	public const string MAP_GAME_LOST = "Game Lost: Map Game Mode";
	public const string MAP_GAME_WEAPON_USED = "Weapon: Map Game Mode";
	public const string MAP_GAME_CORRECT_ANSWER = "Correct Answer: Map Game Mode";
	public const string MAP_GAME_INCORRECT_ANSWER = "Incorrect Answer: Map Game Mode";
	public const string WAITING_EXIT_TO_LOBBY = "Exit to Lobby From Waiting View";

	public const string TOP_10_FRIEND_ADDED = "Top-10: Player Added";
	public const string CHALLENGE_FRIEND_ADDED = "Challenge: Player Added";
	public const string PROFILE_FRIEND_ADDED = "Profile: Player Added";
	public const string LOBBY_FRIEND_ADDED = "Lobby: Player Added";
	public const string TOP_10_FRIEND_CHALLENGED = "Top-10: Player Challenged";
	public const string CHALLENGE_FRIEND_CHALLENGED = "Challenge: Player Challenged";
	public const string PROFILE_FRIEND_CHALLENGED = "Profile: Player Challenged";
	public const string LOBBY_FRIEND_CHALLENGED = "Lobby: Player Challenged";
	/// Rate App
	public const string RATE_APP_POPUP_APPEARED = "Visit: Rate app popup";
	public const string RATE_APP_POPUP_RATENOW = "Rate App: Rate Now";
	public const string RATE_APP_POPUP_RATELATER = "Rate App: Rate Later";
	public const string RATE_APP_POPUP_RATENEVER = "Rate App: Rate Never";
	/// Question Review
	public const string QUESTION_REVIEW_POPUP_VISIT = "Visit: Question Review View";
	public const string QUESTION_REVIEW_REPORTED = "Question Review: Question Reported";
	/// Player Local Language Checks
	public const string PLAYER_DEFAULT_LANGUAGE = "Player: Default Language";
	/// About
	public const string ABOUT_CALVETIA = "Open: About Calvetia Games";

	public const string SETTINGS_PRIVACY = "Open: Privacy";

	public const string SETTINGS_RULES = "Open: Game Rules";
	
	public const string CHALLENGE_ACCEPTED = "Challenge: Accepted";
	
	public const string CHALLENGE_REJECTED = "Challenge: Rejected";
	
	public const string FREE_VISIT_VIEW = "Visit: Free Coins";
	public const string FREE_ADD_QUESTION = "Free Coins : Add Question";
	public const string FREE_FACEBOOK_SHARE_GAME = "Free Coins : Share Game, Facebook";
	public const string FREE_TWITTER_SHARE_GAME = "Free Coins : Share Game, Twitter";
	public const string FREE_LIKE_FACEBOOK = "Free Coins : Like Facebook Page";
	public const string FREE_FOLLOW_TWITTER = "Free Coins : Follow Twitter Page";
	public const string FREE_INVITE_FRIENDS = "Free Coins : Invite Friends";
	public const string FREE_MERGE_ACCOUNTS = "Free Coins : Merge Accounts";
	
	/// <summary>
	/// A promotion code click and its written submit are separate events, so the two can be counted
	/// apart.
	/// </summary>
	public const string PROMOTION_CODE_ENTERED = "Promotion Code: Clicked";
	public const string PROMOTION_CODE_WRITTENSUBMIT = "promotion code: written/SUBMIT";
	
	/// <summary>
	/// One label per store tab records which tab was viewed from the store.
	/// </summary>
	public const string FEATURED_TAB_STORE = "Featured tab :view from store";
	public const string COINS_TAB_STORE = "coins tab: view from store";
	public const string LIVES_TAB_STORE = "Lives tab :view from store";
	public const string DOUBLING_TAB_STORE = "doubling tab:view from store";
	/// <summary>
	/// This group records which exit the player took from the not-enough-coins view, plus that view
	/// being shown and then closed with no action.
	/// </summary>
	public const string WATCHVIDEO_NOCOINENOUGH = "watch video:clicked from no coin enough";
	public const string STORE_NOCOINENOUGH = "store :clicked from no coin enough";
	public const string INVITE_NOCOINENOUGH = "invite: clicked from no coin enough";
    public const string NOCOINENOUGH_SHOW = "show: no coin enough view";
    public const string NOCOINENOUGH_SHOW_NOACTION = "close : no coin enough view";

    public const string CONGRATULATION_TITLE = "Congratulation: New Title";
	public const string CONGRATULATION_LEADERBOARD = "Congratulation: Top In Leaderboard";
    public const string MULTI_GAME_WEAPON_USED_DONE = "Weapon Successflly Used: Multi Game Mode";
    public const string MAP_WEAPON_USED_DONE = "Weapon Successflly Used: Map Game Mode";
    public const string MULTI_GAME_ALL_WEAPONS_USED = "All Weapons Used: Multi Game Mode";
    public const string MAP_ALL_WEAPONS_USED = "All Weapons Used: Map Game Mode";
    public const string VIEW_UPDATEVERSION = "update version :there is new update in hexa";
	public const string CLICKED_UPDATEVIEWVERSION = "update version: clicked on update button";

	/// <summary>
	/// The help labels tell opening the lobby tutorial apart from choosing its multi or league
	/// section.
	/// </summary>
	public const string CLICKED_HELP_LOBBY = "help lobby tutorial: clicked";
	public const string CLICKED_MULTITUTORIAL_HELP = "help lobby tutorial : multi clicked";
	public const string CLICKED_LEAGUETUTORIAL_HELP = "help lobby tutorial:league clicked";

	public const string CLICKED_WATCHVIDEO_LOBBY = "watch video in lobby :clicked";

	public const string CLICKED_STORE_NOLIVES = "store no lives :clicked";
	public const string CLICKED_SHARETWITTER_NOLIVES = "share twitter no lives:clicked";
	public const string CLICKED_SHAREFACEBOOK_NOLIVES = "share facebook no lives:clicked";

	public const string CLICKED_CHALLENGE_LOBBY = "challenge:clicked";

	public const string CLICKED_SHORTCUT_MULTI = "shortcut:clicked on multi game";
	public const string CLICKED_SHORTCUT_LEAGUE = "shortcut:clicked on league game";

	public const string CLICKED_SOUNDEFFECT_MULTI = "soundeffect multi-game:clicked";
	public const string CLICKED_SOUND_MULTI = "sound multi-game:clicked";

	public const string CLICKED_HOME_MULTI = "home multi-game:clicked";

	public const string CLICKED_SOUNDEFFECT_LEAGUE = "soundeffect league game:clicked";
	public const string CLICKED_SOUND_LEAGUE = "sound league game:clicked";

	public const string CLICKED_HOME_LEAGUE = "home league game:clicked";
	public const string CLICKED_MAP_LEAGUE = "map league game:clicked";

	public const string CLICKED_SEARCH_CHALLENGE = "search challenge:clicked";

	public const string CLICKED_PRIVACY_SETTINGS = "privacy setting:clicked";
	public const string CLICKED_GAMERULES_SETTINGS = "gamerule setting:clicked";

	public const string CLICKED_FRIENDTAB_NOTIFICATION = "friendtab notification:clicked";

} // cls
