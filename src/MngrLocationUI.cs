/*
 * Wires the location screen's chat input: when editing ends, the text is sent through MngrLocation
 * as a public message and the field is cleared. The MngrLocation reference comes from the object
 * named "MAIN_GAME" in Start, so sending works only after Start has run and that object exists.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

public class MngrLocationUI : MonoBehaviour {

    MngrLocation MngrLocationClass;
    public Text guiCoinsValueText;
    public Text guiCashValueText;
    public Button guiButtonCoins, guiButtonCash, guiButtonLeaveRoom;

    //CHAT INPUT
    private TouchScreenKeyboard keyboard;
    public InputField chatInputField;

    //EMOTICONS
    public Button uiButtonEmote, uiButtonMessenger;

    //TOP BAR
    public GameObject uiPanel_TopBar;
    public GameObject uiPanel_BottomBar;
    public GameObject uiPanel_MessagePopup;
    public Text uiPanel_MessagePopup_Header;
    public Text uiPanel_MessagePopup_Message;
    public Button uiPanel_MessagePopup_ButtonOK;
    //MESSENGER
    public GameObject uiPanel_Messenger;
    public Button uiButton_MessengerClose;

    //AVATAR BUTTONS
    public GameObject uiPanel_AvatarButtons;
    public Text uiPanel_AvatarButtons_Nickname;
    public Button uiButton_RequestFriends;

    //REQUESTS
    public GameObject uiPanel_Request;
    public Text ui_RequestHeader;
    public Text ui_RequestMessage;
    public Button uiButton_RequestYes;
    public Button uiButton_RequestNo;
    public Button uiButton_RequestOK;

    //EMOTICON GUI
    public GameObject uiPanel_Smileys;
    public Button uiButton_Smiley_Cool, uiButton_Smiley_Smile, uiButton_Smiley_Sad, uiButton_Smiley_Angry;

    // Use this for initialization
    void Start () {
        MngrLocationClass = GameObject.Find("MAIN_GAME").GetComponent<MngrLocation>();


        // onEndEdit also fires when the field loses focus, not only on submit, so leaving the
        // field sends its text too.
        chatInputField.onEndEdit.AddListener(delegate { LockInput(chatInputField); });




            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android a touch keyboard object is created up front and hidden at once.
                keyboard = new TouchScreenKeyboard("", TouchScreenKeyboardType.Default, false, false, false, false, "", 160);
                keyboard.active = false;
            }

    }

        void LockInput(InputField myInputField)
        {

            // Text of one character or less is neither sent nor cleared; "hi" (length 2) is sent,
            // while "a" stays in the field.
            if (myInputField.text.Length > 1)
            {
                MngrLocationClass.SFSsendPublicMessage(myInputField.text);
                myInputField.text = "";
                // Off Android, focus goes back to the field so the next message can be typed
                // without clicking it.
                if (Application.platform != RuntimePlatform.Android)
                {
                    myInputField.Select();
                    myInputField.ActivateInputField();
                }
            }



        }
}
