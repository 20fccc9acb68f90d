/*
 * Fills one friend row in the messenger list. initMe writes the nickname and location text and
 * picks a green or red dot sprite by online state. BtnGotoFadeOut dims or restores the
 * go-to-location button. The UI fields must be assigned in the Inspector first.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
 

public class Msgr_FriendListPanel : MonoBehaviour {



    public UnityEngine.UI.Text friendNickName;
    public UnityEngine.UI.Text friendLocation;
    public UnityEngine.UI.Button ui_Btn_GoToLocation;
    public UnityEngine.UI.Button ui_Btn_GoToHome;
    public UnityEngine.UI.Button ui_Btn_WriteMessage;
    public UnityEngine.UI.Button ui_Btn_DeleteFriend;
    public UnityEngine.UI.Image ui_Location_Sprite;

    public void initMe(string tmpNickname, string tmpLocation, bool isOnline) 
    {
        // Sprites are loaded by path from a Resources folder on every call; a path that is not
        // found gives a null sprite.
        if (isOnline)
        {
            ui_Location_Sprite.sprite = Resources.Load<Sprite>("GUI/UI_Sprites/gui_dot_green");
        }
        else
        {
            ui_Location_Sprite.sprite = Resources.Load <Sprite>("GUI/UI_Sprites/gui_dot_red");
        }

        friendLocation.text = tmpLocation;
        friendNickName.text = tmpNickname;
        
    }


    public void BtnGotoFadeOut(int tmpState) 
    {
        // Any state other than 0 restores full opacity; the half alpha only tints the button image
        // and does not make it unclickable.
        if (tmpState == 0) // its button goToRoom and location is home
        {
            ui_Btn_GoToLocation.GetComponent<Image>().color = new Color(1F, 1F, 1F, 0.5f);
        }
        else 
        {
            ui_Btn_GoToLocation.GetComponent<Image>().color = new Color(1F, 1F, 1F, 1f);
        }
    }
        
 
}
