/*
 * Drives one room entry in the menu list. Each frame it shows either start or join buttons, by its
 * item type, and writes the player count. The start button turns active when the local room is
 * full, and the join button turns red when it is. The flags let start and join reach the online
 * manager once each.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomItemController : MonoBehaviour
{
    public ItemInfo MyItemInfo;

    [SerializeField]
    private GameObject BtnStart;
    [SerializeField]
    private GameObject BtnStartRed;
    [SerializeField]
    private GameObject BtnJoin;
    [SerializeField]
    private GameObject BtnJoinRed;

    private bool IsGameStarted = false;
    private bool IsGameJoined = false;

    private OnlineManager OM;

    void Start()
    {
        // Needs an OnlineManager-tagged object in the scene when this item starts.
        OM = GameObject.FindGameObjectWithTag("OnlineManager").GetComponent<OnlineManager>();
    }

    void Update()
    {
        EvalPlayersInRoom();
        SetPlayersInRoom();
    }

    public void StartGame()
    {
        if (!IsGameStarted)
        {
            OM.StartGame();
            IsGameStarted = true;
        }
    }

    public void JoinGame()
    {
        if (!IsGameJoined)
        {
            if(MyItemInfo != null)
            {
                OM.JoinGame(MyItemInfo.Name);
                IsGameJoined = true;
            }
        }
    }

    private void SetPlayersInRoom()
    {
        // Needs MyItemInfo set and a Text on the second child; the count is that of the room the
        // local client is in.
        transform.GetChild(1).GetComponent<Text>().text = string.Format("{0} / {1}", OM.GetPlayersInActualRoom(), MyItemInfo.MaxPlayers);
    }

    private void EvalPlayersInRoom()
    {
        //Evaluate if is a Create Room
        if (MyItemInfo != null)
        {
            if (MyItemInfo.TypeItem == TypeItemInfo.CREATE)
            {
                BtnJoin.SetActive(false);
                BtnJoinRed.SetActive(false);

                // With 6 max players, only a count of 6 shows the active start button; otherwise
                // the red one shows.
                if (OM.GetPlayersInActualRoom() == MyItemInfo.MaxPlayers)
                {
                    BtnStart.SetActive(true);
                    BtnStartRed.SetActive(false);
                }
                else
                {
                    BtnStart.SetActive(false);
                    BtnStartRed.SetActive(true);
                }
            }
            else if (MyItemInfo.TypeItem == TypeItemInfo.JOIN)
            {
                BtnStart.SetActive(false);
                BtnStartRed.SetActive(false);

                // A full room hides the join button and shows the red one instead.
                if (OM.GetPlayersInActualRoom() == MyItemInfo.MaxPlayers)
                {
                    BtnJoin.SetActive(false);
                    BtnJoinRed.SetActive(true);
                }
                else
                {
                    BtnJoin.SetActive(true);
                    BtnJoinRed.SetActive(false);
                }
            }
        }
    }
}

public enum TypeItemInfo
{
    JOIN,
    CREATE,
}
