/*
 * Holds the label text and thumbnail image of an avatar category button.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MyAvatarPanelButtonCategory : MonoBehaviour
{

    public Text btnLabelMain;
    public Image btnThumbnailMain;

}
