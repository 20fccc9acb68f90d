/*
 * Rotates both avatar rigs around their local y axis when a press lands on a layer-12 collider
 * seen by the menu camera and then moves sideways. Android uses one touch and other platforms the
 * left mouse button. Update sorts input into press, drag and release, and skips any of them that
 * is over UI. EventClickDown records the press x. EventClickDraging waits out a 10-pixel dead
 * zone, then sets both rigs' yaw from a snapshot of the male rig.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public	class AvatarInPanelDragRotate : MonoBehaviour {

	public	Camera	avtrMenuCam;
	private Ray			ray;
	private	RaycastHit	hit;
	/// <summary>
	/// Set only by a press that hits layer 12 and cleared on release, so a drag that starts
	/// elsewhere rotates nothing.
	/// </summary>
	private	bool		isDragAreaHit;
	private	bool		isDragging;

	private	float			initTouchPosition;
	private	Vector3			avtrInitRotation;

	public	GameObject	myModelRIG_Male;
	public	GameObject	myModelRIG_FeMale;

	private void Update() {

		if(Application.platform == RuntimePlatform.Android) {
			if(Input.touches.Length == 1) {
				if(Input.touches[0].phase == TouchPhase.Began)	{
					if(!EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId)) {
						EventClickDown(Input.touches[0].position);
					}
					return;
				}

				if(Input.touches[0].phase == TouchPhase.Moved	||
				   Input.touches[0].phase == TouchPhase.Stationary) {
					if(!EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId)) {
						EventClickDraging(Input.touches[0].position, Input.touches[0].deltaPosition / 20);
					}
					return;
				}

				if(Input.touches[0].phase == TouchPhase.Ended) {
					// Touch release clears both, as mouse release does.
					isDragging = false;
					isDragAreaHit = false;
					return;
				}
			}
		}

		else {
			if(Input.GetMouseButtonDown(0)) {
				if(!EventSystem.current.IsPointerOverGameObject())	{
					EventClickDown(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
				}
				return;
			}

			if(Input.GetMouseButton(0)) {
				if(!EventSystem.current.IsPointerOverGameObject())	{
					EventClickDraging(new Vector2(Input.mousePosition.x, Input.mousePosition.y), new Vector2(Input.GetAxis ("Mouse X"), Input.GetAxis ("Mouse Y")));
				}
				return;
			}

			if(Input.GetMouseButtonUp(0))	{
				isDragging = false;
				isDragAreaHit = false;
				return;
			}
		}
	}

	private void EventClickDown(Vector2 clickScrPosition) {
		ray	= avtrMenuCam.ScreenPointToRay(clickScrPosition);
		// Casts up to 100 units against layer 12 alone, using the mask 1 << 12.
		if(Physics.Raycast(ray, out hit, 100.0f, 1 << 12)) {
			initTouchPosition = clickScrPosition.x;
			isDragAreaHit = true;
		}
	}

	private void EventClickDraging(Vector2 clickScrPosition, Vector2 dragDelta) {

		if(!isDragging && isDragAreaHit) {
			// The frame that first moves more than 10 pixels from the press only snapshots the
			// male rig's angles, and rotation begins on the next frame.
			if(Mathf.Abs(clickScrPosition.x - initTouchPosition) > 10) {
				isDragging = true;
				avtrInitRotation = myModelRIG_Male.transform.localEulerAngles;
			}
			return;
		}

		if(isDragAreaHit) {
			// The angle is measured from the press, not added up frame by frame: a press at x 500
			// that is now at 420 adds (500 - 420) / 4 = 20 degrees. The female rig takes its
			// angles from the male snapshot too.
			myModelRIG_Male.transform.localEulerAngles =		new Vector3(avtrInitRotation.x, avtrInitRotation.y + ((initTouchPosition - clickScrPosition.x) / 4), avtrInitRotation.z);
			myModelRIG_FeMale.transform.localEulerAngles =		new Vector3(avtrInitRotation.x, avtrInitRotation.y + ((initTouchPosition - clickScrPosition.x) / 4), avtrInitRotation.z);
		}
	}
}
