/*
 * Runs one match. Online, it spawns this client's car through Photon, creates the ball on the
 * master client, and polls until the room holds as many Car-tagged objects as its player limit
 * before playing a countdown; offline, the countdown starts at once. Once IsGameStarted is set,
 * Update drives the match clock, and goal triggers call the scoring and reset methods. Online
 * points travel as RPCs, so every client applies them. When the clock reaches zero, IsGameOver
 * freezes clock and scoring, the result for the local team is shown, and 15 seconds later the
 * scene returns to the main menu.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviourPunCallbacks
{
    public GameObject PlayerCar;
    public GameObject Ball;

    /// <summary>
    /// Spawn pose used by ResetPlayerPosition to put PlayerCar back, with the rotation given as
    /// Euler angles.
    /// </summary>
    private Vector3 InitialPosition = new Vector3(0f, 1.087f, -4.63f);
    private Vector3 InitialRotation = new Vector3(0f, 0f, 0f);

    public int TeamAPoints;
    public int TeamBPoints;

    public Text TextTeamAPoints;
    public Text TextTeamBPoints;

    public Text TextGameTime;

    public Text TextGameTimeShadow;

    /// <summary>
    /// Seconds taken off the clock in the last frame: deltaTime scaled by ScaleTime.
    /// </summary>
    public float TimeFrameWithTimeScale;

    /// <summary>
    /// Remaining match time; Start sets it to GameTime and UpdateTime counts it down.
    /// </summary>
    public float TimeInSeconds;

    /// <summary>
    /// Whole minutes and seconds last shown on the clock; UpdateTime ends the match when both are
    /// zero.
    /// </summary>
    private int minutes;
    private int seconds;

    /// <summary>
    /// Match length in seconds; 300 gives a 05:00 clock.
    /// </summary>
    public float GameTime = 300f;

    /// <summary>
    /// Lets the UpDown axis act once per press: cleared when the axis leaves zero, set again when
    /// it returns to zero.
    /// </summary>
    private bool inputEnabled = true;

    private Vector3 InitialBallPosition = new Vector3(0f, 2f, 0f);

    /// <summary>
    /// Multiplier on real time for the clock; 2 would run the match clock twice as fast.
    /// </summary>
    public float ScaleTime = 1f;

    public bool IsGameOver = false;

    public GameObject Results;
    public Text TextResults;

    public GameObject Timer;
    public Text TextTimer;

    /// <summary>
    /// Starting value of the countdown, shown and lowered once per second by StartGame.
    /// </summary>
    public int TimerValue = 3;

    public bool IsOnlineGame = true;

    [Header("BALL")]
    public GameObject BallPrefab;

    [Header("CARS")]

    public GameObject Car1;
    public GameObject Car2;
    public GameObject Car3;
    public GameObject Car4;
    public GameObject Car5;
    public GameObject Car6;

    private Vector3 oriPosCar1;
    private Vector3 oriPosCar2;
    private Vector3 oriPosCar3;
    private Vector3 oriPosCar4;
    private Vector3 oriPosCar5;
    private Vector3 oriPosCar6;

    private Vector3 oriRotCar1;
    private Vector3 oriRotCar2;
    private Vector3 oriRotCar3;
    private Vector3 oriRotCar4;
    private Vector3 oriRotCar5;
    private Vector3 oriRotCar6;

    public bool IsGameStarted = false;

    [SerializeField]
    private ParticleSystem ExplosionBlue;
    [SerializeField]
    private ParticleSystem SparksBlue;
    [SerializeField]
    private ParticleSystem TrailBlue;

    [SerializeField]
    private ParticleSystem ExplosionRed;
    [SerializeField]
    private ParticleSystem SparksRed;
    [SerializeField]
    private ParticleSystem TrailRed;

    [SerializeField]
    private AudioSource Vuvuzelas;
    [SerializeField]
    private AudioSource RefereeWisthle;

    public GameObject CarPrefab;
    public GameObject CarPrefabBlue;

    /// <summary>
    /// Spawn points by car slot, with Car1 to Car6 using entries 0 to 5; InstantiatePlayersCar
    /// gives yellow cars the lower slots and blue cars slots from 3 on.
    /// </summary>
    [SerializeField]
    private Vector3[] CarsPositions;

    /// <summary>
    /// Euler angles per car slot, applied together with CarsPositions when cars are reset after a
    /// goal.
    /// </summary>
    [SerializeField]
    private Vector3[] CarsRotations;

    /// <summary>
    /// Set once this client's car exists; until then InstantiatePlayersCar reschedules itself every
    /// second.
    /// </summary>
    private bool IsCarCreated = false;

    /// <summary>
    /// The local client's team, which ShowWinners uses to choose between WIN and LOSE; it is
    /// assigned in the non-master branch of InstantiatePlayersCar.
    /// </summary>
    private Team MyTeam;

    private void Awake()
    {
        // Seeds the clock fields from GameTime so UpdateTime does not see 00:00 on its first tick
        // and end the match at once; 300 gives 5 and 0.
        minutes = (int)GameTime / 60;
        seconds = (int)GameTime % 60;

        // The goal effects stay stopped until a goal plays them.
        ExplosionBlue.Stop();
        SparksBlue.Stop();
        TrailBlue.Stop();

        ExplosionRed.Stop();
        SparksRed.Stop();
        TrailRed.Stop();
    }

    void Start()
    {
        TimeInSeconds = GameTime;

        // The Text components are taken from the Results and Timer objects here, replacing
        // whatever the Inspector held.
        TextResults = Results.GetComponent<Text>();
        TextTimer = Timer.GetComponent<Text>();

        // Online order: spawn the car, start polling for a full room, then get the ball. Offline,
        // the countdown starts immediately and the ball is taken from the scene.
        if (IsOnlineGame)
        {
            InstantiatePlayersCar();
            EvalIfCanStartGame();
            CreateBall();
        }
        else
        {
            StartCoroutine(StartGame());
            Ball = GameObject.FindGameObjectWithTag("Ball");
        }
    }

    void Update()
    {
        UpdateTime();
    }

    private void CreateBall()
    {
        // Only the master client creates the networked ball at (0, 0.25, 0); other clients take
        // whatever object tagged Ball exists at this moment.
        if (PhotonNetwork.IsMasterClient)
        {
            Ball = PhotonNetwork.Instantiate(BallPrefab.name, new Vector3(0f, 0.25f, 0f), Quaternion.identity, 0);
        }
        else
        {
            Ball = GameObject.FindGameObjectWithTag("Ball");
        }
    }

    private void SetCarsPositionsAndRotations()
    {
        oriPosCar1 = CarsPositions[0];
        oriPosCar2 = CarsPositions[1];
        oriPosCar3 = CarsPositions[2];
        oriPosCar4 = CarsPositions[3];
        oriPosCar5 = CarsPositions[4];
        oriPosCar6 = CarsPositions[5];

        oriRotCar1 = CarsPositions[0];
        oriRotCar2 = CarsPositions[1];
        oriRotCar3 = CarsPositions[2];
        oriRotCar4 = CarsPositions[3];
        oriRotCar5 = CarsPositions[4];
        oriRotCar6 = CarsPositions[5];
    }

    /// <summary>
    /// Waits the given seconds and then runs the start check again, forming a polling loop with
    /// EvalIfCanStartGame.
    /// </summary>
    private IEnumerator EvalAgain(float time)
    {
        yield return new WaitForSeconds(time);
        EvalIfCanStartGame();
    }

    /// <summary>
    /// Starts the countdown once the number of Car-tagged objects equals the room's MaxPlayers;
    /// otherwise, or with no room yet, it checks again in 5 seconds. In a 4-player room with 3 cars
    /// present it waits, and at 4 it calls StartGame.
    /// </summary>
    private void EvalIfCanStartGame()
    {
        if (PhotonNetwork.CurrentRoom != null)
        {
            if (!IsGameStarted && GameObject.FindGameObjectsWithTag("Car").Length == PhotonNetwork.CurrentRoom.MaxPlayers)
            {
                StartCoroutine(StartGame());
            }
            else
            {
                StartCoroutine(EvalAgain(5f));
            }
        }
        else
        {
            StartCoroutine(EvalAgain(5f));
        }
    }

    /// <summary>
    /// The master client always takes slot 0 as yellow. Any other client needs at least one car
    /// already present and a count no higher than MaxPlayers; otherwise it retries after a second.
    /// </summary>
    private void InstantiatePlayersCar()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            var go = PhotonNetwork.Instantiate(CarPrefab.name, CarsPositions[0], Quaternion.identity, 0);
            Car1 = go;
            IsCarCreated = true;
            go.GetComponent<CarController>().MyTeam = Team.YELLOW;
        }
        else if (PhotonNetwork.CurrentRoom != null)
        {
            var count = GameObject.FindGameObjectsWithTag("Car").Length;
            if (count > 0 && count <= PhotonNetwork.CurrentRoom.MaxPlayers)
            {
                var pos = 0;
                // A full room puts the new car on the last index, MaxPlayers minus 1, instead of
                // one past the end.
                if (count == PhotonNetwork.CurrentRoom.MaxPlayers)
                {
                    pos = (PhotonNetwork.CurrentRoom.MaxPlayers - 1);
                }
                else 
                {
                    // The new car takes the slot after the cars already there (0 to 5).
                    pos = count;
                }

                GameObject go = new GameObject();

                // Once at least half the room already has cars, the new car joins blue in the slots
                // from 3 on and is turned 180 degrees about Y to face the other way; with MaxPlayers
                // 4 that happens from the third car on.
                if (count >= (PhotonNetwork.CurrentRoom.MaxPlayers / 2))
                {
                    // Shifts the index into the blue range starting at 3. With MaxPlayers 4, count
                    // 2 gives 3 + 2 - 2 = 3 (Car4); count 3 gives 4 (Car5); a full count of 4 uses
                    // pos 3 and also lands on 4.
                    pos = 3 + pos - PhotonNetwork.CurrentRoom.MaxPlayers / 2;
                    go = PhotonNetwork.Instantiate(CarPrefabBlue.name, CarsPositions[pos], Quaternion.identity, 0);
                    go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, 180, go.transform.eulerAngles.z);
                    go.GetComponent<CarController>().MyTeam = Team.BLUE;
                    MyTeam = Team.BLUE;
                }
                else if (count < (PhotonNetwork.CurrentRoom.MaxPlayers / 2))
                {
                    go = PhotonNetwork.Instantiate(CarPrefab.name, CarsPositions[pos], Quaternion.identity, 0);
                    go.GetComponent<CarController>().MyTeam = Team.YELLOW;
                    MyTeam = Team.YELLOW;
                }

                // Records the car in the Car field matching its spawn slot; pos is at least 1 here
                // because count is at least 1, and the default case covers indexes without a
                // field.
                switch (pos)
                {
                    case 1:
                        Car2 = go;
                        break;
                    case 2:
                        Car3 = go;
                        break;
                    case 3:
                        Car4 = go;
                        break;
                    case 4:
                        Car5 = go;
                        break;
                    case 5:
                        Car6 = go;
                        break;
                    default:
                        break;
                }

                IsCarCreated = true;
            }
        }

        if (!IsCarCreated)
        {
            // Invoke by method name retries in one second until a car is made, for example while
            // the master's car has not yet appeared on this client.
            Invoke("InstantiatePlayersCar", 1f);
        }
    }

    /// <summary>
    /// Shows TimerValue and lowers it once a second for three steps (3, 2, 1, 0). Half a second
    /// later it hides the timer, opens the clock and blows the whistle, about 3.5 seconds in all.
    /// </summary>
    private IEnumerator StartGame()
    {

        TextTimer.text = TimerValue.ToString();

        yield return new WaitForSeconds(1);

        TimerValue--;
        TextTimer.text = TimerValue.ToString();

        yield return new WaitForSeconds(1);

        TimerValue--;
        TextTimer.text = TimerValue.ToString();

        yield return new WaitForSeconds(1);

        TimerValue--;
        TextTimer.text = TimerValue.ToString();

        IsGameOver = false;

        yield return new WaitForSeconds(0.5f);

        Timer.SetActive(false);

        IsGameStarted = true;
        RefereeWisthle.Play();
    }

    /// <summary>
    /// Fifteen seconds after the result, disconnects through the object tagged OnlineManager and
    /// loads MainMenu.
    /// </summary>
    private IEnumerator RestartGame()
    {
        yield return new WaitForSeconds(15);
        GameObject.FindGameObjectWithTag("OnlineManager").GetComponent<OnlineManager>().DisconnectMaster();
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// The clock runs only once the countdown has started the game. Once it reaches 00:00, this ends
    /// the match a single time; IsGameOver then stops both the clock and further scoring.
    /// </summary>
    void UpdateTime()
    {
        if (IsGameOver || !IsGameStarted)
            return;

        // The check uses the values last shown: with 0.4 s left the clock reads 00:00, and the
        // next frame ends the match rather than counting below zero.
        if (minutes == 0 && seconds == 0)
        {
            IsGameOver = true;
            ShowWinners();
            StartCoroutine(WhistleEnd());
        }
        else
        {
            TimeFrameWithTimeScale = Time.deltaTime * ScaleTime;
            TimeInSeconds -= TimeFrameWithTimeScale;
            ActualizarReloj(TimeInSeconds);
        }
    }

    /// <summary>
    /// Two whistle blows, half a second apart, mark the end.
    /// </summary>
    private IEnumerator WhistleEnd()
    {
        RefereeWisthle.Play();

        yield return new WaitForSeconds(0.5f);

        RefereeWisthle.Play();
    }

    /// <summary>
    /// Clamps negative time to zero and splits it into whole minutes and seconds, truncating: 125.7
    /// becomes 125, then 2 and 5, shown as "02:05" on both the clock and its shadow text.
    /// </summary>
    public void ActualizarReloj(float timeInSeconds)
    {
        minutes = 0;
        seconds = 0;

        if (timeInSeconds < 0)
        {
            timeInSeconds = 0;
        }

        minutes = (int)timeInSeconds / 60;
        seconds = (int)timeInSeconds % 60;

        string min_seg = minutes.ToString("00") + ":" + seconds.ToString("00");

        TextGameTime.text = min_seg;
        TextGameTimeShadow.text = min_seg;
    }

    private void ShowWinners()
    {
        Results.SetActive(true);

        // The outcome is read from the local team's side: team A ahead means yellow wins and team
        // B ahead means blue wins, with the text in the local team's color. A MyTeam other than
        // BLUE or YELLOW leaves the text unset.
        if (TeamAPoints > TeamBPoints)
        {
            switch (MyTeam)
            {
                case Team.BLUE:
                    // Color32 takes channel values from 0 to 255.
                    SetLoserText(new Color32(0, 2, 255, 255));
                    break;
                case Team.YELLOW:
                    SetWinnerText(new Color32(255, 185, 0, 255));
                    break;
                default:
                    break;
            }
        }
        else if (TeamAPoints < TeamBPoints)
        {
            switch (MyTeam)
            {
                case Team.BLUE:
                    SetWinnerText(new Color32(0, 2, 255, 255));
                    break;
                case Team.YELLOW:
                    SetLoserText(new Color32(255, 185, 0, 255));
                    break;
                default:
                    break;
            }
        }
        else
        {
            TextResults.color = Color.white;
            TextResults.text = "DRAW";
        }

        StartCoroutine(RestartGame());
    }

    private void SetWinnerText(Color color)
    {
        TextResults.text = "WIN";
        TextResults.color = color;
    }

    private void SetLoserText(Color color)
    {
        TextResults.text = "LOSE";
        TextResults.color = color;
    }

    /// <summary>
    /// Puts PlayerCar back at InitialPosition, level and stopped, when R is pressed or the UpDown
    /// axis goes positive; the axis path fires once per press through inputEnabled.
    /// </summary>
    void ResetPlayerPosition()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            PlayerCar.transform.position = InitialPosition;
            PlayerCar.transform.eulerAngles = InitialRotation;
            PlayerCar.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }

        if (Input.GetAxisRaw("UpDown") != 0)
        {
            if (!inputEnabled)
                return;

            inputEnabled = false;

            if (Input.GetAxisRaw("UpDown") > 0)
            {
                PlayerCar.transform.position = InitialPosition;
                PlayerCar.transform.eulerAngles = InitialRotation;
                PlayerCar.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
        }
        else
        {
            inputEnabled = true;
        }
    }

    /// <summary>
    /// Scores for team A unless the match is over. Online, only the client owning this photonView
    /// sends the RPC, and RpcTarget.All runs it on every client including the sender, so each
    /// applies the point once; offline, the point is applied here.
    /// </summary>
    public void AddPointToTeamA(int points)
    {
        if (IsGameOver)
            return;

        if (IsOnlineGame)
        {
            if (photonView.IsMine)
            {
                photonView.RPC("AddPointARemote", RpcTarget.All, 1);
            }
        }
        else 
        {
            AddPointToA(points);
            AEOnPointToA();
        }
    }

    /// <summary>
    /// Same flow as AddPointToTeamA, ending in AddPointBRemote for team B.
    /// </summary>
    public void AddPointToTeamB(int points)
    {
        if (IsGameOver)
            return;

        if (IsOnlineGame)
        {
            if (photonView.IsMine)
            {
                photonView.RPC("AddPointBRemote", RpcTarget.All, 1);
            }
        }
        else
        {
            AddPointToB(points);
            AEOnPointToB();
        }
    }

    /// <summary>
    /// RPC receiver; it repeats the game-over check, so a point arriving after the clock ran out on
    /// this client is dropped.
    /// </summary>
    [PunRPC]
    public void AddPointARemote(int points)
    {
        if (IsGameOver)
            return;

        AddPointToA(points);
        AEOnPointToA();
    }

    [PunRPC]
    public void AddPointBRemote(int points)
    {
        if (IsGameOver)
            return;

        AddPointToB(points);
        AEOnPointToB();
    }

    private void AddPointToA(int points)
    {
        TeamAPoints += points;
        TextTeamAPoints.text = TeamAPoints.ToString();
    }

    private void AddPointToB(int points)
    {
        TeamBPoints += points;
        TextTeamBPoints.text = TeamBPoints.ToString();
    }

    /// <summary>
    /// A point for team A plays the blue set of effects, and a point for team B plays the red set;
    /// both sound the horns.
    /// </summary>
    private void AEOnPointToA()
    {
        ExplosionBlue.Play();
        SparksBlue.Play();
        TrailBlue.Play();
        Vuvuzelas.Play();
    }

    private void AEOnPointToB()
    {
        ExplosionRed.Play();
        SparksRed.Play();
        TrailRed.Play();
        Vuvuzelas.Play();
    }

    /// <summary>
    /// Online, only the photonView owner moves the ball, to (0, 2, 0) with zero velocity; offline,
    /// the ball is always moved.
    /// </summary>
    public void ResetBallPosition()
    {
        if (IsOnlineGame)
        {
            if (photonView.IsMine)
            {
                Ball.transform.position = InitialBallPosition;
                Ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
        }
        else
        {
            Ball.transform.position = InitialBallPosition;
            Ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Moves each assigned car back to its slot's position and rotation, skipping null slots. Apart
    /// from Inspector values, InstantiatePlayersCar fills only this client's own car field.
    /// </summary>
    public void ResetCarsPosition()
    {
        if (Car1 != null)
        {
            Car1.transform.position = CarsPositions[0];
            Car1.transform.eulerAngles = CarsRotations[0];
        }

        if (Car2 != null)
        {
            Car2.transform.position = CarsPositions[1];
            Car2.transform.eulerAngles = CarsRotations[1];
        }

        if (Car3 != null)
        {
            Car3.transform.position = CarsPositions[2];
            Car3.transform.eulerAngles = CarsRotations[2];
        }

        if (Car4 != null)
        {
            Car4.transform.position = CarsPositions[3];
            Car4.transform.eulerAngles = CarsRotations[3];
        }

        if (Car5 != null)
        {
            Car5.transform.position = CarsPositions[4];
            Car5.transform.eulerAngles = CarsRotations[4];
        }

        if (Car6 != null)
        {
            Car6.transform.position = CarsPositions[5];
            Car6.transform.eulerAngles = CarsRotations[5];
        }
    }
}
