/*
 * Spawns eleven copies of myPrefab at random points inside a cube of ±5 around the world origin,
 * parents them here, and merges their meshes. MeCombine first collects one list per distinct
 * non-null material, then adds each submesh to the list for its own material slot, baking its
 * placement into this object's local space. Each source renderer is hidden, and each material gets
 * a new child holding one combined mesh drawn with that material. The combined children are made
 * after the search of children, so they are never fed back into the merge.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshCombiner : MonoBehaviour {
 
	public GameObject myPrefab;
	private GameObject tmpGO;
	// Use this for initialization
	void Start () {
		
		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;	

		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;	
		
		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;
		
		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;	
		
		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;	
		
		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;

		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;	
		
		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;	
		
		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;	
		
		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;	
		
		tmpGO = Instantiate(myPrefab, new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)), Quaternion.identity);
		tmpGO.transform.parent = transform;

		MeCombine();
		
	}
	
	void MeCombine () {
		// Taking the inverse of this object's world matrix means the baked vertices end up in this
		// object's local space.
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Dictionary<Material, List<CombineInstance>> combineInstanceArrays = new Dictionary<Material, List<CombineInstance>>();
	
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
	
		foreach( MeshRenderer meshRenderer in meshRenderers ) {
			foreach( Material sharedMaterial in meshRenderer.sharedMaterials ) {
				// A material shared by several renderers gets one list, so all its submeshes merge
				// into a single object.
				if( sharedMaterial != null && !combineInstanceArrays.ContainsKey( sharedMaterial ) )
					combineInstanceArrays.Add( sharedMaterial, new List<CombineInstance>() );
			}
		}
	
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
	
		foreach( MeshFilter meshFilter in meshFilters ) {
			if( meshFilter.sharedMesh == null )
				continue;
			
			for( int subMeshIndex = 0; subMeshIndex < meshFilter.sharedMesh.subMeshCount; subMeshIndex++ ) {
				CombineInstance combineInstance;
				
				combineInstance = new CombineInstance();
				combineInstance.mesh = meshFilter.sharedMesh;
				combineInstance.subMeshIndex = subMeshIndex;
				// For example, with this object at world (1,0,0) and a child at world (2,0,0),
				// both unrotated, the vertices are offset by (1,0,0); the combined object sits at
				// local zero, so they draw again at world (2,0,0).
				combineInstance.transform = myTransform * meshFilter.transform.localToWorldMatrix;
					
				// Each submesh joins the group of its own material slot; a null slot throws here.
				combineInstanceArrays[meshFilter.GetComponent<Renderer>().sharedMaterials[subMeshIndex]].Add( combineInstance );
			}
			// Hiding the source keeps the geometry from drawing twice beside its combined copy.
			meshFilter.GetComponent<Renderer>().enabled = false;
		}
		
		foreach( Material material in combineInstanceArrays.Keys ) {
			GameObject go = new GameObject("Combined mesh");
			go.transform.parent = transform;
			
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			
			MeshFilter filter = go.AddComponent<MeshFilter>();
			// mergeSubMeshes true gives one submesh per combined object, which matches its single
			// material; useMatrices true applies the matrices baked above.
			filter.mesh.CombineMeshes( combineInstanceArrays[material].ToArray(), true, true );
			
			MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
			meshRenderer.material = material;
		}
	}
}
