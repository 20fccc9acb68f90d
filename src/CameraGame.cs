/*
 * Turns touch input on Android and iOS, and mouse input on other platforms, into moves of a camera
 * rig and of the player's avatar whenever camLocked is false. Each frame, Update reads input and
 * uses gesture flags that persist between frames to decide whether the input is a tap, a drag, a
 * rotation or a zoom. The helper methods then apply the per-frame difference between
 * screenTouchBegin and screenTouchCurr. Taps raycast into the scene and either send ImClicked to
 * objects on layer 11 or select avatars on layer 13, and panel display and avatar rotation go
 * through MngrLocation. Start must run first, because it resolves the camera, the manager and the
 * scale factor that everything else uses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CameraGame : MonoBehaviour {

 [SerializeField]
 public Text txtStatus;

 [Header("Location MANAGER")]
 public MngrLocation MngrLocationClass;

 [Header("CAMERA for SCREENS")]
 public Camera ScreenCam_1, ScreenCam_2, ScreenCam_3;

 /// <summary>
 /// Taken from GameCamRig in Start; every raycast in Update is cast from this camera.
 /// </summary>
 private Camera GameCam;

 private Ray ray;
 private RaycastHit hit;

 [Header("GAME CAMERAs")]
 public bool camLocked = false;
 public Transform GameCamRig;
 public Transform GameCamRig_Horiz, GameCamRig_Vert;
 private float camMoveStartTime;
 private float camMoveMoveLength;

 private Vector3 camMoveStartPosition, camMoveEndPosition;
 private float camMoveSpeed = 1f;

 private Vector2 screenTouchBegin, screenTouchCurr;
 private float dragDistCurrent;
 /// <summary>
 /// Gesture state kept across frames. In touch mode the reset branch of Update clears it; in mouse
 /// mode it is cleared on each left-button release.
 /// </summary>
 private bool isDragSetUp, isDragging, isTwoFingerSetUp, isCamRotating, isCamZooming, isUIclicked;

 /// <summary>
 /// Pixels a pointer must travel before a press counts as a drag; two-finger input uses the same
 /// value to choose between rotation and zoom.
 /// </summary>
 private float dragDistMinimum = 10f;
 private float dragScaleFix = 0.005f;
 /// <summary>
 /// Set in Start to 1920 divided by the screen width, so a 960-pixel-wide screen gives 2 and a drag
 /// across the same fraction of any screen moves things equally.
 /// </summary>
 private float resolutionScaleFix = 1f;

 /// <summary>
 /// Changed only by the zoom methods; until the first zoom it stays at 15, which CameraDrag uses to
 /// scale drag speed.
 /// </summary>
 private float inGameCamZoomCurrent = 15f;
 /// <summary>
 /// Bounds on the rig's local z; a zoom step whose result is not strictly between them is dropped.
 /// </summary>
 private float inGameCamZoomMin = -46f, inGameCamZoomMax = -10f;
 private float inGameCamPosMaxX = 44f;
 private float inGameCamPosMaxY = 42f;
 private float inGameCamPosRim = 4f;

 private bool isAvatarClicked, isAvatarClickedOther;
 /// <summary>
 /// A second tap on the same other avatar within this many seconds of the recorded time opens the
 /// button panel.
 /// </summary>
 private float isAvatarDoubleClickedOtherTime, isAvatarDoubleClickedOtherInterval = 2f;
 private GameObject myAvatar, otherAvatar, otherAvatarLastClicked;
 private Vector3 myAvatarInitRotation;

 void Start() 
 {
  GameCam = GameCamRig.GetComponent<Camera>();
  // Replaces any value assigned in the inspector with the component on the object named MAIN_GAME.
  MngrLocationClass = GameObject.Find("MAIN_GAME").GetComponent<MngrLocation>();
  myAvatar = MngrLocationClass.myAvatar;

  camMoveStartPosition = GameCamRig_Horiz.position;
  camMoveEndPosition = camMoveStartPosition;
  // The float cast prevents integer division, which would give 0 on screens wider than 1920.
  resolutionScaleFix = (1920 / (float)Screen.width);
 }
	
 void Update () 
 {
  if(camLocked == false)
  {
   if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
   {
    // Two-finger mode reads only touches[0]; the second finger only selects the mode. The first
    // Moved frame stores the start point. Later frames choose rotation once horizontal travel
    // passes dragDistMinimum, otherwise zoom on vertical travel, and that choice holds until the
    // reset branch clears it.
    if(Input.touchCount == 2)		// ROTASJA + zoom
    {
     MngrLocationClass.AvatarButtonsShowPanel(false, null);

     if(Input.touches[0].phase == TouchPhase.Moved)
     {
      if(!isTwoFingerSetUp)
      {
       screenTouchBegin = Input.touches[0].position;
       screenTouchCurr = screenTouchBegin;
       isTwoFingerSetUp = true;
      }
      else
      {
       if(!isCamRotating && !isCamZooming)
       {
        screenTouchCurr = Input.touches[0].position;

        if(Mathf.Abs(screenTouchCurr.x - screenTouchBegin.x) > dragDistMinimum)
        {
         isCamRotating = true;
        }
        else if(Mathf.Abs(screenTouchCurr.y - screenTouchBegin.y) > dragDistMinimum)
        {
         isCamZooming = true;
        }
       }
       else if(isCamRotating)
       {
        // Begin takes the new position while Curr still holds the previous one, so the helper sees
        // previous minus current; Curr then catches up for the next frame.
        screenTouchBegin = Input.touches[0].position;
        RotateInGameCam();
        screenTouchCurr = screenTouchBegin;
       }
       else if(isCamZooming)
       {
        screenTouchBegin = Input.touches[0].position;
        ZoomGameCam();
        screenTouchCurr = screenTouchBegin;
       }
      }
     }
    }
    else if(Input.touchCount == 1 && !isTwoFingerSetUp)		// = DRAG + inne pierdoly
    {
     if(Input.touches[0].phase == TouchPhase.Began)		// = Query touch states
     {
      // A touch that starts over UI sets isUIclicked, which blocks the Moved and Ended handling
      // below until the reset branch runs with no fingers down.
      if(!EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId))
      {
       isDragSetUp = false;
       isDragging = false;
       ray = GameCam.ScreenPointToRay(Input.touches[0].position);

       // The mask 1 << 13 limits the ray to layer 13 within 100 units; a hit there is handled as
       // an avatar.
       if(Physics.Raycast (ray, out hit, 100f, (1 << 13)))
       {
        myAvatar = MngrLocationClass.myAvatar;
        if(myAvatar.name == hit.transform.gameObject.name)		// MY AVATAR
        {
         // Captured so that AvatarDrag can keep the x and z tilt from the moment of the press
         // while changing only the yaw.
         myAvatarInitRotation = myAvatar.transform.rotation.eulerAngles;
         // Rotate-drag is enabled only when myAction is 1; otherwise neither flag is set and a
         // following drag moves the camera instead.
         if(myAvatar.GetComponent<AvatarMain>().myAction == 1)
         {
          isAvatarClicked = true;
          isAvatarClickedOther = false;
         }
        }
        else		// OTHER AVATAR
        {
         isAvatarClicked = false;
         isAvatarClickedOther = true;
         otherAvatar = hit.transform.gameObject;
        }

       }
       else
       {
        MngrLocationClass.AvatarButtonsShowPanel(false, null);
       }
      }
      else
      {
       isUIclicked = true;
      }
     }
     else if(Input.touches[0].phase == TouchPhase.Ended && !isUIclicked)
     {
      if(!isDragging)
      {
       ray = GameCam.ScreenPointToRay(Input.touches[0].position);
       // Layer 13 is tested first with an empty body, so an avatar in front keeps a layer 11
       // object behind it from receiving ImClicked.
       if(Physics.Raycast (ray, out hit, 100f, (1 << 13)))
       {
       }
       else if(Physics.Raycast (ray, out hit, 100f, (1 << 11)))
       {
        hit.transform.gameObject.SendMessage("ImClicked");
       }
       
       // The first tap on a different avatar records it and the time and shows its name. Taps at
       // 10.0 and 11.5 on the same avatar open the panel, while a tap at 12.5 restarts the timer
       // and shows the name again.
       if(isAvatarClickedOther)
       {
        if(otherAvatarLastClicked == otherAvatar)
        {
         if(Time.time - isAvatarDoubleClickedOtherTime <= isAvatarDoubleClickedOtherInterval)
         {
          MngrLocationClass.AvatarButtonsShowPanel(true, otherAvatarLastClicked);
         }
         else
         {
          isAvatarDoubleClickedOtherTime = Time.time;
          otherAvatar.GetComponent<AvatarMain>().DisplayOverheadAvatarName();
         }
        }
        else
        {
         otherAvatarLastClicked = otherAvatar;
         isAvatarDoubleClickedOtherTime = Time.time;
         otherAvatar.GetComponent<AvatarMain>().DisplayOverheadAvatarName();
        }
       }
      }
      else if(isDragging && isAvatarClicked)
      {
       // After the player's own avatar has been turned by a drag, its final yaw and the GetMySFSID
       // result are passed to RotateAvatar once, on release.
       MngrLocationClass.RotateAvatar(myAvatar.transform.rotation.eulerAngles.y, MngrLocationClass.GetMySFSID());
      }
     }
     else if(Input.touches[0].phase == TouchPhase.Moved && !isUIclicked)
     {
      if(!isDragSetUp)
      {
       screenTouchBegin = Input.touches[0].position;
       screenTouchCurr = screenTouchBegin;
       isDragSetUp = true;
       isDragging = false;
      }
      else
      {
       screenTouchCurr = Input.touches[0].position;

       // Distance is measured from the press point only until dragging starts; after that the
       // stored value is no longer updated.
       if(!isDragging)
       {
        dragDistCurrent = Vector2.Distance(screenTouchBegin, screenTouchCurr);
       }

       if(dragDistCurrent > dragDistMinimum && isDragSetUp == true && !isDragging)
       {
        isDragging = true;
        // Moving Begin to the current point when the threshold is crossed keeps the first 10
        // pixels from being applied as a jump.
        screenTouchBegin = screenTouchCurr;
       }
       else if(isDragging)
       {
        if(isAvatarClicked)			// SKRECANIE AVATARA
        {
         AvatarDrag();
        }
        else			// NORMALNE GOSCIE O NIC NIE PROSZA
        {
         CameraDrag();
        }
        // Begin catches up after each step, so the helpers receive only the movement since the
        // previous frame.
        screenTouchBegin = screenTouchCurr;
       }
      }
     }
    }
    else if(Input.touchCount == 0 && isTwoFingerSetUp)
    {
     isTwoFingerSetUp = false;
    }
    else		// RESET-ALL
    {
     // Reached with no touches once the two-finger flag is clear, with three or more touches, or
     // with one touch while the two-finger flag is still set.
     isUIclicked = false;
     isDragSetUp = false;
     isDragging = false;
     isCamZooming = false;
     isCamRotating = false;
     isAvatarClicked = false;
     isAvatarClickedOther = false;
    }

   }																															// = = = ANDROID : IPHONE = = =
   else   // = PC = = MAC =
   {
    // The wheel is checked first, so any frame with wheel movement skips all button handling.
    if(Input.GetAxis("Mouse ScrollWheel") != 0f ) // forward
    {

     ZoomGameCamPC(Input.GetAxis("Mouse ScrollWheel"));

    }
    else if(Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())	// Meczyk pierwszym palcem == STEROWANIE AVATAREM
    {
     // The press frame returns after its raycast, so drag setup happens on a later frame while the
     // button is held.
     isDragSetUp = false;
     isDragging = false;
     ray = GameCam.ScreenPointToRay(Input.mousePosition);
     if(Physics.Raycast (ray, out hit, 100f, (1 << 13)))		// na AVATARa, do skreczenia itp. == mouse
     {
      
      myAvatar = MngrLocationClass.myAvatar;
      if(myAvatar.name == hit.transform.gameObject.name)		// MY AVATAR
      {
       myAvatarInitRotation = myAvatar.transform.rotation.eulerAngles;
       if(myAvatar.GetComponent<AvatarMain>().myAction == 1)
       {
        isAvatarClicked = true;
        isAvatarClickedOther = false;
       }
      }
      else		// OTHER AVATAR
      {
       isAvatarClicked = false;
       isAvatarClickedOther = true;
       otherAvatar = hit.transform.gameObject;
      }

     }
     else		// reszta obiektuw
     {
      MngrLocationClass.AvatarButtonsShowPanel(false, null);
     }
     return;
    }
    else if(!isDragSetUp && Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2) && !EventSystem.current.IsPointerOverGameObject())	// same by by by by by pol-EVENT
    {
     // Once set up, later frames stay in the next branch even if the pointer moves over UI.
     screenTouchBegin = Input.mousePosition;
     screenTouchCurr = screenTouchBegin;
     isDragSetUp = true;
     isDragging = false;
     return;
    }
    else if(isDragSetUp && Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2))		// same by by by by by AFTER DELTA 10 pixels
    {
     screenTouchCurr = Input.mousePosition;

     if(!isDragging)
     {
      dragDistCurrent = Vector2.Distance(screenTouchBegin, screenTouchCurr);
     }

     if(dragDistCurrent > dragDistMinimum && isDragSetUp == true && !isDragging)
     {
      isDragging = true;
      screenTouchBegin = screenTouchCurr;
     }
     else if(isDragging)
     {
      if(isAvatarClicked)			// SKRECANIE AVATARA
      {
       AvatarDrag();
      }
      else			// NORMALNE GOSCIE O NIC NIE PROSZA
      {
       CameraDrag();
      }
      screenTouchBegin = screenTouchCurr;
     }
     return;
    }
    else if(Input.GetMouseButtonDown(1) && !EventSystem.current.IsPointerOverGameObject())
    {
     // Seeds Curr so that the first rotation frame measures from where the right button went down.
     screenTouchCurr = Input.mousePosition;
     return;
    }
    else if(Input.GetMouseButton(1) && !Input.GetMouseButton(0) && !Input.GetMouseButton(2))
    {
     MngrLocationClass.AvatarButtonsShowPanel(false, null);
     screenTouchBegin = Input.mousePosition;
     RotateInGameCam();
     screenTouchCurr = screenTouchBegin;
     return;
    }
    else if(Input.GetMouseButtonUp(0))
    {
     // A release over UI skips the click handling but still clears the flags below.
     if(!isDragging && !EventSystem.current.IsPointerOverGameObject())
     {
      ray = GameCam.ScreenPointToRay(Input.mousePosition);

      if(Physics.Raycast (ray, out hit, 100f, (1 << 13)))
      {
      }
      else if(Physics.Raycast (ray, out hit, 100f, (1 << 11)))
      {
       hit.transform.gameObject.SendMessage("ImClicked");
      }
      
      if(isAvatarClickedOther)
      {
       if(otherAvatarLastClicked == otherAvatar)
       {
        if(Time.time - isAvatarDoubleClickedOtherTime <= isAvatarDoubleClickedOtherInterval)
        {
         MngrLocationClass.AvatarButtonsShowPanel(true, otherAvatarLastClicked);
        }
        else
        {
         isAvatarDoubleClickedOtherTime = Time.time;
         otherAvatar.GetComponent<AvatarMain>().DisplayOverheadAvatarName();
        }
       }
       else
       {
        otherAvatarLastClicked = otherAvatar;
        isAvatarDoubleClickedOtherTime = Time.time;
        otherAvatar.GetComponent<AvatarMain>().DisplayOverheadAvatarName();
       }
      }
     }
     else if(isDragging && isAvatarClicked)
     {
      MngrLocationClass.RotateAvatar(myAvatar.transform.rotation.eulerAngles.y, MngrLocationClass.GetMySFSID());
     }

     isAvatarClicked = false;
     isAvatarClickedOther = false;
     isDragSetUp = false;
     isDragging = false;
    }
   }																																// = = = PC : MAC = = =
  }					// camLocked CHECK
 }		// UPDATE

 /// <summary>
 /// Yaw change is -20 × horizontal pixels × resolutionScaleFix × deltaTime. For example, 10 pixels
 /// at scale 1 and 0.02 s give -4 degrees, so dragging right turns the avatar toward negative yaw.
 /// </summary>
 void AvatarDrag()
 {
  float tmpRotation = (-20f) * (screenTouchCurr.x - screenTouchBegin.x) * resolutionScaleFix * Time.deltaTime;
  myAvatar.transform.rotation = Quaternion.Euler(myAvatarInitRotation.x, myAvatar.transform.rotation.eulerAngles.y + tmpRotation, myAvatarInitRotation.z);
 }

 void ZoomGameCamPC(float tmpAxis)
 {	
  // For example, a wheel value of 0.1 at 0.02 s gives a step of 2 units along local z.
  float tmpZoomStep = tmpAxis * 1000f * Time.deltaTime;
  inGameCamZoomCurrent = GameCamRig.transform.localPosition.z + tmpZoomStep;

  // A step that would land at or beyond -46 or -10 is skipped entirely, so the rig stops short of
  // the bounds rather than being clamped to them.
  if(inGameCamZoomCurrent > inGameCamZoomMin && inGameCamZoomCurrent < inGameCamZoomMax)
  {
   GameCamRig.Translate(new Vector3 (0f, 0f, tmpZoomStep), Space.Self);
  }
 }

 void ZoomGameCam()
 {
  // Receives previous minus current y, so moving the finger down 20 pixels at scale 1 and 0.02 s
  // gives a step of +2 units.
  float tmpZoomStep = (screenTouchCurr.y - screenTouchBegin.y) * 5 * resolutionScaleFix * Time.deltaTime;
  inGameCamZoomCurrent = GameCamRig.transform.localPosition.z + tmpZoomStep;

  if(inGameCamZoomCurrent > inGameCamZoomMin && inGameCamZoomCurrent < inGameCamZoomMax)
  {
   GameCamRig.Translate(new Vector3 (0f, 0f, tmpZoomStep), Space.Self);
  }
 }

 void RotateInGameCam()	//1
 {
  // Turns only the horizontal rig about y; Update passes previous minus current, so the leading
  // minus makes rightward finger travel a positive turn.
  GameCamRig_Horiz.Rotate(new Vector3 (0f, (-(screenTouchCurr.x - screenTouchBegin.x) * 10 * resolutionScaleFix * Time.deltaTime), 0f));
 }

 void CameraDrag()
 {
  // Drag speed grows with zoom distance. At the starting value, |15| × 0.08 = 1.2, so a 100-pixel
  // drag at scale 1 moves the rig 100 × 0.005 × 1.2 = 0.6 units.
  float tmpZoomModifierForDrag = (Mathf.Abs(inGameCamZoomCurrent)) * 0.08f;
  // Screen x maps to the rig's local x and screen y to its local z; the difference is current
  // minus previous, so the negation moves the rig against the finger and the scene appears to
  // follow it.
  GameCamRig_Horiz.Translate(new Vector3 (-(screenTouchCurr.x - screenTouchBegin.x) * dragScaleFix * resolutionScaleFix * tmpZoomModifierForDrag, 0f, -(screenTouchCurr.y - screenTouchBegin.y) * dragScaleFix * resolutionScaleFix * tmpZoomModifierForDrag), Space.Self);

  // Keeps the rig inside the room, inGameCamPosRim units from each edge: x in 4..40 and z in 4..38.
  if(GameCamRig_Horiz.position.x < inGameCamPosRim)
  {
   GameCamRig_Horiz.position = new Vector3(inGameCamPosRim, GameCamRig_Horiz.position.y, GameCamRig_Horiz.position.z);
  }
  if(GameCamRig_Horiz.position.x > inGameCamPosMaxX - inGameCamPosRim)
  {
   GameCamRig_Horiz.position = new Vector3(inGameCamPosMaxX - inGameCamPosRim, GameCamRig_Horiz.position.y, GameCamRig_Horiz.position.z);
  }
  if(GameCamRig_Horiz.position.z < inGameCamPosRim)
  {
   GameCamRig_Horiz.position = new Vector3(GameCamRig_Horiz.position.x, GameCamRig_Horiz.position.y, inGameCamPosRim);
  }
  if(GameCamRig_Horiz.position.z > inGameCamPosMaxY - inGameCamPosRim)
  {
   GameCamRig_Horiz.position = new Vector3(GameCamRig_Horiz.position.x, GameCamRig_Horiz.position.y, inGameCamPosMaxY - inGameCamPosRim);
  }
 }

}
