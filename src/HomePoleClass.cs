/*
 * Builds and tracks the furniture placed on one cell of the home grid, and what clicking that cell
 * does. Awake caches the manager and room components and fills the two lookup tables, so it must
 * run before initMe. initMe turns a folder name and model number into a definition key,
 * instantiates the prefab as a child, and records it in the room's furniList and in this cell's
 * modelsList. It then rotates the item's footprint and writes click type, obstacle state and chair
 * data into every covered cell through PolaMngr.polaList. ImClicked later reads the stored click
 * type to move the avatar.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class HomePoleClass : MonoBehaviour {

	/// <summary>
	/// Marks which of the eight item kinds this cell holds; initMe sets an entry true and only the
	/// table entries are ever read back.
	/// </summary>
	public bool isTaken;
	public int myClickType;
	public Quaternion myChairRotation;
	
	private Vector3 zeroPosition = new Vector3(0, 0, 0);
	
	public Dictionary<string, bool> itemTypesList = new Dictionary<string, bool>();
	private int gridStartX, gridStartY, gridEndX, gridEndY;
	
	private NavMeshObstacle myNavMeshObstacle;
	public Dictionary<string, GameObject> modelsList = new Dictionary<string, GameObject>();
	
	private GameObject prFurni, tmpGO;
	/// <summary>
	/// Maps resource folder names such as "Chairs" to the file and definition prefix such as
	/// "chair".
	/// </summary>
	public Dictionary<string, string> fileNamesList = new Dictionary<string, string>();
	
	private MngrLocation MngrLocationClass;
	private BuildLocalPub BuildRoomClass;

	void Awake () {
		MngrLocationClass = GameObject.Find("MAIN_GAME").GetComponent<MngrLocation>();
		myNavMeshObstacle = GetComponent<NavMeshObstacle>();
		BuildRoomClass = GameObject.Find("ROOM").GetComponent<BuildLocalPub>();
	
		itemTypesList["floor"] = false;
		itemTypesList["wall"] = false;
		itemTypesList["access"] = false;
		itemTypesList["chair"] = false;
		itemTypesList["table"] = false;
		itemTypesList["tableSmall"] = false;
		itemTypesList["decor"] = false;	
		itemTypesList["decorWall"] = false;

		fileNamesList["Floors"] = "floor";
		fileNamesList["Walls"] = "wall";
		fileNamesList["Accessories"] = "access";
		fileNamesList["Chairs"] = "chair";
		fileNamesList["Tables"] = "table";
		fileNamesList["TablesSmall"] = "tableSmall";
		fileNamesList["Decors"] = "decor";
		fileNamesList["DecorsWall"] = "decorWall";

	}
	
	public void initMe(int tmpMyHomePoleX, int tmpMyHomePoleY, string tmpType, int tmpModel, int tmpRotation, int tmpTextureMap, Vector3 tmpOffset) {
		
		// The key is prefix plus model, e.g. "Chairs" and 3 give "chair_3"; an unknown folder or
		// model throws KeyNotFoundException.
		FurniDescrClass tmpFDC = FurniDefinitions.myFurniDefinitions[fileNamesList[tmpType] +"_"+ tmpModel];
		
		itemTypesList[fileNamesList[tmpType]] = true;
		prFurni = Resources.Load("3DModels/FURNI/" +tmpType +"/pref_" + fileNamesList[tmpType] +"_"+ tmpModel, typeof(GameObject)) as GameObject;
        
		tmpGO = Instantiate(prFurni, zeroPosition, Quaternion.identity);

		tmpGO.transform.parent = transform;
		tmpGO.transform.localEulerAngles = new Vector3(0, tmpRotation * 90, 0);
		tmpGO.transform.localPosition = zeroPosition + tmpOffset;

		BuildRoomClass.furniList.Add( (fileNamesList[tmpType] +"_"+ tmpMyHomePoleX + "_"+ tmpMyHomePoleY), prFurni);
		
		// Dictionary.Add throws on a duplicate key, so one cell cannot hold two copies of the same
		// model.
		modelsList.Add((fileNamesList[tmpType] +"_"+ tmpModel), tmpGO);
		
		
		if (tmpFDC.myType != "decor") obstacleTurnOn(tmpFDC.isObstacleOn);

		// Turns the footprint by tmpRotation quarter turns. For a footprint of X 0..1 and Y 0..0,
		// rotation 1 gives X 0..0 and Y -1..0, rotation 2 gives X -1..0, and rotation 3 gives Y
		// 0..1.
		if (tmpRotation == 0) {
			gridStartX = tmpFDC.grid.posStartX;
			gridStartY = tmpFDC.grid.posStartY;
			gridEndX = tmpFDC.grid.posEndX;
			gridEndY = tmpFDC.grid.posEndY; 			
		}
		else if (tmpRotation == 1) {
			gridStartX = tmpFDC.grid.posStartY;
			gridStartY = -1 * tmpFDC.grid.posEndX;
			gridEndX = tmpFDC.grid.posEndY;
			gridEndY = -1 * tmpFDC.grid.posStartX; 					
		}
		else if (tmpRotation == 2) {
			gridStartX = -1 * tmpFDC.grid.posEndX;
			gridStartY = -1 * tmpFDC.grid.posEndY;
			gridEndX = -1 * tmpFDC.grid.posStartX;
			gridEndY = -1 * tmpFDC.grid.posStartY;		
		}
		else if (tmpRotation == 3) {
			gridStartX = -1 * tmpFDC.grid.posEndY;
			gridStartY = tmpFDC.grid.posStartX;
			gridEndX = -1 * tmpFDC.grid.posStartY;
			gridEndY = tmpFDC.grid.posEndX; 					
		}
		
		if (tmpFDC.myType != "decor") {
			// Both bounds are inclusive, and every covered cell must exist as "home_i_j" in
			// PolaMngr.polaList or the lookup throws.
			for(int i = (tmpMyHomePoleX + gridStartX); i <= (tmpMyHomePoleX + gridEndX); i++) {
				for(int j = (tmpMyHomePoleY + gridStartY); j <= (tmpMyHomePoleY + gridEndY); j++) {
				
					PolaMngr.polaList["home_" + i + "_" + j].GetComponent<HomePoleClass>().myClickType = tmpFDC.myClickType;
					
					PolaMngr.polaList["home_" + i + "_" + j].GetComponent<HomePoleClass>().obstacleTurnOn(tmpFDC.isObstacleOn);
					if (tmpFDC.myType == "chair") {
							PolaMngr.polaList["home_" + i + "_" + j].GetComponent<HomePoleClass>().myChairRotation = tmpGO.transform.localRotation;					
							// Chair cells get a slightly taller collider.
							PolaMngr.polaList["home_" + i + "_" + j].GetComponent<BoxCollider>().size = new Vector3(1, 1.1f, 1);
							}
				}
			}
		} 
		
		if (tmpFDC.myType == "decor") { 
			// Decor goes on top of a table already on this cell by taking that table's myHeight as
			// its local y.
			if (itemTypesList["table"] || itemTypesList["tableSmall"]) {
				foreach (KeyValuePair<string, GameObject> pair in modelsList) {
					
					// The five-letter prefix matches both "table_" and "tableSmall_" keys; with
					// several tables, the last one enumerated sets the height.
					if (pair.Key.Substring(0,5) == "table") {	
						tmpGO.transform.localPosition = new Vector3(tmpGO.transform.localPosition.x, FurniDefinitions.myFurniDefinitions[pair.Key].myHeight, tmpGO.transform.localPosition.z);
					}
				}
			}
		}
		
		// The material path adds the texture index, e.g. "chair_3_mat_1".
		tmpGO.GetComponent<FurniPrefab>().myRenderer.material = Resources.Load("3DModels/FURNI/" +tmpType +"/Materials/" + fileNamesList[tmpType] +"_"+ tmpModel +"_mat_"+ tmpTextureMap, typeof(Material))as Material;
		
	}
	
	public void ImClicked() {
		// Click type 0 means the cell ignores clicks.
		if (myClickType != 0) {
			print("imClicked = " +transform.name);	
			MngrLocationClass.MoveAvatar(transform.name, myClickType);
		}
	}

	public void obstacleTurnOn(bool tmpBool){
		myNavMeshObstacle.enabled = tmpBool;
	}
	

}
