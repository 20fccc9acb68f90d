/*
 * Fills one message row in the messenger inbox or sent list. initMe keeps the message and sender
 * IDs and writes the nickname, subject and date. It labels the row "From:" or "To:" by mode, then
 * sets the read or new envelope sprite through ChangeReadState. All UI fields must be assigned in
 * the Inspector.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
 

public class Msgr_MsgListPanel : MonoBehaviour {

    /// <summary>
    /// These IDs stay on the row and only initMe sets them here.
    /// </summary>
    public int msgID;
    public int msgSenderID;
    public UnityEngine.UI.Text msg_panel_NickName;
    public UnityEngine.UI.Text msg_panel_Subject;
    public UnityEngine.UI.Text msg_panel_Date;
    public UnityEngine.UI.Text msg_panel_FromToField; // distinguish between sent and recieved messages
    public UnityEngine.UI.Button ui_Btn_DeleteMessage;
    public UnityEngine.UI.Button ui_Btn_OpenMessage;
    public UnityEngine.UI.Image ui_wasRead_Sprite;

    public void initMe(int tMsgID, int tSenderID, string tmpNickname, string tmpSubject, string tmpDate, int tmpRead, int tmpMode) 
    {
        //tmpRead: 0 = read; 1 = unread
        //tmpMode: 1 = inbox; 2 = sent

        //select our message picture based on it being read or not
        if (tmpRead == 0)
        {
            ui_wasRead_Sprite.sprite = Resources.Load<Sprite>("GUI/UI_Sprites/gui_BTN_Msgr_Msg_read");
        }
        else
        {
            ui_wasRead_Sprite.sprite = Resources.Load<Sprite>("GUI/UI_Sprites/gui_BTN_Msgr_Msg_new");
        }

        //are we viewing this in inbox or sentbox?
        if (tmpMode == 1)
        {
            msg_panel_FromToField.text = "From:";
        }
        else 
        {
            // Every mode other than 1, not only 2, lands here and labels the row "To:".
            msg_panel_FromToField.text = "To:";
        }

        //initialize other text fields
        msgID = tMsgID;
        msgSenderID = tSenderID;
        msg_panel_Subject.text = tmpSubject;
        msg_panel_NickName.text = tmpNickname;
        msg_panel_Date.text = tmpDate;

        // Only 0 counts as read; any other value, such as 1 or 5, shows the new-message sprite.
        ChangeReadState(tmpRead);

    }

    private void ChangeReadState(int tmpRead) 
    {
        if (tmpRead == 0)
        {
            ui_wasRead_Sprite.sprite = Resources.Load<Sprite>("GUI/UI_Sprites/gui_BTN_Msgr_Msg_read");
        }
        else
        {
            ui_wasRead_Sprite.sprite = Resources.Load<Sprite>("GUI/UI_Sprites/gui_BTN_Msgr_Msg_new");
        }
    }


        
}
