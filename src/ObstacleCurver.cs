/*
 * Makes this object's NavMeshObstacle carve the navmesh, re-carving after 0.1 units of movement,
 * and enables it at start.
 */
using UnityEngine;
using UnityEngine.AI;

public class ObstacleCurver : MonoBehaviour {

	// Use this for initialization
	void Start () {
		transform.GetComponent<NavMeshObstacle>().carving = true;
		transform.GetComponent<NavMeshObstacle>().carvingMoveThreshold = 0.1f;
		obstacleTurnOn(true);
	}
	
	public void obstacleTurnOn(bool tmpBool){
		transform.GetComponent<NavMeshObstacle>().enabled = tmpBool;
	}

}
