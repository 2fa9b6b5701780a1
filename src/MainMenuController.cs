/*
 * Drives the main menu. The arcade button loads the Main scene, and the online path switches
 * between panels for creating and joining rooms. AddItemListRooms collects room records,
 * ShowListRooms turns each into a clickable row, and CleanListRooms clears both the records and
 * the rows. IsGameStarted guards against starting a second scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Photon.Pun;
using System;

public class MainMenuController : MonoBehaviour
{
    public GameObject UIGames;
    public GameObject UIMainMenu;

    public GameObject UICreateGame;
    public GameObject UIInputRoomName;
    public GameObject UIBtnCreateRoom;
    public Button BtnCreateRoom;
    public Button BtnJoinRoom;

    public GameObject UIJoinGame;

    public GameObject UIPanelRoomCreated;
    public GameObject UIPanelRoomJoined;

    private Transform RoomItems;
    private Transform RoomItemsJoined;

    public GameObject RoomItem;

    /// <summary>
    /// Room records gathered by AddItemListRooms, and the row objects ShowListRooms built from
    /// them.
    /// </summary>
    public List<ItemInfo> RoomItemInfoList;
    public List<GameObject> RoomItemList;

    public Text InputRoomName;

    public Text OnlineStatus;

    // Start is called before the first frame update
    void Start()
    {
        // Rows for created rooms go under UIPanelRoomCreated, and rows for joinable rooms go under
        // UIPanelRoomJoined.
        RoomItemInfoList = new List<ItemInfo>();
        RoomItems = UIPanelRoomCreated.transform;
        RoomItemsJoined = UIPanelRoomJoined.transform;
    }

    /// <summary>
    /// Disconnects through the object tagged OnlineManager and reloads MainMenu, but only before
    /// BtnArcadeAction has set IsGameStarted.
    /// </summary>
    public void BtnReloadScene()
    {
        if (!IsGameStarted)
        {
            GameObject.FindGameObjectWithTag("OnlineManager").GetComponent<OnlineManager>().DisconnectMaster();
            IsGameStarted = false;
            SceneManager.LoadScene("MainMenu");
        }
    }

    /// <summary>
    /// Set once the arcade scene load begins, so later clicks on the arcade or reload buttons do
    /// nothing.
    /// </summary>
    private bool IsGameStarted = false;

    public void BtnArcadeAction()
    {
        if (!IsGameStarted)
        {
            SceneManager.LoadSceneAsync("Main");
            IsGameStarted = true;
        }
    }

    public void BtnOnlineAction()
    {
        ShowUIGames();
        HideUIMainMenu();
    }

    public void BtnJoinGameAction()
    {
        ShowUIJoinGame();
        HideUICreateGame();
    }

    /// <summary>
    /// Shows the create panel with its room name field and button, and hides the join panel and the
    /// created-room list.
    /// </summary>
    public void BtnCreateGameAction()
    {
        ShowUICreateGame();
        HideUIJoinGame();
        ShowInputAndBtnCreateRoom();
        HideUIRoomCreated();
    }

    public void ShowInputAndBtnCreateRoom()
    {
        UIInputRoomName.SetActive(true);
        UIBtnCreateRoom.SetActive(true);
    }
    public void HideInputAndBtnCreateRoom()
    {
        UIInputRoomName.SetActive(false);
        UIBtnCreateRoom.SetActive(false);
    }

    public void ShowUIRoomCreated()
    {
        UIPanelRoomCreated.SetActive(true);
    }
    public void HideUIRoomCreated()
    {
        UIPanelRoomCreated.SetActive(false);
    }

    /// <summary>
    /// Adds a row for a newly created room. Byte.Parse turns the player limit into a byte and
    /// throws for values outside 0 to 255. Child 0 of the row shows the name and child 1 the count,
    /// for example "1 / 4".
    /// </summary>
    public void ShowRoomCreated(string roomName, int countPlayers, int maxCountPlayers)
    {
        var item = Instantiate(RoomItem, RoomItems);

        item.GetComponent<RoomItemController>().MyItemInfo = new ItemInfo()
        {
            TypeItem = TypeItemInfo.CREATE,
            Name = roomName,
            PlayerCount = countPlayers,
            MaxPlayers = Byte.Parse(maxCountPlayers.ToString())
        };

        item.transform.GetChild(0).GetComponent<Text>().text = roomName;
        item.transform.GetChild(1).GetComponent<Text>().text = string.Format("{0} / {1}", countPlayers, maxCountPlayers);
    }

    /// <summary>
    /// Makes one JOIN row per stored record under the joined panel and keeps each row in
    /// RoomItemList; calling it twice without CleanListRooms shows each room twice.
    /// </summary>
    public void ShowListRooms()
    {
        foreach (ItemInfo iteminfo in RoomItemInfoList)
        {
            var item = Instantiate(RoomItem, RoomItemsJoined);

            item.GetComponent<RoomItemController>().MyItemInfo = new ItemInfo()
            {
                TypeItem = TypeItemInfo.JOIN,
                Name = iteminfo.Name,
                PlayerCount = iteminfo.PlayerCount,
                MaxPlayers = iteminfo.MaxPlayers
            };

            item.transform.GetChild(0).GetComponent<Text>().text = iteminfo.Name;
            item.transform.GetChild(1).GetComponent<Text>().text = string.Format("{0} / {1}", iteminfo.PlayerCount, iteminfo.MaxPlayers);

            RoomItemList.Add(item);
        }
    }

    /// <summary>
    /// Clears the stored records and destroys the rows that ShowListRooms recorded in RoomItemList.
    /// </summary>
    public void CleanListRooms()
    {
        RoomItemInfoList.Clear();

        foreach (var item in RoomItemList)
        {
            Destroy(item);
        }
    }

    public void AddItemListRooms(ItemInfo itemInfo)
    {
        RoomItemInfoList.Add(itemInfo);
    }

    public void ShowUIGames()
    {
        UIGames.SetActive(true);
    }
    public void HideUIGames()
    {
        UIGames.SetActive(false);
    }


    public void ShowUIMainMenu()
    {
        UIMainMenu.SetActive(true);
    }
    public void HideUIMainMenu()
    {
        UIMainMenu.SetActive(false);
    }


    public void ShowUICreateGame()
    {
        UICreateGame.SetActive(true);
    }

    public void HideUICreateGame()
    {
        UICreateGame.SetActive(false);
    }


    public void ShowUIJoinGame()
    {
        UIJoinGame.SetActive(true);
    }

    public void HideUIJoinGame()
    {
        UIJoinGame.SetActive(false);
    }

    /// <summary>
    /// Turns the create and join buttons on or off together.
    /// </summary>
    public void ActivateBtnsCreateJoinRoom()
    {
        BtnCreateRoom.interactable = true;
        BtnJoinRoom.interactable = true;
    }

    public void DeactivateBtnsCreateJoinRoom()
    {
        BtnCreateRoom.interactable = false;
        BtnJoinRoom.interactable = false;
    }
}

/// <summary>
/// Data for one room row: its kind (create or join), its name, its player limit as a byte and its
/// current player count.
/// </summary>
public class ItemInfo
{
    public TypeItemInfo TypeItem { get; set; }
    public string Name { get; set; }

    public byte MaxPlayers { get; set; }
    public int PlayerCount { get; set; }
}
