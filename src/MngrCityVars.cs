/*
 * Shared state for city camera and input handling, held only in public fields: raycast results,
 * drag and pan settings, the press position, camera-move flags and offsets, and a user count.
 */
using UnityEngine;

public class MngrCityVars: MonoBehaviour {
	public	string	currentMenuOpen;

	public	Camera	inGameCam;
	public	GameObject	inGameCamHandle;
	public	Ray	ray;
	public	RaycastHit	hit;
	public	bool	isUIclicked;

	public	float	hitX;
	public	float	hitY;
	public	float	hitXoffset;
	public	float	hitYoffset;
	public	Vector3	hitOffsetPoint;

	/// <summary>
	/// These defaults of 15, 10 and 50 apply unless the inspector overrides them.
	/// </summary>
	public	int		camDragTreshold = 15;
	public	int		camMoverDragSpeed = 10;
	public	int		camMoverPanSpeed = 50;

	public	Vector2	initTouchPosition = new Vector2(0.0f,0.0f);

	public	bool	cancelTouchFeedback;

	public	bool	isMovingCam;
	public	Vector3	camMoverOffset;

	public	Vector3	camFacingDirection = new Vector3(36.5f,50.1f,-35.5f);

	public	Vector2	lastMouseScrollPos = new Vector2(0.0f, 0.0f);

	public	int		usersCount;
}
