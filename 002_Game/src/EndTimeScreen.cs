/*
 * Shows a single overlay screen between match phases, on pause, after a disconnection and around
 * tutorials, and routes the player's choice back to the game. Show or ShowDisconnection fill the
 * labels from DataManager and Referee, set whether skip and quit are allowed, and store the
 * callback to run on skip. StepUpdate, which must be called from outside every step, runs the
 * optional countdown and polls each controller; skipping or timing out goes through GoNext to that
 * callback, while quitting goes through Quit to Referee. Hide resets the timer and callback and
 * deactivates the canvas, which stops StepUpdate until the next Show.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;

[RequireComponent(typeof(CanvasGroup))]
public class EndTimeScreen : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Single live instance; Awake destroys any later copy, and OnDestroy clears the reference only
    /// if it still points to this one.
    /// </summary>
    public static EndTimeScreen _;
    #endregion

    #region Editor
    public Image overlay;

    [Space(5)]
    public LocalizedText mainLabel;

    [Space(5)]
    public LocalizedText timerLabel;

    [Space(5)]
    public GameObject infoArea;
    public LocalizedText infoLabel;

    [Space(5)]
    public LocalizedText homeTeamName;
    public Text homeScore;
    public Text awayScore;
    public LocalizedText awayTeamName;

    [Space(5)]
    public GameObject skipButton;
    public Sprite skipIconPS4;
    public Color skipColorPS4;
    public Sprite skipIconXBox;
    public Color skipColorXBox;

    public GameObject quitButton;
    public Sprite quitIconPS4;
    public Color quitColorPS4;
    public Sprite quitIconXBox;
    public Color quitColorXBox;

    [Space(5)]
    public GameObject shootOutArea;
    public Text homeShootoutScore;
    public Text awayShootoutScore;

    [Space(5)]
    public GameObject netPlayersArea;
    public Text netPlayerHome;
    public Text netPlayerAway;

    [Space(5)]
    public GameObject refereeArea;
    public LocalizedText refereeNameLabel;

    [Space(5)]
    public GameObject tutorialArea;
    public LocalizedText tutorialDescription;
    #endregion

    /// <summary>
    /// Countdown length in the same units as Platform.gameTime; with 30, a timed screen calls
    /// GoNext once 30 units have passed since Show started it.
    /// </summary>
    public float timerDuration = 30f;

    private Canvas m_canvas;
    private CanvasGroup m_group;

    /// <summary>
    /// Start time of the running countdown, or -1 when none runs; StepUpdate only counts down while
    /// it is above 0, so a start time of exactly 0 counts as stopped.
    /// </summary>
    private float m_timerStart = -1f;
    /// <summary>
    /// Whole units left as last shown, so the label is rewritten only when this number changes.
    /// </summary>
    private int m_remaining = 1;
    /// <summary>
    /// Localization key handed to timerLabel.Format together with m_remaining.
    /// </summary>
    private string m_timerFormat;

    private bool allowSkip = true;
    private bool allowQuit = true;
    /// <summary>
    /// When set, the pause input skips just as submit does.
    /// </summary>
    private bool inPause = false;

    /// <summary>
    /// Run when the screen is skipped or its countdown ends; Show stores the caller's callback,
    /// ShowDisconnection stores Global._.Quit, and Hide clears it.
    /// </summary>
    private System.Action goNext;

    /// <summary>
    /// Selects labels, countdown and allowed actions in Show; extraTimeFullTime and tutorialSkill
    /// have no case there, so they keep the label and flags the previous call set.
    /// </summary>
    public enum MessageScreenTypes
    {
        pause,
        halfTime,
        fullTime,
        extraTimeStart,
        extraTimeHalfTime,
        extraTimeFullTime,
        netplayPause,
        shootOut,
        tutorial,
        tutorialResult,
        tutorialSkill
    }

    private void Awake()
    {
        if (_ != null)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        _ = this;
    }

    void Start()
    {
        // GetComponentInParent also finds a Canvas on this object; without one, Start stops here
        // and m_group stays null, so Show, ShowDisconnection and StepUpdate all return at once.
        m_canvas = GetComponentInParent<Canvas>();
        if (m_canvas == null)
        {
            return;
        }
        m_group = GetComponent<CanvasGroup>();

        // Team colours are applied once here, from the teams DataManager holds when Start runs.
        Color homeColor = DataManager.homeTeamData.color;
        homeTeamName.textComponent.color = homeColor;
        homeScore.color = homeColor;
        netPlayerHome.color = homeColor;
        Color awayColor = DataManager.awayTeamData.color;
        awayScore.color = awayColor;
        awayTeamName.textComponent.color = awayColor;
        netPlayerAway.color = awayColor;

        netPlayersArea.SetActive(Configuration.Manager.Data.netPlay);
        // Init platform specifics
        Image icon = skipButton.GetComponentInChildren<Image>();
        Text label = skipButton.GetComponentInChildren<Text>();
        Image icon2 = quitButton.GetComponentInChildren<Image>();
        Text label2 = quitButton.GetComponentInChildren<Text>();

        // Both buttons get the XBox icon and label colour regardless of platform.
        icon.sprite = skipIconXBox;
        label.color = skipColorXBox;
        icon2.sprite = quitIconXBox;
        label2.color = quitColorXBox;
        //Disable canvas
        Hide();
    }

    void OnDestroy()
    {
        if (_ == this)
        {
            _ = null;
        }
    }

    /// <summary>
    /// Not a Unity message; the owner must call it each step. Timer expiry is checked before any
    /// input, and after Hide the inactive canvas makes it return at once.
    /// </summary>
    public void StepUpdate()
    {
        if (m_canvas == null || !gameObject.activeInHierarchy)
        {
            return;
        }

        if (m_timerStart > 0f)
        {
            float elapsedTime = Platform.gameTime - m_timerStart;
            // CeilToInt rounds up: with timerDuration 30 and 12.3 elapsed, 17.7 becomes 18; the
            // value reaches 0 only once elapsed reaches 30, and then GoNext runs.
            int remainingSeconds = Mathf.CeilToInt(timerDuration - elapsedTime);
            if (remainingSeconds != m_remaining)
            {
                m_remaining = remainingSeconds;
                UpdateTimerLabel();
            }
            if (m_remaining <= 0)
            {
                HideTutorialDescription();
                GoNext();
                return;
            }
        }

        // A received invitation quits on every step it stays set, whatever allowSkip and allowQuit
        // say.
        if (Matching.receivedInvitation == true) // Someone has pushed a challenge
        {
            Quit();
        }
        else if (allowSkip || allowQuit)
        {
            // Controllers are polled in list order and the first one that acts ends the step, so
            // one press triggers one action; for a single controller, skip is checked before quit.
            for (int i = 0; i < Game.Input.controllers.Count; ++i)
            {
                Game.Input input = Game.Input.controllers[i];

                if (allowSkip)
                {
                    if (
                        input.CheckGUISubmit() ||
                        (inPause && input.CheckPause()))
                    {
                        input.block = true;
                        HideTutorialDescription();
                        GoNext();
                        return;
                    }
                }

                if (allowQuit && input.CheckQuit())
                {
                    HideTutorialDescription();
                    Quit();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Sets up a skip-only screen whose skip ends through Global._.Quit instead of a caller's
    /// callback, and shows the regular score, never penalties.
    /// </summary>
    public void ShowDisconnection(string info)
    {
        UnityEngine.Debug.Log("ShowDisconnection called with info " + info);

        if (m_canvas == null || m_group == null)
        {
            return;
        }

        m_canvas.gameObject.SetActive(true);

        m_group.alpha = 1f;
        mainLabel.key = "Disconnected";
        mainLabel.textComponent.color = Color.red;
        timerLabel.textComponent.enabled = false;

        allowSkip = true;
        allowQuit = false;

        homeTeamName.key = DataManager.homeTeamData.ID.ToString();
        awayTeamName.key = DataManager.awayTeamData.ID.ToString();
        homeScore.text = Referee._.scoreHome.ToString();
        awayScore.text = Referee._.scoreAway.ToString();

        skipButton.SetActive(allowSkip);
        quitButton.SetActive(allowQuit);

        // With empty or null info the info area keeps whatever state it already had.
        if (!string.IsNullOrEmpty(info))
        {
            infoArea.SetActive(true);
            infoLabel.key = info;
            infoLabel.textComponent.color = Color.white;
        }
        ShowRefereeName(false);
        goNext = Global._.Quit;
    }

    private void ClearInfoMessage()
    {
        infoArea.SetActive(false);
    }

    /// <summary>
    /// Called only for netplay screens, each of which allows quit.
    /// </summary>
    private void SetNetplayQuitMessage()
    {
        infoLabel.key = "NetPlayQuitDisclaimer";
        infoLabel.textComponent.color = Color.red;
        infoArea.SetActive(true);
    }

    /// <summary>
    /// Returns without showing anything unless Start found a canvas. The callback replaces any
    /// earlier one, and the info area and tutorial text are cleared before the type-specific setup.
    /// </summary>
    public void Show(MessageScreenTypes type, System.Action exitCallback)
    {
        UnityEngine.Debug.Log("Show called with type " + type);

        if (m_canvas == null || m_group == null)
        {
            return;
        }
        m_canvas.gameObject.SetActive(true);

        m_group.alpha = 1f;

        goNext = exitCallback;

        ClearInfoMessage();

        tutorialArea.SetActive(false);

        homeTeamName.key = DataManager.homeTeamData.ID.ToString();
        awayTeamName.key = DataManager.awayTeamData.ID.ToString();
        // In a shootout-only configuration the main score shows penalties instead of goals, and
        // the separate shoot-out area is then hidden below.
        homeScore.text = Configuration.penaltyShootOut ? Referee._.penaltiesHome.ToString() : Referee._.scoreHome.ToString();
        awayScore.text = Configuration.penaltyShootOut ? Referee._.penaltiesAway.ToString() : Referee._.scoreAway.ToString();

        switch (type)
        {
            // Pause screens have no countdown and let the pause input resume as well as submit.
            case MessageScreenTypes.pause:
                mainLabel.key = "GamePaused";
                m_timerStart = -1f;
                timerLabel.textComponent.enabled = false;
                allowSkip = true;
                allowQuit = true;
                inPause = true;
                break;
            // Break screens start the countdown from now; in netplay skip is disabled, so the
            // screen leaves only by countdown or quit, and the disclaimer is shown. The extra-time
            // and shootout cases below follow the same pattern.
            case MessageScreenTypes.halfTime:
                mainLabel.key = "HalfTime";
                timerLabel.textComponent.enabled = true;
                m_timerFormat = "ResumingMatchIn";
                m_timerStart = Platform.gameTime;
                UpdateTimerLabel();
                if (Configuration.netPlay)
                {
                    allowSkip = false;
                    allowQuit = true;
                    SetNetplayQuitMessage();
                }
                else
                {
                    allowSkip = true;
                    allowQuit = true;
                }
                inPause = false;
                break;
            // Full time neither counts down nor allows skip, so within StepUpdate only quit or an
            // invitation leaves this screen.
            case MessageScreenTypes.fullTime:
                mainLabel.key = "FullTime";
                m_timerStart = -1f;
                timerLabel.textComponent.enabled = false;
                allowSkip = false;
                allowQuit = true;
                inPause = false;
                break;
            case MessageScreenTypes.extraTimeStart:
                mainLabel.key = "ExtraTime";
                timerLabel.textComponent.enabled = true;
                m_timerFormat = "ResumingMatchIn";
                m_timerStart = Platform.gameTime;
                UpdateTimerLabel();
                if (Configuration.netPlay)
                {
                    allowSkip = false;
                    allowQuit = true;
                    SetNetplayQuitMessage();
                }
                else
                {
                    allowSkip = true;
                    allowQuit = true;
                }
                inPause = false;
                break;
            case MessageScreenTypes.extraTimeHalfTime:
                mainLabel.key = "ExtraHalfTime";
                timerLabel.textComponent.enabled = true;
                m_timerFormat = "ResumingMatchIn";
                m_timerStart = Platform.gameTime;
                UpdateTimerLabel();
                if (Configuration.netPlay)
                {
                    allowSkip = false;
                    allowQuit = true;
                    SetNetplayQuitMessage();
                }
                else
                {
                    allowSkip = true;
                    allowQuit = true;
                }
                inPause = false;
                break;
            case MessageScreenTypes.netplayPause:
                mainLabel.key = "MatchInProgress";
                m_timerStart = -1f;
                timerLabel.textComponent.enabled = false;
                allowSkip = true;
                allowQuit = true;
                inPause = true;
                SetNetplayQuitMessage();
                break;
            case MessageScreenTypes.shootOut:
                mainLabel.key = "PenShootout";
                timerLabel.textComponent.enabled = true;
                m_timerFormat = "ResumingMatchIn";
                m_timerStart = Platform.gameTime;
                UpdateTimerLabel();
                if (Configuration.netPlay)
                {
                    allowSkip = false;
                    allowQuit = true;
                    SetNetplayQuitMessage();
                }
                else
                {
                    allowSkip = true;
                    allowQuit = true;
                }
                inPause = false;
                break;
            // Tutorial screens blank the team, score and main texts set above, set
            // disablePauseScreen and pause the game; GoNext later clears the flag and unpauses.
            case MessageScreenTypes.tutorial:
                Pause.disablePauseScreen = true;
                homeTeamName.text = string.Empty;
                awayTeamName.text = string.Empty;
                homeScore.text = string.Empty;
                awayScore.text = string.Empty;
                mainLabel.key = string.Empty;
                m_timerStart = -1f;
                timerLabel.textComponent.enabled = false;
                allowSkip = true;
                allowQuit = true;
                inPause = true;
                ShowTutorialDescription();
                Pause.SetPause(true);
                break;
            // Same setup as the tutorial case, but the text reports the result of the last
            // attempt.
            case MessageScreenTypes.tutorialResult:
                Pause.disablePauseScreen = true;
                homeTeamName.text = string.Empty;
                awayTeamName.text = string.Empty;
                homeScore.text = string.Empty;
                awayScore.text = string.Empty;
                mainLabel.key = string.Empty;
                m_timerStart = -1f;
                timerLabel.textComponent.enabled = false;
                allowSkip = true;
                allowQuit = true;
                inPause = true;
                ShowTutorialResult();
                Pause.SetPause(true);
                break;
        }

        skipButton.SetActive(allowSkip);
        quitButton.SetActive(allowQuit);

        // The extra shoot-out scores appear only while the referee is in a shootout within a
        // normal match, since a shootout-only configuration already shows penalties as the main
        // score.
        shootOutArea.gameObject.SetActive(Referee._.penaltyShootout && !Configuration.penaltyShootOut);
        // activeInHierarchy is also false when a parent is inactive, and then the shoot-out scores
        // are not refreshed.
        if (shootOutArea.gameObject.activeInHierarchy)
        {
            homeShootoutScore.text = Referee._.penaltiesHome.ToString();
            awayShootoutScore.text = Referee._.penaltiesAway.ToString();
        }


        // The referee name is hidden on both tutorial screens and shown for every other type.
        ShowRefereeName(!(type == MessageScreenTypes.tutorial || type == MessageScreenTypes.tutorialResult));
    }

    private void ShowTutorialDescription()
    {
        string text;
        if (TutorialManager._ != null)
        {
            // The tutorial returned here is used without a null check, so Configuration.exerciseID
            // must match a tutorial.
            Tutorial tut = TutorialManager._.GetTutorial(Configuration.exerciseID);
            // Name, description and exercise text, separated by blank lines.
            text = LocalizationManager._.GetLocalizedText(tut.nameKey) + "\n\n"
                + LocalizationManager._.GetLocalizedText(tut.descKey) + "\n\n"
                + LocalizationManager._.GetLocalizedText(tut.exerciseKey);
        }
        else
        {
            text = "TEXT NOT AVAILABLE";
        }

        tutorialArea.SetActive(true);
        tutorialDescription.text = text;
    }

    private void ShowTutorialResult()
    {
        string text;
        if (TutorialManager._ != null)
        {
            Tutorial tut = TutorialManager._.GetTutorial(Configuration.exerciseID);
            // The score line appears only when the tutorial has a positive completion score.
            if (tut.completionScore > 0)
            {
                text = LocalizationManager._.GetLocalizedText(tut.nameKey) + "\n\n"
                    + LocalizationManager._.GetLocalizedFormatedText("TutorialResultScore", tut.lastScore, tut.completionScore) + "\n\n";
            }
            else
            {
                text = string.Empty;
            }

            // With a completion score the attempt succeeds at or above it (completion 3: last 3
            // succeeds, last 2 tries again); with completion 0 any positive last score succeeds; a
            // negative completion score always gives try again.
            if ((tut.completionScore > 0 && tut.lastScore >= tut.completionScore)
                || (tut.completionScore == 0 && tut.lastScore > 0))
            {
                text += LocalizationManager._.GetLocalizedText("TutorialResultSuccess");
            }
            else
            {
                text += LocalizationManager._.GetLocalizedText("TutorialResultTryAgain");
            }
            text += "\n\n" + LocalizationManager._.GetLocalizedText("TutorialResultContinue");
        }
        else
        {
            text = "TEXT NOT AVAILABLE";
        }

        tutorialArea.SetActive(true);
        tutorialDescription.text = text;
    }

    private void HideTutorialDescription()
    {
        tutorialArea.SetActive(false);
    }

    /// <summary>
    /// Uses m_group and m_canvas without checks, so Start must have found a canvas first; clearing
    /// goNext means a later GoNext runs no callback.
    /// </summary>
    public void Hide()
    {
        m_timerStart = -1f;
        m_group.alpha = 0f;
        goNext = null;
        m_canvas.gameObject.SetActive(false);
    }

    void UpdateTimerLabel()
    {
        if (timerLabel != null)
        {
            timerLabel.Format(m_timerFormat, m_remaining);
        }
    }

    /// <summary>
    /// Stops the countdown first so StepUpdate cannot trigger it again, runs the callback, then for
    /// tutorial screens clears disablePauseScreen and unpauses.
    /// </summary>
    void GoNext()
    {
        m_timerStart = -1f;
        if (goNext != null)
        {
            goNext();
        }

        if (Pause.disablePauseScreen)
        {

            Pause.disablePauseScreen = false;
            Pause.SetPause(false);
        }
    }

    /// <summary>
    /// In netplay with an opponent found, the status becomes QUIT_GAME and the ranking update runs
    /// before the match is interrupted; otherwise only the interruption happens.
    /// </summary>
    public void Quit()
    {
        if (Pause.disablePauseScreen)
        {
            Pause.disablePauseScreen = false;
        }

        m_timerStart = -1f;

        if (Configuration.netPlay && RankManager.netplayStatus == RankManager.NetplayStatus.OPPONENT_FOUND)
        {
            RankManager.netplayStatus = RankManager.NetplayStatus.QUIT_GAME;
            Referee._.EndOfMatchRankingUpdate();
        }

        Referee._.InterruptMatch();
    }

    /// <summary>
    /// Writes id, then rank and friendly in brackets: id P1, rank 12 and friendly "*" give "P1
    /// (12*)". Does nothing if the target label is unassigned.
    /// </summary>
    public void SetNetplayer(bool home, string id, int rank, string friendly)
    {
        if ((home && netPlayerHome == null) || (!home && netPlayerAway == null))
        {
            return;
        }

        Text dest = home ? netPlayerHome : netPlayerAway;
        dest.text = string.Format("{0} ({1}{2})", id, rank.ToString(), friendly);
    }

    private void ShowRefereeName(bool status)
    {
        refereeArea.SetActive(status);
        // The name is updated only when the area is shown and a referee is set; otherwise the
        // label keeps its previous text.
        if (status && Referee._ != null && Referee._.currentReferee != null)
        {
            refereeNameLabel.text = Referee._.currentReferee.name;
        }
    }
}
