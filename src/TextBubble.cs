/*
 * Shows a chat message as a speech bubble over an avatar. initMe sets the text and sizes the
 * three-part background. It then scales the bubble to a tenth and places it on a fixed screen row
 * above the avatar, 2.5 units in front of the camera. Finally it shifts the bubble sideways so it
 * stays within the screen edges. Update keeps a line from the bubble to a point above the avatar,
 * and MoveMe raises it a little each time the manager shifts bubbles.
 */
using UnityEngine;

public class TextBubble : MonoBehaviour {

	public Transform myMSG; 
	
	private Transform transformHead;
	public Transform bgPanel_L, bgPanel_M, bgPanel_R;
	float bgPanelTotalBoundsX;
	
	public GameObject gameCamera;

	public void initMe(string tmpMsg, GameObject tmpAvatar, GameObject tmpParent){
	
		gameCamera = GameObject.Find("CameraInGame");
	
		myMSG.GetComponent<TextMesh>().text = tmpMsg;
		// The middle panel is stretched to the text width, and the two end panels are placed at
		// plus and minus half that width.
		bgPanel_M.localScale = new Vector3(myMSG.GetComponent<Renderer>().bounds.size.x, bgPanel_M.localScale.y, bgPanel_M.localScale.z);
		bgPanel_M.position = new Vector3(myMSG.GetComponent<Renderer>().bounds.size.x/2, 0, 0);
		bgPanel_L.position = new Vector3(bgPanel_M.position.x, 0, 0);
		bgPanel_R.position = new Vector3((-1 * bgPanel_M.position.x), 0, 0);
		
		transformHead = tmpAvatar.transform;
		transform.localScale *= 0.1f;
		
		
		// Measured after the 0.1 scale, so the width matches the bubble as drawn.
		bgPanelTotalBoundsX =	bgPanel_L.GetComponent<Renderer>().bounds.size.x +	bgPanel_M.GetComponent<Renderer>().bounds.size.x +	bgPanel_R.GetComponent<Renderer>().bounds.size.x;
		
		Vector3 screenPoint = gameCamera.GetComponent<Camera>().WorldToScreenPoint(tmpAvatar.transform.position);
		// The row is Screen.height/2 + Screen.height/5 in integer pixels, e.g. 540 + 216 = 756 on
		// a 1080-pixel screen.
		Vector3 targetPos = gameCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(screenPoint.x, (Screen.height/2 + Screen.height/5), 2.5f));
		Vector3 leftP = gameCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, (Screen.height/2 + Screen.height/5), 2.5f));
		Vector3 rightP = gameCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, (Screen.height/2 + Screen.height/5), 2.5f));
		
		transform.position = targetPos;
		transform.parent = tmpParent.transform;
		
		transform.localEulerAngles = new Vector3(0,0,0);
		
		// If the avatar is off screen to the left, the shift is half the bubble width plus the
		// distance past the edge. Near an edge, it is only the shortfall: with a half width of 0.3
		// and 0.1 to the left edge, the shift is -0.2.
		if (screenPoint.x <= 0) {
		
		transform.Translate(-1 * ( (bgPanelTotalBoundsX/2) + Vector3.Distance( targetPos, leftP )), 0, 0, Space.Self);

			// odjedz od lewego + o jego polowe		
		} else if ( screenPoint.x >= Screen.width ) {

			//odjedz o jego połowe + o rightP
		transform.Translate(((bgPanelTotalBoundsX/2) + Vector3.Distance( targetPos, rightP )), 0, 0, Space.Self );
		} else if ( Vector3.Distance( leftP, targetPos ) < (bgPanelTotalBoundsX/2) ) {
			
			// jesli odleglosc od lewego
			transform.Translate(-1 * ((bgPanelTotalBoundsX/2) - Vector3.Distance( targetPos, leftP )), 0, 0, Space.Self);
		} else if (Vector3.Distance( targetPos, rightP ) < (bgPanelTotalBoundsX/2)) {
			
			transform.Translate(((bgPanelTotalBoundsX/2) - Vector3.Distance( targetPos, rightP )), 0, 0, Space.Self );
		}
		
		
	}

	public void MoveMe(){
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 0.04f, transform.localPosition.z);
	}	

	void Update(){
		gameObject.GetComponent<LineRenderer>().SetPosition(0, transform.position);
		// The line runs from the bubble to a point 2.5 above the tracked transform, while it exists.
		if (transformHead != null) gameObject.GetComponent<LineRenderer>().SetPosition(1, new Vector3(transformHead.position.x, transformHead.position.y + 2.5f, transformHead.position.z));
	}
}
