/*
 * Builds a 41 by 41 grid of cell objects under this object and fills every cell with a grass tile
 * turned a random number of quarter-turns. Its helpers load prefabs from Resources, place them on
 * a cell and set flags in that cell's HomePoleClass.itemTypesList. Cells are found with
 * transform.Find on the name "home_x_y" rather than through PolaMngr, so a coordinate outside
 * 0..40 yields a null Transform. Tiles and furniture also go into furniList by name, where a
 * repeated name makes Dictionary.Add throw. CombineMeshes merges child meshes per material as
 * BuildLocalPub does.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildRoom : MonoBehaviour
{

    /// <summary>
    /// prFurni, prFloor and prWall are overwritten by each placer with the prefab it loads, so
    /// Inspector values for them do not survive a placement.
    /// </summary>
    public GameObject prHomePole, prFloor, prWall, prWallDoor, prFurni;

    GameObject tmpPole;

    /// <summary>
    /// Keyed by "floor_x_y" or "furni_x_y"; wall and wall decor objects are not added.
    /// </summary>
    public Dictionary<string, GameObject> furniList = new Dictionary<string, GameObject>() { };
    // Use this for initialization
    public void InitMe()
    {

        DefineSpaceGrid();
        BuildMyRoom();
    }

    void DefineSpaceGrid()
    {

        // Inclusive bounds give 41 by 41 = 1681 cells at height 0, with grid y mapping to world Z.
        for (int i = 0; i <= 40; i++)
        {
            for (int k = 0; k <= 40; k++)
            {
                tmpPole = Instantiate(prHomePole, new Vector3(i, 0, k), Quaternion.identity);
                tmpPole.name = "home_" + i + "_" + k;
                tmpPole.transform.parent = gameObject.transform;

            }
        }
    }

    void BuildMyRoom()
    {

        // Must run after DefineSpaceGrid, since PlacerFLoor finds each cell by name.
        PlacerFLoor(0, 0, 40, 40, "FloorsWalls", "prGrassTile1", "grass");

    }
    /// <summary>
    /// Loads "Prefabs/Furni/{category}/{prefab}" from Resources, places it at height 0.18 on the
    /// cell, turns it tmpRotation quarter-turns about Y (e.g. 3 gives 270 degrees) and flags the
    /// cell "furni"; a missing prefab makes Resources.Load return null and Instantiate throw.
    /// </summary>
    void PlacerFurni(string tmpCategory, string tmpPrefabName, int tmpModelID, int tmpPoleX, int tmpPoleY, float tmpRotation)
    {

        prFurni = Resources.Load("Prefabs/Furni/" + tmpCategory + "/" + tmpPrefabName, typeof(GameObject)) as GameObject;

        tmpPole = Instantiate(prFurni, new Vector3(tmpPoleX, 0.18f, tmpPoleY), Quaternion.identity);
        tmpPole.name = "furni_" + tmpPoleX + "_" + tmpPoleY;
        // Set in world space before parenting; assigning transform.parent afterwards keeps the
        // world position and rotation.
        tmpPole.transform.eulerAngles = new Vector3(0, (tmpRotation * 90), 0);

        Transform activePole = gameObject.transform.Find("home_" + tmpPoleX + "_" + tmpPoleY);

        tmpPole.transform.parent = activePole;
        activePole.GetComponent<HomePoleClass>().itemTypesList["furni"] = true;//itemTypesList

        // A second piece on the same cell repeats the name "furni_x_y" and Add throws, so each
        // cell holds one piece.
        furniList.Add(tmpPole.name, tmpPole);

    }

    /// <summary>
    /// Same placement as PlacerFurni under the name "walldecor_x_y"; it also sets the "furni" flag
    /// but is not recorded in furniList.
    /// </summary>
    void PlacerWallDecor(string tmpCategory, string tmpPrefabName, int tmpModelID, int tmpPoleX, int tmpPoleY, float tmpRotation)
    {

        prFurni = Resources.Load("Prefabs/Furni/" + tmpCategory + "/" + tmpPrefabName, typeof(GameObject)) as GameObject;

        tmpPole = Instantiate(prFurni, new Vector3(tmpPoleX, 0.18f, tmpPoleY), Quaternion.identity);
        tmpPole.name = "walldecor_" + tmpPoleX + "_" + tmpPoleY;
        tmpPole.transform.eulerAngles = new Vector3(0, (tmpRotation * 90), 0);

        Transform activePole = gameObject.transform.Find("home_" + tmpPoleX + "_" + tmpPoleY);

        tmpPole.transform.parent = activePole;
        activePole.GetComponent<HomePoleClass>().itemTypesList["furni"] = true;//itemTypesList

    }

    /// <summary>
    /// Loads the tile prefab once, then places a tile on each cell of the inclusive rectangle whose
    /// "floor" flag is still false, so calling it again over the same area adds nothing.
    /// </summary>
    void PlacerFLoor(int tmpBeginX, int tmpBeginY, int tmpEndX, int tmpEndY, string tmpCategory, string tmpPrefabName, string tmpType)
    {

        prFloor = Resources.Load("Prefabs/Furni/" + tmpCategory + "/" + tmpPrefabName, typeof(GameObject)) as GameObject;
        for (int i = tmpBeginX; i <= tmpEndX; i++)
        {
            for (int j = tmpBeginY; j <= tmpEndY; j++)
            {

                Transform activePole = gameObject.transform.Find("home_" + i + "_" + j);
                if (!activePole.GetComponent<HomePoleClass>().itemTypesList["floor"])//if floor not exist
                {


                    tmpPole = Instantiate(prFloor, new Vector3(i, 0.18f, j), Quaternion.identity);
                    tmpPole.name = "floor_" + i + "_" + j;
                    tmpPole.transform.Find("myName").GetComponent<TextMesh>().text = i + "_" + j;
                    // Random.Range with int arguments excludes the upper bound, so the tile turns
                    // 0, 90, 180 or 270 degrees; with no parent yet, this local rotation equals
                    // the world rotation that parenting keeps.
                    tmpPole.transform.localEulerAngles = new Vector3(0, (Random.Range(0, 4) * 90), 0);

                    tmpPole.transform.parent = activePole;
                    activePole.GetComponent<HomePoleClass>().itemTypesList["floor"] = true;//itemTypesList
                    furniList.Add(tmpPole.name, tmpPole);
                }//end if floor exist
            }//end for
        }

    }

    /// <summary>
    /// tmpType "x" lays walls along X from tmpBegin to tmpEnd at z = tmpFixValue and flags "wallx";
    /// "y" lays them along Z at x = tmpFixValue and flags "wally"; any other value places nothing.
    /// E.g. (0, 3, 5, ..., "x") puts walls on cells (0,5) through (3,5).
    /// </summary>
    void PlacerWall(int tmpBegin, int tmpEnd, int tmpFixValue, string tmpCategory, string tmpPrefabName, int tmpModelID, float tmpRotation, string tmpType)
    {

        prWall = Resources.Load("Prefabs/Furni/" + tmpCategory + "/" + tmpPrefabName, typeof(GameObject)) as GameObject;

        if (tmpType == "x")
        {
            for (int i = tmpBegin; i <= tmpEnd; i++)
            {

                tmpPole = Instantiate(prWall, new Vector3(i, 0.18f, tmpFixValue), Quaternion.identity);
                tmpPole.name = "wallx_" + i + "_" + tmpFixValue;
                tmpPole.transform.eulerAngles = new Vector3(0, (tmpRotation * 90), 0);

                Transform activePole = gameObject.transform.Find("home_" + i + "_" + tmpFixValue);

                tmpPole.transform.parent = activePole;
                activePole.GetComponent<HomePoleClass>().itemTypesList["wallx"] = true;//itemTypesList
            }
        }
        if (tmpType == "y")
        {
            for (int i = tmpBegin; i <= tmpEnd; i++)
            {

                tmpPole = Instantiate(prWall, new Vector3(tmpFixValue, 0.18f, i), Quaternion.identity);
                tmpPole.name = "wally_" + tmpFixValue + "_" + i;
                tmpPole.transform.eulerAngles = new Vector3(0, (tmpRotation * 90), 0);

                Transform activePole = gameObject.transform.Find("home_" + tmpFixValue + "_" + i);

                tmpPole.transform.parent = activePole;
                activePole.GetComponent<HomePoleClass>().itemTypesList["wally"] = true;//itemTypesList

            }
        }

    }



    //combine meshes
    public void CombineMeshes()
    {
        // Same two-pass grouping by material as BuildLocalPub.CombineMeshes; the matrix puts child
        // vertices into this object's local space.
        var myMatrix = gameObject.transform.worldToLocalMatrix;

        // find all meshfilters under us, even if disabled, and make a list
        Dictionary<Material, List<CombineInstance>> combineMap = new Dictionary<Material, List<CombineInstance>>();
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer r in renderers)
        {
            foreach (Material m in r.sharedMaterials)
            {
                if (m != null && !combineMap.ContainsKey(m))
                {
                    combineMap.Add(m, new List<CombineInstance>());
                }
            }
        }

        MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();

        foreach (MeshFilter f in filters)
        {
            if (f.sharedMesh == null) continue;

            // create a combine instance for each submesh of this mesh
            for (int subMeshIndex = 0; subMeshIndex < f.sharedMesh.subMeshCount; subMeshIndex++)
            {
                var ci = new CombineInstance();
                ci.mesh = f.sharedMesh;
                ci.subMeshIndex = subMeshIndex;
                ci.transform = myMatrix * f.transform.localToWorldMatrix;
                combineMap[f.GetComponent<Renderer>().sharedMaterials[subMeshIndex]].Add(ci);
            }

            // disable original mesh
            f.GetComponent<Renderer>().enabled = false;
        }

        // create a child gameobject for each material
        foreach (Material material in combineMap.Keys)
        {
            var go = new GameObject("Combined mesh");
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            // now add a meshfilter
            var filter = go.AddComponent<MeshFilter>();
            filter.mesh.CombineMeshes(combineMap[material].ToArray(), true, true);

            var mr = go.AddComponent<MeshRenderer>();
            mr.material = material;
        }
    }
}
