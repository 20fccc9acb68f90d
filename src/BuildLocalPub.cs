/*
 * Builds a grid of cell objects one unit apart under this object, registers each one by name in
 * the static PolaMngr.polaList, then marks every cell as floor and hands furniture descriptions to
 * the HomePoleClass component of chosen cells. InitMe must run first so that DefineSpaceGrid fills
 * the dictionary before any lookup. Every later placement finds its cell through the key
 * "home_x_y", so a coordinate outside the grid makes the dictionary indexer throw
 * KeyNotFoundException. CombineMeshes is separate and public: it merges child mesh renderers into
 * one combined child per material and hides the originals.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildLocalPub : MonoBehaviour
{

    /// <summary>
    /// Prefab cloned once per grid cell; it must carry HomePoleClass and a child named "myName"
    /// with a TextMesh, since PlacerFLoor and PlacerElement read both.
    /// </summary>
    public GameObject prHomePole;
    public Dictionary<string, GameObject> furniList = new Dictionary<string, GameObject>() { };
    /// <summary>
    /// Scratch reference reused by each instantiation; it holds only the last pole created.
    /// </summary>
    GameObject tmpPole;
    /// <summary>
    /// Passed as the offset for elements that sit exactly on their cell.
    /// </summary>
    Vector3 zeroPosition = new Vector3(0, 0, 0);
    // Use this for initialization
    public void InitMe()
    {

        // Order matters: BuildMyRoom looks cells up in PolaMngr.polaList, which only
        // DefineSpaceGrid fills.
        DefineSpaceGrid();
        BuildMyRoom();
    }

    void DefineSpaceGrid()
    {

        // Clearing first keeps Dictionary.Add from throwing on a repeated "home_x_y" key if InitMe
        // runs again.
        PolaMngr.polaList.Clear();
        // Inclusive bounds give 45 columns (x 0..44) by 43 rows (z 0..42), 1935 cells in all; grid
        // x maps to world X and grid y to world Z, with poles raised to 0.21.
        for (int i = 0; i <= 44; i++)
        {
            for (int k = 0; k <= 42; k++)
            {
                tmpPole = Instantiate(prHomePole, new Vector3(i, 0.21f, k), Quaternion.identity);
                // The name is both the dictionary key and the format PlacerElement and PlacerFLoor
                // look up, e.g. cell (19,16) becomes "home_19_16".
                tmpPole.name = "home_" + i + "_" + k;
                tmpPole.transform.parent = gameObject.transform;
                PolaMngr.polaList.Add(tmpPole.name, tmpPole);
            }
        }
    }

    void BuildMyRoom()
    {
        // Covers the whole grid, so every cell is flagged as floor with click type 1 before any
        // furniture is sent to it.
        PlacerFLoor(0, 0, 44, 42, "FloorsWalls", "prFloorTile1", "floor");

        //type,model,texture,rotation,x,y,offset


        PlacerElement("Accessories", 1, 1, 0, 19, 16, zeroPosition);
        // Same accessory model as the line above, four cells further along y and with rotation 2
        // instead of 0.
        PlacerElement("Accessories", 1, 1, 2, 19, 20, zeroPosition);
        // The only element with a non-zero offset: half a unit toward negative x, passed unchanged
        // to the cell's initMe.
        PlacerElement("Accessories", 2, 1, 0, 20, 7, new Vector3(-0.5f, 0, 0));

        // Średnie Stoły
        PlacerElement("Tables", 1, 3, 0, 15, 23, zeroPosition);
        PlacerElement("Tables", 1, 2, 0, 21, 26, zeroPosition);
        PlacerElement("Tables", 1, 4, 0, 35, 26, zeroPosition);
        PlacerElement("Tables", 1, 1, 0, 25, 18, zeroPosition);

        // Duże stoły
        PlacerElement("Tables", 2, 4, 0, 17, 26, zeroPosition);
        PlacerElement("Tables", 2, 3, 0, 31, 26, zeroPosition);

        //Bar
        PlacerElement("Tables", 4, 1, 2, 8, 10, zeroPosition);
        // The four bar counters sit at x 8, y 10/18/26/34, each with a different rotation from 0
        // to 3; the bar decors and bar chairs below are laid out around these same cells.
        PlacerElement("Tables", 4, 1, 1, 8, 18, zeroPosition);
        PlacerElement("Tables", 4, 1, 3, 8, 26, zeroPosition);
        PlacerElement("Tables", 4, 1, 0, 8, 34, zeroPosition);
        //Bar decors
        PlacerElement("Decors", 1, 1, 1, 8, 10, zeroPosition);
        // Each decor targets the same cell as a bar counter, so that cell's initMe is called
        // twice, once for the table and once for the decor.
        PlacerElement("Decors", 1, 1, 1, 8, 18, zeroPosition);
        PlacerElement("Decors", 1, 1, 1, 8, 26, zeroPosition);
        PlacerElement("Decors", 1, 1, 1, 8, 34, zeroPosition);

        //Low barrel
        PlacerElement("Tables", 3, 1, 1, 31, 34, zeroPosition);
        PlacerElement("Tables", 3, 1, 3, 36, 34, zeroPosition);

        PlacerElement("Tables", 3, 1, 1, 21, 34, zeroPosition);
        PlacerElement("Tables", 3, 1, 3, 15, 34, zeroPosition);

        //Chairs
        // Średnie Stoły
        PlacerElement("Chairs", 1, 1, 0, 29, 12, zeroPosition);
        PlacerElement("Chairs", 1, 1, 2, 29, 14, zeroPosition);
        PlacerElement("Chairs", 1, 1, 0, 29, 16, zeroPosition);
        PlacerElement("Chairs", 1, 1, 2, 29, 18, zeroPosition);

        PlacerElement("Chairs", 1, 1, 1, 30, 20, zeroPosition);
        PlacerElement("Chairs", 1, 1, 3, 32, 20, zeroPosition);

        PlacerElement("Chairs", 2, 1, 0, 25, 17, zeroPosition);
        PlacerElement("Chairs", 2, 2, 1, 24, 18, zeroPosition);
        PlacerElement("Chairs", 2, 1, 2, 25, 19, zeroPosition);
        PlacerElement("Chairs", 2, 2, 3, 26, 18, zeroPosition);

        // Duże stoły
        PlacerElement("Chairs", 2, 2, 0, 15, 22, zeroPosition);
        PlacerElement("Chairs", 2, 2, 2, 15, 24, zeroPosition);
        PlacerElement("Chairs", 2, 3, 3, 16, 23, zeroPosition);
        PlacerElement("Chairs", 2, 2, 0, 17, 25, zeroPosition);

        PlacerElement("Chairs", 2, 1, 3, 18, 26, zeroPosition);
        PlacerElement("Chairs", 2, 1, 1, 16, 26, zeroPosition);
        PlacerElement("Chairs", 2, 1, 0, 21, 25, zeroPosition);
        PlacerElement("Chairs", 2, 3, 3, 22, 26, zeroPosition);
        PlacerElement("Chairs", 2, 3, 1, 20, 26, zeroPosition);

        PlacerElement("Chairs", 2, 3, 0, 31, 25, zeroPosition);
        PlacerElement("Chairs", 2, 2, 3, 32, 26, zeroPosition);
        PlacerElement("Chairs", 2, 2, 1, 30, 26, zeroPosition);
        PlacerElement("Chairs", 2, 2, 0, 35, 25, zeroPosition);
        PlacerElement("Chairs", 2, 3, 3, 36, 26, zeroPosition);
        PlacerElement("Chairs", 2, 3, 1, 34, 26, zeroPosition);

        //Bar chairs
        PlacerElement("Chairs", 3, 1, 0, 8, 9, zeroPosition);
        // Bar chairs ring each counter: for the counter at (8,10), rotation 0 goes to y-1, 1 to
        // x-1, 2 to y+1 and 3 to x+1; the same pattern repeats at y 18, 26 and 34.
        PlacerElement("Chairs", 3, 1, 1, 7, 10, zeroPosition);
        PlacerElement("Chairs", 3, 1, 2, 8, 11, zeroPosition);
        PlacerElement("Chairs", 3, 1, 3, 9, 10, zeroPosition);

        PlacerElement("Chairs", 3, 1, 0, 8, 17, zeroPosition);
        PlacerElement("Chairs", 3, 1, 1, 7, 18, zeroPosition);
        PlacerElement("Chairs", 3, 1, 2, 8, 19, zeroPosition);
        PlacerElement("Chairs", 3, 1, 3, 9, 18, zeroPosition);

        PlacerElement("Chairs", 3, 1, 0, 8, 25, zeroPosition);
        PlacerElement("Chairs", 3, 1, 1, 7, 26, zeroPosition);
        PlacerElement("Chairs", 3, 1, 2, 8, 27, zeroPosition);
        PlacerElement("Chairs", 3, 1, 3, 9, 26, zeroPosition);

        PlacerElement("Chairs", 3, 1, 0, 8, 33, zeroPosition);
        PlacerElement("Chairs", 3, 1, 1, 7, 34, zeroPosition);
        PlacerElement("Chairs", 3, 1, 2, 8, 35, zeroPosition);
        PlacerElement("Chairs", 3, 1, 3, 9, 34, zeroPosition);

        // Low Barrel chair
        PlacerElement("Chairs", 9, 1, 1, 14, 34, zeroPosition);
        // Low barrel chairs flank the barrel tables along x at y 34, rotation 1 on the left cell
        // and 3 on the right; e.g. the table at x 15 gets chairs at x 14 and 16.
        PlacerElement("Chairs", 9, 1, 3, 16, 34, zeroPosition);
        PlacerElement("Chairs", 9, 1, 1, 20, 34, zeroPosition);
        PlacerElement("Chairs", 9, 1, 3, 22, 34, zeroPosition);
        PlacerElement("Chairs", 9, 1, 1, 30, 34, zeroPosition);
        PlacerElement("Chairs", 9, 1, 3, 32, 34, zeroPosition);
        PlacerElement("Chairs", 9, 1, 1, 35, 34, zeroPosition);
        PlacerElement("Chairs", 9, 1, 3, 37, 34, zeroPosition);


        // Orange Chairs 
        PlacerElement("Chairs", 4, 1, 3, 22, 16, zeroPosition);
        PlacerElement("Chairs", 4, 1, 3, 22, 20, zeroPosition);

        //BARREL
        PlacerElement("Chairs", 5, 1, 3, 24, 11, zeroPosition);
        // Models 5 to 8 form an L-shaped seating line: rotation 3 runs down x 24 from y 11 to 9,
        // model 8 sits at the ends (24,8) and (15,8), rotation 0 fills y 8, and rotation 1 runs up
        // x 15 from y 9 to 11.
        PlacerElement("Chairs", 7, 1, 3, 24, 10, zeroPosition);
        PlacerElement("Chairs", 7, 1, 3, 24, 9, zeroPosition);

        PlacerElement("Chairs", 8, 1, 0, 24, 8, zeroPosition);
        PlacerElement("Chairs", 7, 1, 0, 23, 8, zeroPosition);
        PlacerElement("Chairs", 6, 1, 0, 22, 8, zeroPosition);
        PlacerElement("Chairs", 5, 1, 0, 17, 8, zeroPosition);
        PlacerElement("Chairs", 7, 1, 0, 16, 8, zeroPosition);

        PlacerElement("Chairs", 8, 1, 1, 15, 8, zeroPosition);
        PlacerElement("Chairs", 7, 1, 1, 15, 9, zeroPosition);
        PlacerElement("Chairs", 7, 1, 1, 15, 10, zeroPosition);
        PlacerElement("Chairs", 6, 1, 1, 15, 11, zeroPosition);

    }

    /// <summary>
    /// Looks the cell up by its "home_x_y" key and forwards the description to that cell's
    /// HomePoleClass.initMe; the argument order changes there, with the cell coordinates first and
    /// rotation before texture. A coordinate outside 0..44 by 0..42 throws KeyNotFoundException.
    /// </summary>
    void PlacerElement(string tmpType, int tmpModelID, int tmpTexture, int tmpRotation, int tmpPoleX, int tmpPoleY, Vector3 tmpOffset)
    {

        PolaMngr.polaList["home_" + tmpPoleX + "_" + tmpPoleY].GetComponent<HomePoleClass>().initMe(tmpPoleX, tmpPoleY, tmpType, tmpModelID, tmpRotation, tmpTexture, tmpOffset);

    }

    /// <summary>
    /// Labels and flags every cell in the inclusive rectangle; with (0,0,44,42) that is all 1935
    /// cells.
    /// </summary>
    void PlacerFLoor(int tmpBeginX, int tmpBeginY, int tmpEndX, int tmpEndY, string tmpCategory, string tmpPrefabName, string tmpType)
    {


        for (int i = tmpBeginX; i <= tmpEndX; i++)
        {
            for (int j = tmpBeginY; j <= tmpEndY; j++)
            {

                // Writes the cell's coordinates, e.g. "12_7", into the TextMesh of its child
                // "myName"; Transform.Find returns null when that child is missing, which makes
                // GetComponent throw.
                PolaMngr.polaList["home_" + i + "_" + j].transform.Find("myName").GetComponent<TextMesh>().text = i + "_" + j;
                PolaMngr.polaList["home_" + i + "_" + j].GetComponent<HomePoleClass>().itemTypesList["floor"] = true;//itemTypesList
                PolaMngr.polaList["home_" + i + "_" + j].GetComponent<HomePoleClass>().myClickType = 1;//!!! TYLKO PODLOGI MAJA TYP 1, INNE FURNITURE 0

            }
        }
    }



    //combine meshes
    public void CombineMeshes()
    {
        // Captured once: multiplying it by each child's localToWorldMatrix puts every vertex in
        // this object's local space, which is why each combined child is placed at an identity
        // transform below.
        var myMatrix = gameObject.transform.worldToLocalMatrix;

        // find all meshfilters under us, even if disabled, and make a list
        Dictionary<Material, List<CombineInstance>> combineMap = new Dictionary<Material, List<CombineInstance>>();
        // This first pass only collects the distinct non-null shared materials that become the
        // grouping keys; GetComponentsInChildren<T>() with no argument includes this object's own
        // components and skips inactive objects.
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

        // Both arrays are taken before any combined child exists, so the children created at the
        // end are not fed back into this call.
        MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();

        foreach (MeshFilter f in filters)
        {
            if (f.sharedMesh == null) continue;

            // create a combine instance for each submesh of this mesh
            for (int subMeshIndex = 0; subMeshIndex < f.sharedMesh.subMeshCount; subMeshIndex++)
            {
                // Example: a filter whose mesh has two submeshes and whose renderer lists
                // materials A and B yields two instances, submesh 0 in A's group and submesh 1 in
                // B's.
                var ci = new CombineInstance();
                ci.mesh = f.sharedMesh;
                ci.subMeshIndex = subMeshIndex;
                ci.transform = myMatrix * f.transform.localToWorldMatrix;
                // Keyed by the material of the submesh's own slot; each submesh joins the group of
                // that material.
                combineMap[f.GetComponent<Renderer>().sharedMaterials[subMeshIndex]].Add(ci);
            }

            // disable original mesh
            f.GetComponent<Renderer>().enabled = false;
        }

        // create a child gameobject for each material
        foreach (Material material in combineMap.Keys)
        {
            // One child per material, placed at an identity local transform so vertices already
            // expressed in this object's space line up with the originals.
            var go = new GameObject("Combined mesh");
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            // now add a meshfilter
            var filter = go.AddComponent<MeshFilter>();
            // mergeSubMeshes true folds the whole group into one submesh, matching the single
            // material set below, and useMatrices true applies each instance's transform; reading
            // filter.mesh creates a new mesh for this filter.
            filter.mesh.CombineMeshes(combineMap[material].ToArray(), true, true);

            var mr = go.AddComponent<MeshRenderer>();
            mr.material = material;
        }
    }
}
