using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
 

/// <summary>
/// Plain data holder, not a MonoBehaviour, so it is built with new.
/// </summary>
public class MsgrFriendObject 
{
    // this class is used to store our friend or message target nick but also relationship status or message Read/unreadState

    public int myID = 0; //detailed idea could be further structured into category IDs
    public string myName; // but simply done by this string tag attribute
    /// <summary>
    /// Not set by the constructor; stays null until the list button is assigned.
    /// </summary>
    public GameObject myListButton; //the messenger list button we will further manipulate



    public MsgrFriendObject(int tmpID, string tmpName)
    {
        myID = tmpID; //detailed idea could be further structured into category IDs
        myName = tmpName; // but simply done by this string tag attribute
    }
}
