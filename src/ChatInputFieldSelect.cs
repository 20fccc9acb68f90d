/*
 * Whenever the event system selects the chat input field, calls the location manager's
 * AvatarButtonsShowPanel with false and null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChatInputFieldSelect : MonoBehaviour, ISelectHandler
{
	public MngrLocation MngrLocationClass;
    public void OnSelect(BaseEventData data)
    {
        MngrLocationClass.AvatarButtonsShowPanel(false, null);
    }
}
