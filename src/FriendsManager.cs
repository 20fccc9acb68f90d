/*
 * Drives a friends and private-messages window in which three tabs switch between a friend list
 * and the inbox or sent mail. Each list is rebuilt from prefab rows whenever its tab is opened.
 * Mail is read, fetched, sent and deleted through form posts to a web server that carry the login
 * session id. XML replies are parsed into rows, and short plain replies such as "OK", "e" or "y"
 * are checked as status. The friend list in MyGeneralVarsContainer.FriendList is filled from the
 * server and kept in step with the SmartFox buddy list, so each friend's online state and room can
 * be read from the buddy variable "l".
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Requests;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

public class FriendsManager : MonoBehaviour
{

    /// <summary>
    /// Taken from SmartFoxConnection in Start; it stays null when no connection was initialized,
    /// because Start returns before assigning it.
    /// </summary>
    private SmartFox smartFox;
    
    private TouchScreenKeyboard keyboard;
    /// <summary>
    /// Set only by MSG_NewCheck, from whether the server answered "y".
    /// </summary>
    private bool areThereNewMsgs;

    /// <summary>
    /// This icon and the next one are always shown or hidden together by ShowNewMsgsIcon.
    /// </summary>
    public Image uiImageNewMsg;
    public Image uiImageNewMsg_OnMainFriendsButton;
    public Button uiBtn_Friends;
    public Text uiBtn_FriendsText;    
    public Button uiBtn_MessagesInbox;
    public Text uiBtn_MessagesInboxText;
    public Button uiBtn_MessagesSent;
    public Text uiBtn_MessagesSentText;


    /// <summary>
    /// The shared dialog. Delete confirmations use Yes and No, and the form warning uses OK alone;
    /// each opener sets which buttons show and rebinds their handlers.
    /// </summary>
    public GameObject uiPanel_Request;
    public Text ui_RequestHeader;
    public Text ui_RequestMessage;
    public Button uiButton_RequestYes;
    public Button uiButton_RequestNo;
    public Button uiButton_RequestOK;

    //msg VIEW
    public GameObject ui_Msg_View_Panel;
    public Text ui_Msg_View_Header;
    public Text ui_Msg_View_FromTag;
    public Text ui_Msg_View_Nickname;
    public Text ui_Msg_View_Subject;
    public Text ui_Msg_View_Date;
    public Text ui_Msg_View_Message;
    public Button ui_Msg_View_Button_Delete;
    public Text ui_Msg_View_Button_DeleteText;
    public Button ui_Msg_View_Button_Reply;
    public Text ui_Msg_View_Button_ReplyText;
    public Button ui_Msg_View_Button_ClosePanel;

    //NEW MSG
    public GameObject ui_MsgNew_Input_Panel;
    public Text ui_MsgNew_Header;
    public Button ui_MsgNew_BtnSend;
    public Text ui_MsgNew_BtnSendText;
    public Text ui_MsgNew_NickName;
    public Text ui_MsgNew_PlaceholderSubject;
    public Text ui_MsgNew_PlaceholderMessage;
    public InputField ui_MsgNew_InputField;
    public InputField ui_MsgNew_Subject_InputField;
    public Button ui_MsgNew_Btn_ClosePanel;


    public GameObject guiPanelSCROLLER_Friends;
    public GameObject guiPanelSCROLLER_Messages;

    /// <summary>
    /// Friend rows must carry a Msgr_FriendListPanel component and message rows a
    /// Msgr_MsgListPanel, since every row set-up calls into those components through GetComponent.
    /// </summary>
    public GameObject uiPrefab_FriendPanel;
    public GameObject guiPanelFriendsContainer;
    public GameObject uiPrefab_MessagePanel;
    public GameObject guiPanelMessagesContainer;

    /// <summary>
    /// Shared by both XML readers, and each LoadXml replaces the previous content. The null
    /// XmlResolver keeps external DTDs and entities from being fetched while parsing.
    /// </summary>
    private XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
    /// <summary>
    /// Holds "friends", "inbox" or "sent" once a tab is chosen. It starts empty, so the first
    /// ChangePanelUI call always loads; MSG_Open and MSG_DeleteCall branch on it.
    /// </summary>
    public string currentPanelUI = string.Empty;

    /// <summary>
    /// Rows are keyed by their GameObject name: "f_" plus the buddy name here, and "m_" plus the
    /// message id in the two mail maps. Add throws on a repeated key, so two rows with the same
    /// name stop that load.
    /// </summary>
    public Dictionary<string, GameObject> FriendListPanels = new Dictionary<string, GameObject>();
    public Dictionary<string, GameObject> InboxListPanels = new Dictionary<string, GameObject>();
    public Dictionary<string, GameObject> SentListPanels = new Dictionary<string, GameObject>();


    /// <summary>
    /// Clears each compose field holding more than one character and, except on WebGL, reselects
    /// and activates it. Fields with zero or one character are left as they are, and the parameter
    /// is not read.
    /// </summary>
    private void LockInput(InputField myInputField)
    {
        if (ui_MsgNew_Subject_InputField.text.Length > 1)
        {
            ui_MsgNew_Subject_InputField.text = string.Empty;
            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                ui_MsgNew_Subject_InputField.Select();
                ui_MsgNew_Subject_InputField.ActivateInputField();
            }
        }
        if (ui_MsgNew_InputField.text.Length > 1)
        {
            ui_MsgNew_InputField.text = string.Empty;
            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                ui_MsgNew_InputField.Select();
                ui_MsgNew_InputField.ActivateInputField();
            }
        }
    }
    // Use this for initialization
    private void Start()
    {
        // On WebGL a touch keyboard is created with empty text and a 160-character limit, then
        // deactivated at once.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            keyboard = new TouchScreenKeyboard(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty, 160);
            keyboard.active = false;
        }

        // The dialogs are hidden before the connection check, so they start closed even when Start
        // returns early.
        uiPanel_Request.SetActive(false);
        ui_Msg_View_Panel.SetActive(false);
        ui_MsgNew_Input_Panel.SetActive(false);

        // Without an initialized connection nothing below runs: no buddy listeners, tab handlers,
        // localized labels or new-mail check.
        if (!SmartFoxConnection.IsInitialized) return;

        smartFox = SmartFoxConnection.Connection;
        smartFox.AddEventListener(SFSBuddyEvent.BUDDY_VARIABLES_UPDATE, OnBuddyVarUpdate);
        smartFox.AddEventListener(SFSBuddyEvent.BUDDY_ERROR, OnBuddyError);



        // events
        uiBtn_Friends.onClick.RemoveAllListeners();
        // Tab clicks go through ChangePanelUI, which loads content only when the tab differs from
        // the one already open.
        uiBtn_Friends.onClick.AddListener(delegate { ChangePanelUI("friends"); });

        uiBtn_MessagesInbox.onClick.RemoveAllListeners();
        uiBtn_MessagesInbox.onClick.AddListener(delegate { ChangePanelUI("inbox"); });

        uiBtn_MessagesSent.onClick.RemoveAllListeners();
        uiBtn_MessagesSent.onClick.AddListener(delegate { ChangePanelUI("sent"); });

        ui_Msg_View_Button_ClosePanel.onClick.RemoveAllListeners();
        ui_Msg_View_Button_ClosePanel.onClick.AddListener(delegate { ui_Msg_View_Panel.SetActive(false); });

        ui_MsgNew_Btn_ClosePanel.onClick.RemoveAllListeners();
        ui_MsgNew_Btn_ClosePanel.onClick.AddListener(delegate { ui_MsgNew_Input_Panel.SetActive(false); });




        // LET LOCALIZE
        ui_Msg_View_Header.text = MyLocale.GetText("MSGR_MSGViewHeader");
        ui_Msg_View_Button_DeleteText.text = MyLocale.GetText("MSGR_MSGViewBtnDelete");
        ui_Msg_View_Button_ReplyText.text = MyLocale.GetText("MSGR_MSGViewBtnReply");

        ui_MsgNew_Header.text = MyLocale.GetText("MSGR_MSGNewHeader");
        ui_MsgNew_PlaceholderSubject.text = MyLocale.GetText("MSGR_MSGNewTextSubject");
        ui_MsgNew_PlaceholderMessage.text = MyLocale.GetText("MSGR_MSGNewTextMessage");
        ui_MsgNew_BtnSendText.text = MyLocale.GetText("MSGR_MSGNewBtnSend");

        uiBtn_FriendsText.text = MyLocale.GetText("MSGR_TabsFriends");
        uiBtn_MessagesInboxText.text = MyLocale.GetText("MSGR_TabsInbox");
        uiBtn_MessagesSentText.text = MyLocale.GetText("MSGR_TabsSent");


        // Runs once at start-up; after that, the icon changes only when the inbox loads or
        // ShowNewMsgsIcon is called.
        StartCoroutine(MSG_NewCheck());

    }

    /// <summary>
    /// The inbox tab's right padding is 10 while the icons show and 38 while they are hidden; the
    /// left padding stays 38 either way.
    /// </summary>
    public void ShowNewMsgsIcon(bool tmpIsNew)
    {
        if (tmpIsNew)
        {
            uiImageNewMsg_OnMainFriendsButton.gameObject.SetActive(true);
            uiImageNewMsg.gameObject.SetActive(true);
            uiBtn_MessagesInbox.GetComponent<HorizontalLayoutGroup>().padding = new RectOffset(38, 10, 0, 0);
        }
        else
        {
            uiImageNewMsg_OnMainFriendsButton.gameObject.SetActive(false);
            uiImageNewMsg.gameObject.SetActive(false);
            uiBtn_MessagesInbox.GetComponent<HorizontalLayoutGroup>().padding = new RectOffset(38, 38, 0, 0);
        }
    }
    /// <summary>
    /// Choosing the tab that is already open does nothing, so reloading it needs another tab first
    /// or a direct InitLoad call. An unrecognized name is still stored and passed to SwitchTabs,
    /// which then only resets every tab to blue.
    /// </summary>
    public void ChangePanelUI(string tmpPanel)
    {
        if (currentPanelUI != tmpPanel)
        {
            currentPanelUI = tmpPanel;
            if (tmpPanel == "friends")
            {
                InitLoadFriends();
            }else if(tmpPanel=="inbox"){
                InitLoadInbox();
            }else if (tmpPanel == "sent")
            {
                InitLoadSent();
            }
            SwitchTabs(tmpPanel);
        }
    }

    /// <summary>
    /// Every tab sprite is reset to blue before the chosen one turns green, so exactly one of the
    /// three known tabs is highlighted. Inbox and sent share the messages scroller and differ only
    /// in the rows it holds.
    /// </summary>
    public void SwitchTabs(string tmpTab)
    {
        uiBtn_Friends.GetComponent<Image>().sprite = Resources.Load("GUI/UI_Sprites/gui_Tab_blue", typeof(Sprite)) as Sprite;
        uiBtn_MessagesInbox.GetComponent<Image>().sprite = Resources.Load("GUI/UI_Sprites/gui_Tab_blue", typeof(Sprite)) as Sprite;
        uiBtn_MessagesSent.GetComponent<Image>().sprite = Resources.Load("GUI/UI_Sprites/gui_Tab_blue", typeof(Sprite)) as Sprite;
        

        if (tmpTab == "friends")
        {
            uiBtn_Friends.GetComponent<Image>().sprite = Resources.Load("GUI/UI_Sprites/gui_Tab_green", typeof(Sprite)) as Sprite;
            guiPanelSCROLLER_Friends.SetActive(true);
            guiPanelSCROLLER_Messages.SetActive(false);
        }
        else if (tmpTab == "inbox")
        {
            uiBtn_MessagesInbox.GetComponent<Image>().sprite = Resources.Load("GUI/UI_Sprites/gui_Tab_green", typeof(Sprite)) as Sprite;
            guiPanelSCROLLER_Friends.SetActive(false);
            guiPanelSCROLLER_Messages.SetActive(true);
        }
        else if (tmpTab == "sent")
        {
            uiBtn_MessagesSent.GetComponent<Image>().sprite = Resources.Load("GUI/UI_Sprites/gui_Tab_green", typeof(Sprite)) as Sprite;
            guiPanelSCROLLER_Friends.SetActive(false);
            guiPanelSCROLLER_Messages.SetActive(true);
        }


    }

    //INBOX SENT---------------
    public void InitLoadInbox()
    {
        // Old rows are cleared before the request, so they disappear while the reply is awaited;
        // new rows are added only when it arrives.
        ClearMailLists();
        StartCoroutine(ReadMailInbox(1));
    }

    public void InitLoadSent()
    {
        ClearMailLists();
        StartCoroutine(ReadMailInbox(2));
    }

    /// <summary>
    /// Both maps are emptied because inbox and sent rows live in the same
    /// guiPanelMessagesContainer. Destroy takes effect at the end of the frame, while the maps are
    /// cleared at once.
    /// </summary>
    private void ClearMailLists()
    {
        foreach (var pair in InboxListPanels)
        {
            Destroy(pair.Value);
        }
        foreach (var pair in SentListPanels)
        {
            Destroy(pair.Value);
        }
        SentListPanels.Clear();
        InboxListPanels.Clear();
    }
    
    /// <summary>
    /// Posts the folder mode and builds one row per d element under root r when the reply is XML.
    /// In inbox mode it also sets the new-mail icon from the rows' r attributes.
    /// </summary>
    private IEnumerator ReadMailInbox(int tmpMode)
    {
        //m1 = inbox m2 = sent

        WWWForm myForm = new WWWForm();
        myForm.AddField("m", tmpMode);

        Debug.Log(" Start ReadMailInbox...");
        WWW www = new WWW("https://www.game-server.example/acon/uty_MSGRead.php?I=" + LoginCredentials.sessionID, myForm);
        // The legacy WWW request is awaited here; execution resumes once the download has finished
        // or failed.
        yield return www;

        // Transport and HTTP errors go to the else branch. An error message the server sends as
        // ordinary text is caught below by its missing XML prolog.
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Reading Inbox Data... : " + www.text);

            // "e" means an empty folder and adds no rows; an empty inbox hides the new-mail icon.
            // Replies shorter than five characters are also ignored without a log entry.
            if (www.text == "e")
            {
                if (tmpMode == 1) ShowNewMsgsIcon(false);
            }
            else if (www.text.Length >= 5)
            {

                // Only replies that begin exactly with "<?xml" are parsed; anything before the
                // prolog makes the reply count as an error.
                if (www.text.Substring(0, 5) != "<?xml")
                {
                    //WE GOT SOME SORT OF ERROR RETURNED FROM SERVER
                    Debug.LogError("WWW READ ERROR RETURNED: " + www.text);
                }
                else
                {
                    Debug.Log("Parse XML");
                    xmlDoc.LoadXml(www.text);
                    bool areThereNewMsgs = false;

                    // Each d element needs numeric m, s and r attributes plus n, t and d. A
                    // missing attribute or a non-number throws and ends the coroutine partway
                    // through.
                    foreach (XmlNode node in xmlDoc.SelectNodes("r/d"))
                    {

                        GameObject gui_newMsgPanel = Instantiate(uiPrefab_MessagePanel);
                        gui_newMsgPanel.transform.SetParent(guiPanelMessagesContainer.transform, false);
                        // The name doubles as the map key, so two elements with the same m in one
                        // reply make Add throw.
                        gui_newMsgPanel.name = "m_" + int.Parse(node.Attributes.GetNamedItem("m").Value).ToString(); ;

                        gui_newMsgPanel.GetComponent<Msgr_MsgListPanel>().initMe(
                            int.Parse(node.Attributes.GetNamedItem("m").Value),
                            int.Parse(node.Attributes.GetNamedItem("s").Value),
                            node.Attributes.GetNamedItem("n").Value,
                            node.Attributes.GetNamedItem("t").Value,
                            node.Attributes.GetNamedItem("d").Value,
                            int.Parse(node.Attributes.GetNamedItem("r").Value),
                            tmpMode
                            );

                        // Each foreach iteration has its own node variable, so every row's delete
                        // and open handlers read that row's own attributes when clicked.
                        gui_newMsgPanel.GetComponent<Msgr_MsgListPanel>().ui_Btn_DeleteMessage.onClick.RemoveAllListeners();
                        gui_newMsgPanel.GetComponent<Msgr_MsgListPanel>().ui_Btn_DeleteMessage.onClick.AddListener(delegate {
                            MSG_Delete(
                            int.Parse(node.Attributes.GetNamedItem("m").Value)
                            );
                        });

                        gui_newMsgPanel.GetComponent<Msgr_MsgListPanel>().ui_Btn_OpenMessage.onClick.RemoveAllListeners();
                        gui_newMsgPanel.GetComponent<Msgr_MsgListPanel>().ui_Btn_OpenMessage.onClick.AddListener(delegate {
                            MSG_Open(
                            int.Parse(node.Attributes.GetNamedItem("m").Value),
                            int.Parse(node.Attributes.GetNamedItem("s").Value),
                            node.Attributes.GetNamedItem("n").Value,
                            node.Attributes.GetNamedItem("t").Value,
                            node.Attributes.GetNamedItem("d").Value
                            );
                        });

                        // Example: inbox rows with r values 0, 1 and 0 show the icon, while all
                        // zeros hide it. Sent rows never affect the icon.
                        if (tmpMode == 1)
                        {
                            InboxListPanels.Add(gui_newMsgPanel.name, gui_newMsgPanel);

                            if (int.Parse(node.Attributes.GetNamedItem("r").Value) == 1)
                            {
                                areThereNewMsgs = true;
                            }

                        }
                        else
                        {
                            SentListPanels.Add(gui_newMsgPanel.name, gui_newMsgPanel);
                        }
                    }

                    if (tmpMode == 1)
                    {
                        if (areThereNewMsgs)
                        {
                            ShowNewMsgsIcon(true);
                        }
                        else
                        {
                            ShowNewMsgsIcon(false);
                        }
                        
                    }


                    yield return null;
                }
            }
        }
        else
        {
            Debug.LogError("uty_AvtrRead : " + www.error);
            Debug.LogWarning(www.text);
            Debug.LogWarning(www.responseHeaders);
        }

        yield return null;

    }


    /// <summary>
    /// Fills the viewer from the row's data at once and fetches the body separately, so the view
    /// opens before the body arrives. Reply is offered only in the inbox, where the other party is
    /// the sender; in the sent folder the tag reads "to" instead of "from".
    /// </summary>
    private void MSG_Open(int tMsgID, int tSenderID, string tNickname, string tSubject, string tDate)
    {
        ui_Msg_View_Panel.SetActive(true);


        ui_Msg_View_Nickname.text = tNickname;
        ui_Msg_View_Subject.text  = tSubject;
        ui_Msg_View_Date.text     = tDate;
        // Emptied first so the body of the previously opened message does not show while MSG_Get
        // waits.
        ui_Msg_View_Message.text  = string.Empty;

        StartCoroutine(MSG_Get(tMsgID));
        if (currentPanelUI == "inbox")
        {
            ui_Msg_View_Button_Reply.gameObject.SetActive(true);
            ui_Msg_View_FromTag.text = MyLocale.GetText("MSGR_MSGPanelFromText");
        }
        else
        {
            ui_Msg_View_Button_Reply.gameObject.SetActive(false);
            ui_Msg_View_FromTag.text = MyLocale.GetText("MSGR_MSGPanelToText");
        }
        // Both handlers are rebound on every open, so Reply and Delete always act on the message
        // currently shown.
        ui_Msg_View_Button_Reply.onClick.RemoveAllListeners();
        ui_Msg_View_Button_Reply.onClick.AddListener(delegate {
            MSG_Reply(tSenderID, tNickname, tSubject);
        });
        ui_Msg_View_Button_Delete.onClick.RemoveAllListeners();
        ui_Msg_View_Button_Delete.onClick.AddListener(delegate {
            MSG_Delete(tMsgID);
        });


    }

    /// <summary>
    /// Writes the reply text straight into the body field. An "e" reply leaves the body empty, and
    /// an error is only logged.
    /// </summary>
    private IEnumerator MSG_Get(int tMsgID)
    {

        WWWForm myForm = new WWWForm();
        myForm.AddField("m", tMsgID);


        WWW www = new WWW("https://www.game-server.example/acon/uty_MSGGet.php?I=" + LoginCredentials.sessionID, myForm);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Reading MSG_DeleteCall Data... : " + www.text);

            if (www.text != "e")
            {
                ui_Msg_View_Message.text = www.text;
                yield return null;
            }
        }
        else
        {
            Debug.LogError("RegistrationCheckUsername : " + www.error);
            Debug.LogWarning(www.text);
            Debug.LogWarning(www.responseHeaders);

        }
        yield return null;
    }


    //New Message
    private void WriteMessage(int tmpID, string tmpNickName)
    {

        ui_MsgNew_NickName.text = tmpNickName;
        ui_MsgNew_InputField.text = string.Empty;
        ui_MsgNew_Subject_InputField.text = string.Empty;
        ui_MsgNew_Input_Panel.SetActive(true);
        ui_MsgNew_BtnSend.gameObject.SetActive(true);
        ui_MsgNew_BtnSend.onClick.RemoveAllListeners();
        ui_MsgNew_BtnSend.onClick.AddListener(delegate {
            WriteMessageCheck(tmpID);
        });
    }

    /// <summary>
    /// Works like WriteMessage, but closes the viewer first and seeds the subject with the
    /// localized reply prefix followed by the original subject.
    /// </summary>
    private void MSG_Reply(int tmpID, string tmpNickName, string tmpSubj)
    {
        ui_Msg_View_Panel.SetActive(false);
        ui_MsgNew_NickName.text = tmpNickName;
        ui_MsgNew_InputField.text = string.Empty;
        ui_MsgNew_Subject_InputField.text = MyLocale.GetText("MSGR_MSGReplyPre")+tmpSubj;

        ui_MsgNew_Input_Panel.SetActive(true);
        
        ui_MsgNew_BtnSend.gameObject.SetActive(true);
        ui_MsgNew_BtnSend.onClick.RemoveAllListeners();
        ui_MsgNew_BtnSend.onClick.AddListener(delegate {
            WriteMessageCheck(tmpID);
        });
    }

    /// <summary>
    /// Body and subject must each be longer than two characters: "Hi" fails and "Hey" passes.
    /// Hiding send before the request keeps a second click from posting the same message again; a
    /// failed check opens the dialog with OK only.
    /// </summary>
    private void WriteMessageCheck(int tmpID)
    {
        if (ui_MsgNew_InputField.text.Length > 2 && ui_MsgNew_Subject_InputField.text.Length > 2)
        {
            ui_MsgNew_BtnSend.gameObject.SetActive(false);

            StartCoroutine(MSG_SendCall(tmpID, ui_MsgNew_Subject_InputField.text, ui_MsgNew_InputField.text));
        }
        else
        {

            ui_RequestHeader.text = MyLocale.GetText("MSGR_MSGNewHeader");
            ui_RequestMessage.text = MyLocale.GetText("MSGR_MSGNewFillFormText");
            
            uiButton_RequestYes.gameObject.SetActive(false);
            uiButton_RequestNo.gameObject.SetActive(false);
            uiButton_RequestOK.gameObject.SetActive(true);
            uiButton_RequestOK.onClick.RemoveAllListeners();
            uiButton_RequestOK.onClick.AddListener(delegate { uiPanel_Request.SetActive(false); });

            uiPanel_Request.SetActive(true);
        }

    }


    /// <summary>
    /// Posts the recipient id, subject and body. Only an "OK" reply closes the form; any other
    /// reply or an error leaves it open, with send hidden until the form is reopened.
    /// </summary>
    private IEnumerator MSG_SendCall(int tmpID, string tSubj, string tMsg)
    {
        WWWForm myForm = new WWWForm();
        myForm.AddField("i", tmpID);
        myForm.AddField("s", tSubj);
        myForm.AddField("m", tMsg);

        WWW www = new WWW("https://www.game-server.example/acon/uty_MSGSend.php?I=" + LoginCredentials.sessionID, myForm);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Reading MSG_DeleteCall Data... : " + www.text);

            if (www.text == "OK")
            {
                ui_MsgNew_Input_Panel.SetActive(false);
                yield return null;
            }
        }
        else
        {
            Debug.LogError("RegistrationCheckUsername : " + www.error);
            Debug.LogWarning(www.text);
            Debug.LogWarning(www.responseHeaders);

        }
        yield return null;
    }

    /// <summary>
    /// Only asks for confirmation; the deletion starts from the dialog's Yes button, bound to this
    /// message id. Both a list row and the viewer lead here.
    /// </summary>
    private void MSG_Delete(int tMsgID)
    {

        ui_RequestHeader.text = MyLocale.GetText("MSGR_MSGDeleteHeader");
        ui_RequestMessage.text = MyLocale.GetText("MSGR_MSGDeleteText");
        
        uiButton_RequestYes.gameObject.SetActive(true);
        uiButton_RequestNo.gameObject.SetActive(true);
        uiButton_RequestOK.gameObject.SetActive(false);
        uiButton_RequestYes.onClick.RemoveAllListeners();
        uiButton_RequestYes.onClick.AddListener(delegate { StartCoroutine(MSG_DeleteCall(tMsgID)); });

        uiButton_RequestNo.onClick.RemoveAllListeners();
        uiButton_RequestNo.onClick.AddListener(delegate { MSG_DeleteCancell(); });
        uiPanel_Request.SetActive(true);

    }

    private void MSG_DeleteCancell()
    {
        uiPanel_Request.SetActive(false);
    }

    /// <summary>
    /// On "OK" the folder currently open is reloaded from the server. The dialog and viewer close
    /// at the end whatever the outcome.
    /// </summary>
    private IEnumerator MSG_DeleteCall(int tMsgID)
    {
        WWWForm myForm = new WWWForm();
        myForm.AddField("m", tMsgID);

        WWW www = new WWW("https://www.game-server.example/acon/uty_MSGDel.php?I=" + LoginCredentials.sessionID, myForm);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Reading MSG_DeleteCall Data... : " + www.text);

            if (www.text == "OK")
            {
                if (currentPanelUI == "inbox")
                {
                    InitLoadInbox();
                }
                else if (currentPanelUI == "sent")
                {
                    InitLoadSent();
                }


                // Waits one frame, then falls through to the closing steps below.
                yield return null;
            }
        }
        else
        {
            Debug.LogError("RegistrationCheckUsername : " + www.error);
            Debug.LogWarning(www.text);
            Debug.LogWarning(www.responseHeaders);

        }


        uiPanel_Request.SetActive(false);
        ui_Msg_View_Panel.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Any successful reply other than "y" hides the icon, an empty one included. A request error
    /// leaves the icon as it was.
    /// </summary>
    private IEnumerator MSG_NewCheck()
    {
        WWW www = new WWW("https://www.game-server.example/acon/uty_MSGIsNew.php?I=" + LoginCredentials.sessionID);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            if(www.text == "y")
            {
                areThereNewMsgs = true;
                ShowNewMsgsIcon(true);
                yield return null;
            }
            else
            {
                areThereNewMsgs = false;
                ShowNewMsgsIcon(false);
            }
        }
        else
        {
            Debug.LogError("RegistrationCheckUsername : " + www.error);
            Debug.LogWarning(www.text);
            Debug.LogWarning(www.responseHeaders);

        }
        yield return null;
    }

    //Friends List------------

    public void InitLoadFriends()
    {
        PopulateFriendList();

    }

    public void ReLoadFriends()
    {
        StartCoroutine(ReadFriendList());
    }

    /// <summary>
    /// Looks only at updates from other buddies and logs each changed variable with its current
    /// value, read back through the buddy manager by name. The "buddy", "isItMe" and "changedVars"
    /// params are cast directly.
    /// </summary>
    public void OnBuddyVarUpdate(BaseEvent evt)
    {        
        //BUDDYVARUPDATE

        Sfs2X.Entities.Buddy b = (Sfs2X.Entities.Buddy)evt.Params["buddy"];
        bool me = (bool)evt.Params["isItMe"];
        List<string> changedVars = (List<string>)evt.Params["changedVars"];  // Changed vars

        if (!me) // Ignore buddy variable updates coming from myself
        {
            string bname = b.Name;
            for (int i = 0; i < changedVars.Count; i++)
            {
                string varName = changedVars[i];
                Debug.LogWarning("zmiana:"+varName+": "+smartFox.BuddyManager.GetBuddyByName(bname).GetVariable(varName).Value);
            }

        }
    }

    /// <summary>
    /// Rebuilds every friend row and brings the SmartFox buddy list in line with FriendList by
    /// name. Buddies not in FriendList are removed and friends not yet buddies are added. These
    /// requests are asynchronous, so the buddy list read further down may not reflect them yet.
    /// </summary>
    private void PopulateFriendList()
    {
        //clear all panels

        Debug.LogWarning("PopulateFriendList");
        foreach (var pair in FriendListPanels)
        {
            Destroy(pair.Value);
        }
        FriendListPanels.Clear();


        //LETS DELETE ALL FRIENDS NOT ON FRIENDLIST

        foreach (Sfs2X.Entities.Buddy myBuddy in smartFox.BuddyManager.BuddyList)
        {
            bool isOnFriendList = false;
            string tmpName = myBuddy.Name;

            foreach (KeyValuePair<int, MsgrFriendObject> tmpFriend in MyGeneralVarsContainer.FriendList)
            {
                if (tmpFriend.Value.myName == tmpName)
                {
                    isOnFriendList = true;
                    
                }
            }
            
            if (!isOnFriendList)
            {
                smartFox.Send(new RemoveBuddyRequest(tmpName));
            }
        }


        //Create New Panels....
        foreach (KeyValuePair<int, MsgrFriendObject> tmpFriend in MyGeneralVarsContainer.FriendList)
        {
            if (!smartFox.BuddyManager.ContainsBuddy(tmpFriend.Value.myName))
            {
                smartFox.Send(new AddBuddyRequest(tmpFriend.Value.myName));
            }

            //Create Panel
            GameObject gui_newFPanel = Instantiate(uiPrefab_FriendPanel);
            gui_newFPanel.transform.SetParent(guiPanelFriendsContainer.transform, false);
            gui_newFPanel.name = "f_" + tmpFriend.Value.myName;
            // The row is stored on the friend object as well as in FriendListPanels.
            tmpFriend.Value.myListButton = gui_newFPanel;
            FriendListPanels.Add("f_" + tmpFriend.Value.myName, gui_newFPanel);
            
            // Offline is the default. Room text and the go-to handler are set only for online
            // buddies that have set "l" (one still signing in has not); a buddy just requested
            // above may not be listed yet.
            string roomLocation = string.Empty;
            string tmpText = "offline";
            bool isOnline = false;
            
            if (smartFox.BuddyManager.GetBuddyByName(tmpFriend.Value.myName) != null && smartFox.BuddyManager.GetBuddyByName(tmpFriend.Value.myName).IsOnline && smartFox.BuddyManager.GetBuddyByName(tmpFriend.Value.myName).GetVariable("l") != null)
            {
                roomLocation = smartFox.BuddyManager.GetBuddyByName(tmpFriend.Value.myName).GetVariable("l").GetStringValue();
                tmpText = "online: " + roomLocation;
                isOnline = true;
            }

            // Passes 1 to BtnGotoFadeOut for online rows and 0 for offline ones. Offline rows get
            // no go-to handler, so that button then does nothing.
            if(isOnline){
                gui_newFPanel.GetComponent<Msgr_FriendListPanel>().BtnGotoFadeOut(1);
                gui_newFPanel.GetComponent<Msgr_FriendListPanel>().ui_Btn_GoToLocation.onClick.RemoveAllListeners();
                // roomLocation is declared inside the loop body, so each row's handler goes to
                // that friend's room as read at build time. A later move is not seen until the
                // list is rebuilt.
                gui_newFPanel.GetComponent<Msgr_FriendListPanel>().ui_Btn_GoToLocation.onClick.AddListener(delegate {
                    GoToBuddyRoom(roomLocation);
                });

            }else{
                gui_newFPanel.GetComponent<Msgr_FriendListPanel>().BtnGotoFadeOut(0);
                gui_newFPanel.GetComponent<Msgr_FriendListPanel>().ui_Btn_GoToLocation.onClick.RemoveAllListeners();
            }
            gui_newFPanel.GetComponent<Msgr_FriendListPanel>().ui_Btn_DeleteFriend.onClick.RemoveAllListeners();
            // Delete asks for confirmation first; write opens an empty compose form addressed to
            // the friend's id.
            gui_newFPanel.GetComponent<Msgr_FriendListPanel>().ui_Btn_DeleteFriend.onClick.AddListener(delegate {
                Friend_Delete_Confirm(tmpFriend.Value.myID);
            });
            gui_newFPanel.GetComponent<Msgr_FriendListPanel>().ui_Btn_WriteMessage.onClick.RemoveAllListeners();
            gui_newFPanel.GetComponent<Msgr_FriendListPanel>().ui_Btn_WriteMessage.onClick.AddListener(delegate {
                WriteMessage(tmpFriend.Value.myID, tmpFriend.Value.myName);
            });

            gui_newFPanel.GetComponent<Msgr_FriendListPanel>().initMe(
                tmpFriend.Value.myName,
                tmpText,
                isOnline
                );

        }

    }



    /// <summary>
    /// Hides Yes and No while the server request runs; the dialog keeps showing its text until
    /// DeleteFriendDB closes it.
    /// </summary>
    private void DeleteFriend(int tmpID)
    {
        uiButton_RequestYes.gameObject.SetActive(false);
        uiButton_RequestNo.gameObject.SetActive(false);
        StartCoroutine(DeleteFriendDB(tmpID));
    }

    /// <summary>
    /// Yes runs DeleteFriend with this id, and No just closes the dialog.
    /// </summary>
    private void Friend_Delete_Confirm(int tmpID)
    {
        ui_RequestHeader.text = MyLocale.GetText("MSGR_FriendDeleteHeader");
        ui_RequestMessage.text = MyLocale.GetText("MSGR_FriendDeleteText");

        uiButton_RequestYes.gameObject.SetActive(true);
        uiButton_RequestNo.gameObject.SetActive(true);
        uiButton_RequestOK.gameObject.SetActive(false);

        uiButton_RequestYes.onClick.RemoveAllListeners();
        uiButton_RequestYes.onClick.AddListener(delegate { DeleteFriend(tmpID); });

        uiButton_RequestNo.onClick.RemoveAllListeners();
        uiButton_RequestNo.onClick.AddListener(delegate { uiPanel_Request.SetActive(false); });
        uiPanel_Request.SetActive(true);

    }

    /// <summary>
    /// Does nothing when the target is the current room. From "city" the target scene is loaded
    /// directly; from any other room the target is stored in myGoToRoomName and the room is left. A
    /// target of "city" from another room does nothing.
    /// </summary>
    private void GoToBuddyRoom(string tmpRoom)
    {
        if (tmpRoom != MyGeneralVarsContainer.myCurrentRoomName)
        {
            if (MyGeneralVarsContainer.myCurrentRoomName == "city")
            {
                gameObject.GetComponent<MngrCity>().LoadRoomScene(tmpRoom);
            }
            else
            {
                if (tmpRoom != "city")
                {
                    MyGeneralVarsContainer.myGoToRoomName = tmpRoom;
                    gameObject.GetComponent<MngrLocation>().LeaveRoom();
                }
            }
        }
    }

    /// <summary>
    /// Posts the friend id, and only an "OK" reply removes the friend locally. The dialog closes in
    /// every case.
    /// </summary>
    private IEnumerator DeleteFriendDB(int tmpID)
    {
        WWWForm myForm = new WWWForm();
        myForm.AddField("i", tmpID);

        WWW www = new WWW("https://www.game-server.example/acon/uty_FDel.php?I=" + LoginCredentials.sessionID, myForm);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {

            Debug.Log("Reading AddFriends Data... : " + www.text);


            if (www.text == "OK")
            {
                DeleteBuddyFromList(tmpID);

                yield return null;
            }

        }
        else
        {
            Debug.LogError("RegistrationCheckUsername : " + www.error);
            Debug.LogWarning(www.text);
            Debug.LogWarning(www.responseHeaders);

        }


        uiPanel_Request.SetActive(false);

        yield return null;

    }

    //delete form friends list
    private void DeleteBuddyFromList(int tmpID)
    {
        foreach (KeyValuePair<int, MsgrFriendObject> deletePan in MyGeneralVarsContainer.FriendList)
        {
            if (deletePan.Value.myID == tmpID)
            {
                //SEND IMPROMPTU MESSAGE TO SOMEONE THAT YOU ARE REMOVING FROM FRIENDS
                if (smartFox.BuddyManager.GetBuddyByName(deletePan.Value.myName) != null && smartFox.BuddyManager.GetBuddyByName(deletePan.Value.myName).IsOnline)
                {
                    smartFox.Send(new Sfs2X.Requests.PrivateMessageRequest("#f~r*r", smartFox.BuddyManager.GetBuddyByName(deletePan.Value.myName).Id));
                }
                MyGeneralVarsContainer.FriendList.Remove(deletePan.Key);
                // Breaking right after Remove stops the loop before its enumerator moves on, which
                // a changed Dictionary would not allow.
                break;
            }
        }
        PopulateFriendList();

    }

    //We are deleting someone from our friends list silently 
    public void DeleteBuddyFromListSilent(string tmpName)
    {
        foreach (KeyValuePair<int, MsgrFriendObject> deletePan in MyGeneralVarsContainer.FriendList)
        {
            if (deletePan.Value.myName == tmpName)
            {
                MyGeneralVarsContainer.FriendList.Remove(deletePan.Key);
                break;
            }
        }
    }

    /// <summary>
    /// Replaces FriendList with the server's d elements, keyed by the numeric f attribute, and
    /// requests each name as a buddy; an "e" reply empties the list. An error or a non-XML reply
    /// leaves the list unchanged, and rows are not rebuilt here.
    /// </summary>
    private IEnumerator ReadFriendList()
    {
        Debug.Log(" Start ReadFriendList...");
        WWW www = new WWW("https://www.game-server.example/acon/uty_FLRead.php?I=" + LoginCredentials.sessionID);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {


            Debug.Log("Reading Avatar Data... : " + www.text);

            if (www.text == "e")
            {
                MyGeneralVarsContainer.FriendList.Clear();
            }
            else if (www.text.Length >= 5)
            {

                if (www.text.Substring(0, 5) != "<?xml")
                {
                    //WE GOT SOME SORT OF ERROR RETURNED FROM SERVER
                    Debug.LogError("WWW READ ERROR RETURNED: " + www.text);
                }
                else
                {
                    Debug.Log("Parse XML");
                    xmlDoc.LoadXml(www.text);
                    MyGeneralVarsContainer.FriendList.Clear();

                    foreach (XmlNode node in xmlDoc.SelectNodes("r/d"))
                    {
                        // A repeated f in one reply makes Add throw, which ends the load with only
                        // the entries added so far. AddBuddyRequest is sent even for names already
                        // in the buddy list.
                        MyGeneralVarsContainer.FriendList.Add(int.Parse(node.Attributes.GetNamedItem("f").Value), new MsgrFriendObject(
                            int.Parse(node.Attributes.GetNamedItem("f").Value),
                                node.Attributes.GetNamedItem("n").Value                          
                                  ));

                        smartFox.Send(new AddBuddyRequest(node.Attributes.GetNamedItem("n").Value));

                    }
                    yield return null;
                }
            }
        }
        else
        {
            Debug.LogError("uty_AvtrRead : " + www.error);
            Debug.LogWarning(www.text);
            Debug.LogWarning(www.responseHeaders);
        }

        yield return null;

    }


    private void OnBuddyError(BaseEvent evt)
    {
        
    }
}
