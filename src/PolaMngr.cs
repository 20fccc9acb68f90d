/*
 * Holds one static dictionary mapping object names to GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

public class PolaMngr : MonoBehaviour {

    public static Dictionary<string, GameObject> polaList = new Dictionary<string, GameObject>() { };

}
