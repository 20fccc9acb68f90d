/*
 * Holds chat bubbles in nine slots, placing each new one in slot 1. Shifting moves every bubble up
 * a slot and raises it, and destroys the one that would pass slot 8. It runs on each new message
 * and every 5 seconds while any slot is filled.
 */
using UnityEngine;

public class TextBubbleManager : MonoBehaviour {

	public GameObject prefabTextBubble;
	public GameObject groupTextBubbles;
	
	private GameObject[] bubbleList = new GameObject[9];
	
	
	void Start () {
		for (int i = 0; i<= 8;i++) { bubbleList[i] = null; }
	}
	
	public void DisplayBubble(string senderName, string tMessage, GameObject tAvatarGO)
	{
		GameObject msgBubble = Instantiate(prefabTextBubble);
		
		msgBubble.GetComponent<TextBubble>().initMe(senderName +" : "+ tMessage, tAvatarGO, groupTextBubbles);
		// The timer starts only if every slot was empty, so one repeating timer runs at a time.
		if (CheckBubblesCount()){ 
			InvokeRepeating("BubblesAutoMover", 5f, 5f );
		}
		if (bubbleList[1] != null) BubblesAutoMover();
		
		bubbleList[1] = msgBubble;		
	}
	
	private void BubblesAutoMover(){
		print("podsuwam");
		for (int i = 8; i >= 0; i--) {
			// The last bubble is destroyed before the shift overwrites its slot.
			if (i == 8 && bubbleList[i] != null) Destroy(bubbleList[i]);
			if (i > 1) {
				bubbleList[i] = bubbleList[i - 1];
				bubbleList[i - 1] = null;
			}
			if (bubbleList[i] != null) bubbleList[i].GetComponent<TextBubble>().MoveMe();
			
			}
			if (CheckBubblesCount()){ 
				CancelInvoke("BubblesAutoMover");
			}		
	}
	
	private bool CheckBubblesCount(){
		bool tmpBool = true;
		for (int i = 8; i >= 0; i--) {
			if (bubbleList[i] != null) tmpBool = false;
		}
		return tmpBool;
	}
}
