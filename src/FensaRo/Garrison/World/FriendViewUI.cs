using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#if !UNITY_SERVER

using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Data;
using static FensaRo.Garrison.Utils.MySqlSerialization;


namespace FensaRo.Garrison.World
{
	/// <summary>
	/// Friend view
	/// </summary>
	public class FriendViewUI:  ScreenElement 
	{
        [Header("UI Fields")]
        public Text[] AllLocalizationTextField;


        [Header("Panel Navigation elements")]
        public UITabController[] FriendPanelTabs;
        public GameObject[] FriendPanels;


        [Header("Friend List Panel")]
        public Transform FriendListParent;
        public GameObject FriendListEmptyGroup;


        [Header("Friend Request Panel")]
        public Transform FriendRequestParent;
        public Text ReceivedFriendRequest;
        public Text PendingFriendRequest;
        public GameObject FriendRequestEmptyGroup;
        public Button AcceptAllFriendRequests;
        public GameObject RequestTopBarGroup;
        private bool _seenFriendRequests = false; //this seems to be used for tab notifications


        [Header("Add Friend Panel")]
        public Transform FriendSearchParent;
        public InputField SearchFriendInput;
        public Text SearchFriendText;
        public GameObject RecommendButtonGroup;
        public GameObject PlayerSearchEmptyGroup;


        [Header("Friend Chat Panel")]
        public FriendChatView FriendChat;
        public Image ChatNotification;
        public Image ChatNotification_FriendRequest;
        public GameObject ChatTopBarGroup;


        [Header("Prefab References")]
        public FriendItem FriendInstancePrefab;




        const int MAX_FRIEND_COUNT = 20;



        List<PlayerInfo>    _MyFriends =                    new List<PlayerInfo>();
        List<PlayerInfo>    _MyReceivedFriendRequests =     new List<PlayerInfo>();
        List<PlayerInfo>    _MyPendingFriendsRequests =     new List<PlayerInfo>();

        List<FriendItem>    _AllFriends =                   new List<FriendItem>();
        List<FriendItem>    _AllReceivedFriendRequests =    new List<FriendItem>();
        List<FriendItem>    _AllPendingFriendRequests =     new List<FriendItem>();
        List<FriendItem>    _AllPlayerSearchResults =       new List<FriendItem>();
        List<FriendItem>    _AllRecommendedFriendResults =  new List<FriendItem>();
        public ChatNotiManager FriendChatNoti = new ChatNotiManager();



        // Use this for initialization
        void Start() 
		{
            LocalizeAllTexts();
            InitInputFieldFunctions();
        }

        void Awake()
        {
            Debug.Log("BINDING FRIEND LISTENERS");
            BindFriendNotificationHandlers();
        }





        #region Localization

        void LocalizeAllTexts()
        {
            foreach (var textFields in AllLocalizationTextField)
            {
                textFields.text = LOC.TXT("__" + textFields.name);
            }
        }
        #endregion





        #region Panel Control
        /// <summary>
        /// What to do when the FriendView is called from GarrisonBase
        /// </summary>
        public void InitFriendView()
        {
            LoadPlayerFriends();
            LoadFriendRequests();
            LoadSearchAndRecommendedFriends();
            LoadNotificationUI();

            DefaultLayout();
        }

        /// <summary>
        /// Method is used to subscribe to the onSubmit callback of the input field
        /// </summary>
        void InitInputFieldFunctions()
        {
            InputField.SubmitEvent se = new InputField.SubmitEvent();
            se.AddListener(SearchForFriends);
            SearchFriendInput.onEndEdit = se;
        }

        void DefaultLayout()
        {
            ShowCorrespondingFriendPanel(0);
        }

        public void ShowCorrespondingFriendPanel(int panelIndex)
        {
            for (int i = 0; i < FriendPanelTabs.Length; i++)
            {
                if (i == panelIndex)
                {
                    FriendPanels[i].SetActive(true);
                    FriendPanelTabs[i].ToggleTabSelected(true);
                }
                else
                {
                    FriendPanels[i].SetActive(false);
                    FriendPanelTabs[i].ToggleTabSelected(false);
                }
            }

            // a temp fix bc chat panel is naming wrongly
            FriendPanels[(int)FriendsPanels.CHAT].SetActive(panelIndex == (int)FriendsPanels.CHAT);

            // setting top bar for friends request panel
            RequestTopBarGroup.SetActive(panelIndex == (int)FriendsPanels.REQUEST);

            // setting recommend friends btn
            RecommendButtonGroup.SetActive(panelIndex == (int)FriendsPanels.SEARCH);

            // setting the chat panel for more chatting details
            ChatTopBarGroup.SetActive(panelIndex == (int)FriendsPanels.CHAT);

            if (panelIndex == (int)FriendsPanels.REQUEST)
            {
                FriendChat.RemoveAllFriendRequestsFromChatLogs(); //clear all chatlogs with a friend request
                _seenFriendRequests = true;
                FriendNotiHandler();

            }
        }

        public void OnCloseClicked()
        {
            WorldManager.Instance.PushNext(WorldStage.MAIN);
        }
        #endregion






        #region Local add and list actions
        /// <summary>
        /// Adds the friend to the active friend list
        /// </summary>
        /// <param name="friend"></param>
        void LocalAddFriend(PlayerInfo friend)
        {
            // setup and init a new listitem
            FriendItem newItem = Instantiate(FriendInstancePrefab);
            if (newItem)
            {
                newItem.InitFriendListItem(friend);
                newItem.transform.SetParent(FriendListParent, false);

                _AllFriends.Add(newItem);

                //check if theres current notification for this friend
                if (FriendChatNoti.IsFriendChatUnread(newItem.MyPlayerInfo.PlayerID))
                    newItem.ShowChatNotificationUI();
                else
                    newItem.DisableNotificationUI();

            }
        }


        /// <summary>
        /// Adds a incomming or requested friend to the list
        /// </summary>
        /// <param name="friend"></param> The friend to be added
        /// <param name="isSender"></param> Am I the one sending the request?
        void LocalAddFriendRequest(PlayerInfo friend, bool isSender)
        {
            // setup and init a new friendRequestListitem
            FriendItem newItem = Instantiate(FriendInstancePrefab);
            if (newItem)
            {
                newItem.InitFriendRequestItem(friend, isSender);
                newItem.transform.SetParent(FriendRequestParent, false);

                if (isSender)
                    _AllPendingFriendRequests.Add(newItem);
                else
                    _AllReceivedFriendRequests.Add(newItem);
            }
        }


        void LocalAddFriendSearch(PlayerInfo player)
        {
            FriendItem newItem = Instantiate(FriendInstancePrefab);
            if (newItem)
            {
                newItem.InitFriendSearchItem(player);
                newItem.transform.SetParent(FriendSearchParent, false);

                _AllPlayerSearchResults.Add(newItem);
            }
        }

        void LocalAddFriendRecommend(PlayerInfo player)
        {
            FriendItem newItem = Instantiate(FriendInstancePrefab);
            if (newItem)
            {
                newItem.InitFriendRecommendItem(player);
                newItem.transform.SetParent(FriendSearchParent, false);

                _AllRecommendedFriendResults.Add(newItem);
            }
        }
        #endregion






        #region Load friends, friendRequest and search results from local lists

        void LoadPlayerFriends()
        {
            foreach (Transform listItem in FriendListParent)
                Destroy(listItem.gameObject);

            _AllFriends.Clear();
            _MyFriends.Clear();

            List<PlayerInfo> friends = FriendsManager.Instance.GetFriendsByType(FriendTypes.Friend);
            foreach (PlayerInfo fr in friends)
            {
                _MyFriends.Add(fr);
            }

            foreach (PlayerInfo fr in _MyFriends)
            {
                LocalAddFriend(fr);
            }

            SortFriendList();
            UpdateFriendListUI();

        }


        void LoadFriendRequests()
        {
            foreach (Transform listItem in FriendRequestParent)
                Destroy(listItem.gameObject);


            _AllReceivedFriendRequests.Clear();
            _AllPendingFriendRequests.Clear();
            _MyReceivedFriendRequests.Clear();
            _MyPendingFriendsRequests.Clear();

            _MyReceivedFriendRequests = FriendsManager.Instance.GetFriendsByType(FriendTypes.WaitForAccept);
            _MyPendingFriendsRequests = FriendsManager.Instance.GetFriendsByType(FriendTypes.WaitForApprove);

            foreach (PlayerInfo fr in _MyReceivedFriendRequests)
            {
                LocalAddFriendRequest(fr, false);
            }

            foreach (PlayerInfo fr in _MyPendingFriendsRequests)
            {
                LocalAddFriendRequest(fr, true);
            }

            UpdateFriendRequestUI();
            
            SortFriendRequestList(false);
        }


        void LoadSearchAndRecommendedFriends()
        {
            _AllPlayerSearchResults.Clear();
            _AllRecommendedFriendResults.Clear();

            //Request Recommended Friends and Set them up
            GetFriendRecommendList();
        }
        #endregion






        #region UI stuff
        /// <summary>
        /// Updates additional Friend Request UI elements
        /// No Accepted Request = hide Accept All Button
        /// no Request in total = show empty label
        /// </summary>
        void UpdateFriendRequestUI()
        {
            // enable accept all button when there are any requests to be accepted
            AcceptAllFriendRequests.gameObject.SetActive(_AllReceivedFriendRequests.Count > 0);


            // update texts for received and pending requests amount
            ReceivedFriendRequest.text = LOC.TXT("__RECEIVED") + ": " + _AllReceivedFriendRequests.Count.ToString();
            PendingFriendRequest.text =  LOC.TXT("__PENDING") + ": " + _AllPendingFriendRequests.Count.ToString();

            // when there are no requests show empty 
            FriendRequestEmptyGroup.SetActive(_AllReceivedFriendRequests.Count + _AllPendingFriendRequests.Count == 0);


            FriendNotiHandler();
        }


        /// <summary>
        /// Update Friend List UI
        /// when there are no friends show empty label
        /// </summary>
        void UpdateFriendListUI()
        {
            FriendListEmptyGroup.SetActive(_AllFriends.Count == 0);
        }



        /// <summary>
        /// Loads Notification UI Elements and Buttons (like chat notification and other)
        /// </summary>
        void LoadNotificationUI()
        {
            ChatNotification.enabled = FriendChatNoti.IsAnyFriendChatUnread();

            // check if there is ONLY friend requests as unread message, but user havent't visited the panel yet
            // show notification for friend request panel when player hasn't visited OR there are new requests
            ChatNotification_FriendRequest.enabled = _seenFriendRequests == false && FriendChatNoti.IsAnyFriendRequestUnread();
        }
        #endregion









        /// <summary>
        /// Search the localy saved list entries for a friend by string comparison
        /// </summary>
        /// <param name="searchString"></param>
        public void SearchFriendList(string searchString)
        {
            // No String? Just show everyone
            if (string.IsNullOrEmpty(searchString))
            {
                foreach (FriendItem obj in _AllFriends)
                {
                    obj.gameObject.SetActive(true);
                }
                return;
            }

            // Check every friend if he should be hidden from view
            foreach (FriendItem friendItem in _AllFriends)
            {
                string friendNick = friendItem.MyPlayerInfo.Nickname.ToLower();
                friendItem.gameObject.SetActive(friendNick.Contains(searchString.ToLower()));
            }
        }

        public void SearchFriendListClick()
        {
            
        }




        #region Sort Functions
        /// <summary>
        /// Sort the friends in the friends list by player id
        /// </summary>
        void SortFriendList()
        {
            // Sort list 
            _AllFriends.Sort(delegate (FriendItem x, FriendItem y) { return x.MyPlayerInfo.PlayerID.CompareTo(y.MyPlayerInfo.PlayerID); });

            // Resort transform hierachy
            for (int i = 0; i < _AllFriends.Count; ++i)
            {
                _AllFriends[i].transform.SetSiblingIndex(i);
            }
        }


        /// <summary>
        /// Sort the outgoing or incoming lists seperately,
        /// needed when setting up lists on serverstart or player invite/accept
        /// </summary>
        /// <param name="partialSort"></param>
        /// <param name="isSender"></param>
        void SortFriendRequestList(bool partialSort, bool isSender = true)
        {
            if (partialSort == true)
            {
                if (isSender)
                    _AllPendingFriendRequests.Sort(delegate (FriendItem x, FriendItem y) { return x.MyPlayerInfo.PlayerID.CompareTo(y.MyPlayerInfo.PlayerID); });
                else
                    _AllReceivedFriendRequests.Sort(delegate (FriendItem x, FriendItem y) { return x.MyPlayerInfo.PlayerID.CompareTo(y.MyPlayerInfo.PlayerID); });
            }
            else
            {
                _AllReceivedFriendRequests.Sort(delegate (FriendItem x, FriendItem y) { return x.MyPlayerInfo.PlayerID.CompareTo(y.MyPlayerInfo.PlayerID); });
                _AllPendingFriendRequests.Sort(delegate (FriendItem x, FriendItem y) { return x.MyPlayerInfo.PlayerID.CompareTo(y.MyPlayerInfo.PlayerID); });
            }


            // Resort transform hierachy
            for (int i = 0; i < _AllReceivedFriendRequests.Count; ++i)
            {
                _AllReceivedFriendRequests[i].transform.SetSiblingIndex(i);
            }
            
            for (int i = 0; i < _AllPendingFriendRequests.Count; ++i)
            {
                _AllPendingFriendRequests[i].transform.SetSiblingIndex( i +_AllReceivedFriendRequests.Count);
            }
        }

        void SortFriendSearch()
        {
            // Sort list 
            _AllPlayerSearchResults.Sort(delegate (FriendItem x, FriendItem y) { return x.MyPlayerInfo.PlayerID.CompareTo(y.MyPlayerInfo.PlayerID); });

            // Resort transform hierachy
            for (int i = 0; i < _AllPlayerSearchResults.Count; ++i)
            {
                _AllPlayerSearchResults[i].transform.SetSiblingIndex(i);
            }
        }

        void SortFriendRecommend()
        {
            // Sort list 
            _AllRecommendedFriendResults.Sort(delegate (FriendItem x, FriendItem y) { return x.MyPlayerInfo.PlayerID.CompareTo(y.MyPlayerInfo.PlayerID); });

            // Resort transform hierachy
            for (int i = 0; i < _AllRecommendedFriendResults.Count; ++i)
            {
                _AllRecommendedFriendResults[i].transform.SetSiblingIndex(i);
            }
        }
        #endregion


        #region Update Local Lists
        /// <summary>
        /// Adding and Removing Players to and from my local lists (friendlist,
        /// incoming friend requests, pending friend requests)
        /// </summary>
        /// <param name="isRemove"> Is this method supposed to add or remove</param>
        /// <param name="player"></param>
        /// <param name="isFriendList"></param>
        /// <param name="isReceivedRequest"></param>
        /// <param name="isPendingRequest"></param>
        void UpdateLocalLists(bool isRemove, PlayerInfo player, bool isFriendList, bool isReceivedRequest, bool isPendingRequest)
        {
            if (isFriendList)
            {
                if (isRemove)
                    _MyFriends.Remove(player);
                else
                    _MyFriends.Add(player);
            }
            else if (isReceivedRequest)
            {
                if (isRemove)
                    _MyReceivedFriendRequests.Remove(player);
                else
                    _MyReceivedFriendRequests.Add(player);
            }
            else if (isPendingRequest)
            {
                if (isRemove)
                    _MyPendingFriendsRequests.Remove(player);
                else
                    _MyPendingFriendsRequests.Add(player);
            }
        }



        public void AcceptAllFriendRequest()
        {
            foreach (FriendItem friend in _AllReceivedFriendRequests)
                friend.AcceptFriendRequest();
        }


        #endregion






        #region Server Actions
        /// <summary>
        /// Request a amount of possible friends via player nickname
        /// Uses player input
        /// </summary>
        /// <param name="searchString"></param>
        public void SearchForFriends(string searchString)
        {
            Debug.Log("Client: Searching for Friends! " + searchString);

            NMOperation.FriendAction action = NMOperation.FriendAction.CreateCommand<NMOperation.FriendAction>();
            action.Request.SearchFriends = searchString;
            NetworkManager.Instance.QueryServerEvent(action);
        }

        public void SearchForFriendsClick()
        {
            SearchForFriends(SearchFriendText.text);
        }


        /// <summary>
        /// Request random players you are not already friends with (if available)
        /// </summary>
        public void GetFriendRecommendList()
        {
            Debug.Log("Client: Requesting Friend Recommendations!");

            NMOperation.FriendAction action = NMOperation.FriendAction.CreateCommand<NMOperation.FriendAction>();
            action.Request.GetSuggestList = true;
            NetworkManager.Instance.QueryServerEvent(action);
        }



        /// <summary>
        /// Add the incoming or outgoing request to my local friendrequest list
        /// </summary>
        /// <param name="targetFriendInfo"></param>
        /// <param name="isSender"></param>
        public void ServerAddFriend(PlayerInfo targetFriendInfo, bool isSender)
        {
            //get instance by friendId>index
            if (isSender)
            {
                // Remove my own search Result list instance and instance of target node in friend/recommend result list
                foreach (FriendItem friendItem in _AllPlayerSearchResults)
                {
                    if (friendItem.MyPlayerInfo.PlayerID == targetFriendInfo.PlayerID)
                    {
                        _AllPlayerSearchResults.Remove(friendItem);
                        Destroy(friendItem.gameObject);
                        break;
                    }
                }

                foreach (FriendItem friendItem in _AllRecommendedFriendResults)
                {
                    if (friendItem.MyPlayerInfo.PlayerID == targetFriendInfo.PlayerID)
                    {
                        _AllRecommendedFriendResults.Remove(friendItem);
                        Destroy(friendItem.gameObject);
                        break;
                    }
                }
            }



            if (isSender)
            {
                UpdateLocalLists(false, targetFriendInfo, false, false, true); //player, friend, receivedRequest, pendingRequest
            }
            else
            {
                UpdateLocalLists(false, targetFriendInfo, false, true, false);  //player, friend, receivedRequest, pendingRequest
                _seenFriendRequests = false;
            }

            LocalAddFriendRequest(targetFriendInfo, isSender);
            SortFriendRequestList(true, isSender);
            UpdateFriendRequestUI();
        }

        /// <summary>
        /// Remove a friend from my local friendlist
        /// </summary>
        /// <param name="targetPlayer"></param>
        public void ServerRemoveFriend(PlayerInfo targetPlayer)
        {
            foreach (FriendItem friend in _AllFriends)
            {
                if (friend.MyPlayerInfo.PlayerID == targetPlayer.PlayerID)
                {
                    string DialogTitle = LOC.TXT("__INFO");
                    string DialogText = String.Format(LOC.TXT("__REMOVEFROMFRIENDS"), targetPlayer.Nickname);
                    UIMessageView.IconType iconType = UIMessageView.IconType.Info;
                    void Action1() { };

                    List<UnityAction> Actions = new List<UnityAction> { Action1 };

                    UIMessageView.Show(DialogTitle, DialogText, iconType, false, Actions);
                    UpdateLocalLists(true, friend.MyPlayerInfo, true, false, false); //player, friend, receivedRequest, pendingRequest
                    _AllFriends.Remove(friend);
                    Destroy(friend.gameObject);
                    UpdateFriendListUI();
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the players from the pending lists and add them to the friends list
        /// </summary>
        /// <param name="targetPlayer"></param>
        public void ServerAcceptFriendRequest(PlayerInfo targetPlayer)
        {
            foreach (FriendItem friend in _AllReceivedFriendRequests)
            {
                if (friend.MyPlayerInfo.PlayerID == targetPlayer.PlayerID)
                {
                    UpdateLocalLists(true, targetPlayer, false, true, false); //player, friend, receivedRequest, pendingRequest
                    _AllReceivedFriendRequests.Remove(friend);
                    Destroy(friend.gameObject);
                    UpdateFriendRequestUI();

                    UpdateLocalLists(false, targetPlayer, true, false, false); //player, friend, receivedRequest, pendingRequest
                    LocalAddFriend(targetPlayer);
                    SortFriendList();
                    UpdateFriendListUI();
                    return;
                }
            }

            foreach (FriendItem friend in _AllPendingFriendRequests)
            {
                if (friend.MyPlayerInfo.PlayerID == targetPlayer.PlayerID)
                {
                    UpdateLocalLists(true, targetPlayer, false, false, true); //player, friend, receivedRequest, pendingRequest
                    _AllPendingFriendRequests.Remove(friend);
                    Destroy(friend.gameObject);
                    UpdateFriendRequestUI();

                    UpdateLocalLists(false, targetPlayer, true, false, false); //player, friend, receivedRequest, pendingRequest
                    LocalAddFriend(targetPlayer);
                    SortFriendList();
                    UpdateFriendListUI();
                    return;
                }
            }
        }

        /// <summary>
        /// Remove player from incoming or pending lists
        /// </summary>
        /// <param name="targetPlayer"></param>
        public void ServerIgnoreFriendRequest(PlayerInfo targetPlayer)
        {
            foreach (FriendItem friend in _AllReceivedFriendRequests)
            {
                if (friend.MyPlayerInfo.PlayerID == targetPlayer.PlayerID)
                {
                    UpdateLocalLists(true, targetPlayer, false, true, false); //player, friend, receivedRequest, pendingRequest
                    _AllReceivedFriendRequests.Remove(friend);
                    Destroy(friend.gameObject);
                    UpdateFriendRequestUI();
                    return;
                }
            }


            foreach (FriendItem friend in _AllPendingFriendRequests)
            {
                if (friend.MyPlayerInfo.PlayerID == targetPlayer.PlayerID)
                {
                    UpdateLocalLists(true, targetPlayer, false, false, true); //player, friend, receivedRequest, pendingRequest
                    _AllPendingFriendRequests.Remove(friend);
                    Destroy(friend.gameObject);
                    UpdateFriendRequestUI();
                    return;
                }
            }
        }



        /// <summary>
        /// Rebuild the player search result list from the server results,
        /// leaving out friends, requested players and myself
        /// </summary>
        /// <param name="results"></param>
        public void ServerSearchFriend(List<PlayerInfo> results)
        {
            // Destroy current player search results before adding new
            foreach (Transform listItem in FriendSearchParent)
                Destroy(listItem.gameObject);

            _AllPlayerSearchResults.Clear();
            _AllRecommendedFriendResults.Clear();


            foreach (PlayerInfo fr in results)
            {
                if (PlayerIsFriendOrRequestedOrMyself(fr) == false)
                    LocalAddFriendSearch(fr);            
            }
            SortFriendSearch();

            PlayerSearchEmptyGroup.SetActive(_AllPlayerSearchResults.Count == 0);
        }

        /// <summary>
        /// Rebuild the recommended friend list from the server results,
        /// leaving out friends, requested players and myself
        /// </summary>
        /// <param name="recommendList"></param>
        public void ServerSuggestFriend(List<PlayerInfo> recommendList)
        {
            // Destroy current recommend results before adding new
            foreach (Transform listItem in FriendSearchParent)
                Destroy(listItem.gameObject);

            _AllRecommendedFriendResults.Clear();
            _AllPlayerSearchResults.Clear();

            foreach (PlayerInfo fr in recommendList)
            {
                if (PlayerIsFriendOrRequestedOrMyself(fr) == false)
                    LocalAddFriendRecommend(fr);
            }
            SortFriendRecommend();
            PlayerSearchEmptyGroup.SetActive(_AllRecommendedFriendResults.Count == 0);
        }




        /// <summary>
        /// Check if player is already a friend or requested partnership
        /// Or the "Player" is myself
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        bool PlayerIsFriendOrRequestedOrMyself(PlayerInfo player)
        {
            foreach (PlayerInfo f in _MyFriends)
            {
                if (f.PlayerID == player.PlayerID)
                    return true;
            }

            foreach (PlayerInfo fr in _MyReceivedFriendRequests)
            {
                if (fr.PlayerID == player.PlayerID)
                    return true;
            }

            foreach (PlayerInfo fp in _MyPendingFriendsRequests)
            {
                if (fp.PlayerID == player.PlayerID)
                    return true;
            }

            // if self
            if (NetworkManager.Instance.Client.MasterID == player.PlayerID)
                return true;

            return false;
        }


/// <summary>
        /// Check each friend item if player id matches and update nickname
        /// </summary>
        /// <param name="ID"></param> PlayerID for search
        /// <param name="nickName"></param> new nickName
        public void UpdateFriendNickname(int ID, string nickName)
        {
            // check the lists
            foreach (PlayerInfo listData in _MyFriends)
            {
                if (listData.PlayerID == ID)
                {
                    listData.Nickname = nickName;
                    break;
                }
            }

            // then check the instances we are tracking in scene
            foreach (FriendItem instance in _AllFriends)
            {
                if (instance.MyPlayerInfo.PlayerID == ID)
                {
                    instance.MyPlayerInfo.Nickname = nickName;
                    instance.UpdateFriendNickname(nickName);
                    break;
                }
            }
        }




        /// <summary>
        /// Check each friend item if player id matches and update online bool of UI
        /// Delete on log out is now done via FriendManager
        /// </summary>
        /// <param name="ID"></param> PlayerID for search
        /// <param name="isOnline"></param> IsOnline parameter
        public void UpdateFriendOnlineStatus(int ID, bool isOnline)
        {
            // check the lists
            foreach (PlayerInfo listData in _MyFriends)
            {
                if (listData.PlayerID == ID)
                {
                    listData.Online = isOnline;
                    break;
                }
            }

            // then check the instances we are tracking in scene
            foreach (FriendItem instance in _AllFriends)
            {
                if (instance.MyPlayerInfo.PlayerID == ID)
                {
                    instance.MyPlayerInfo.Online = isOnline;
                    instance.UpdateFriendOnlineStatus(isOnline);
                    break;
                }
            }
        }





        /// <summary>
        /// Check each friend item if player id matches and update Avatar
        /// </summary>
        /// <param name="ID"></param> PlayerID for search
        /// <param name="avatar"></param> new avatar
        public void UpdateFriendAvatar(int ID, int avatar)
        {
            // check the lists
            foreach (PlayerInfo listData in _MyFriends)
            {
                if (listData.PlayerID == ID)
                {
                    listData.Avatar = avatar;
                    break;
                }
            }

            // then check the instances we are tracking in scene
            FriendItem instanceToUpdateOnline = null;

            foreach (FriendItem instance in _AllFriends)
            {
                if (instance.MyPlayerInfo.PlayerID == ID)
                {
                    instanceToUpdateOnline = instance;
                    break;
                }
            }

            if (instanceToUpdateOnline != null)
            {
                instanceToUpdateOnline.MyPlayerInfo.Avatar = avatar;
                instanceToUpdateOnline.UpdateFriendAvatar(avatar);
            }


            // to update all chatting even when not in this freindUI
            FriendChat.UpdateAvatar(ID, avatar);
        }


        #endregion


        #region Notification Handlers
        public void BindFriendNotificationHandlers()
        {
            FriendChatNoti.BindFriendNotiHandler(FriendNotiHandler);
            FriendChatNoti.BindFriendChatReadHandler(FriendChatReadHandler);
        }


        /// <summary>
        /// the friend notification handler
        /// </summary>
        void FriendNotiHandler()
        {
            if (FriendChatNoti.IsAnyFriendChatUnread() == false)
                ChatNotification.enabled = false;
            else
                ChatNotification.enabled = true;



            // after we have viewed friend request panel, we want to determine if it has a new request
            if (_seenFriendRequests == true || FriendChatNoti.IsAnyFriendRequestUnread() == false)
                ChatNotification_FriendRequest.enabled = false;
            else
                ChatNotification_FriendRequest.enabled = true;
        }


        /// <summary>
        /// the friend chat read handler
        /// </summary>
        void FriendChatReadHandler(int friendPlayerID)
        {
            // get the playerInfo of friend
            PlayerInfo targetFriend = FriendsManager.Instance.GetFriendByPlayerID(friendPlayerID);

            if (targetFriend != null)
            {
                if (targetFriend.FriendType == (int)FriendTypes.Friend)
                {
                    FriendChat.WriteFriendChatReadPointerIntoLocalSave(targetFriend);
                }
                else
                {
                    //clear friend notification and chat history with friend request from local
                    FriendChat.ClearFriendChatFile(targetFriend);
                }
            }
            else
            {
                Debug.LogError("Can not find friend with ID " + friendPlayerID);
            }
        }


        public void LoadUnreadFriendChat()
        {
            FriendChatNoti.LoadFriendUnreadMsg(_seenFriendRequests, FriendChat.LoadUnreadFriendChat());
        }
        #endregion




        #region OLD Friend Chat Stuff
        public void ChatWithFriend(PlayerInfo player)
        {

            FriendChat.SetChatPlayer(player);
            //chat panel
            ShowCorrespondingFriendPanel((int)FriendsPanels.CHAT);

            FriendChatNoti.IReadFriendChat(player.PlayerID);
        }

        /// <summary>
        /// write a response to the chat view and server
        /// </summary>
        /// <param name="responseText"></param>
        public void ChatResponse(PlayerInfo friend, string responseText)
        {
            FriendChat.SendChatMessageResponse(friend, responseText);
            friend.Online = true;
        }


        public void ChatResponseSelf(string responseText)
        {
            FriendChat.SendChatMessageResponseSelf(responseText);
        }




        public void ShowChatNotificationUI(PlayerInfo friend)
        {
            FriendChatNoti.FriendWantsToChat(friend.PlayerID);

            //update notiPanel ui accordingly
            foreach (FriendItem instance in _AllFriends)
            {
                if (instance.MyPlayerInfo.PlayerID == friend.PlayerID)
                {
                    if (FriendChatNoti.IsFriendChatUnread(friend.PlayerID))
                    {
                        instance.ShowChatNotificationUI();
                    }
                    else
                    {
                        instance.DisableNotificationUI();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Call when user click in friend ui and enter chat with certain friend <br/>
        /// the remaining notification will be delete when user close the screen
        /// e.g: user enter game through yes to pet birthday, while friend still send chat
        /// after user click start game icon, the chat notification will be deleted.
        /// </summary>
        /// <param name="target"></param>
        public void DeleteChatNotification(PlayerInfo target)
        {
            FriendChatNoti.IReadFriendChat(target.PlayerID);
        }

        /// <summary>
        /// rmv noti of friend while reading it, since noti also marked friend as unread
        /// </summary>
        /// <param name="friend"></param>
        public void ClearFriendChatFile(PlayerInfo friend)
        {
            FriendChatNoti.IReadFriendChat(friend.PlayerID);
        }
        #endregion
    }
}
#endif
