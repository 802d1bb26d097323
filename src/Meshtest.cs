/*
 * Merges the skinned meshes under this object into one SkinnedMeshRenderer on the object itself.
 * It collects their bones and shifted bone weights and keeps only the first material.
 */
using UnityEngine;
using System.Collections.Generic;

public class Meshtest : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Includes this object's own SkinnedMeshRenderer if it has one; with none at all, listMat
        // stays empty and listMat[0] below throws.
        SkinnedMeshRenderer[] gameObjects = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        List<CombineInstance> listCombine = new List<CombineInstance>();
        List<Material> listMat = new List<Material>();
        List<Transform> listTrans = new List<Transform>();
        List<BoneWeight> listWeights = new List<BoneWeight>();

        for (int i = 0; i < gameObjects.Length; i++)
        {
             listMat.AddRange(gameObjects[i].materials);
             // Bones are appended in child order, so each mesh's bone indices move by the number of
             // bones before it; the combine below keeps them as they are.
             int boneOffset = listTrans.Count;
             listTrans.AddRange(gameObjects[i].bones);

             // There is one CombineInstance per submesh, and the mesh's weights are appended once
             // per instance too.
             for (int j = 0; j < gameObjects[i].sharedMesh.subMeshCount; j++)
             {
                 CombineInstance ci = new CombineInstance();
                 ci.mesh = gameObjects[i].sharedMesh;
                 ci.subMeshIndex = j;
                 listCombine.Add(ci);
                 foreach (BoneWeight weight in gameObjects[i].sharedMesh.boneWeights)
                 {
                     BoneWeight moved = weight;
                     // For example, if the first mesh has 20 bones, an index of 3 in the second
                     // mesh becomes 23.
                     moved.boneIndex0 += boneOffset;
                     moved.boneIndex1 += boneOffset;
                     moved.boneIndex2 += boneOffset;
                     moved.boneIndex3 += boneOffset;
                     listWeights.Add(moved);
                 }
             }
        }

        SkinnedMeshRenderer mesh = this.gameObject.GetComponent<SkinnedMeshRenderer>();
        if (mesh == null)
        {
            mesh = this.gameObject.AddComponent<SkinnedMeshRenderer>();
        }
        mesh.sharedMesh = new Mesh();
 
        mesh.bones = listTrans.ToArray();
        mesh.materials = new Material[] { listMat[0] };
        mesh.rootBone = this.gameObject.transform;
        // mergeSubMeshes true makes a single submesh to match the one material; useMatrices false
        // keeps each mesh's vertices in its own space.
        mesh.sharedMesh.CombineMeshes(listCombine.ToArray(), true, false);
        // Set after CombineMeshes, once the mesh has its vertices, because the weight count must
        // match the vertex count.
        mesh.sharedMesh.boneWeights = listWeights.ToArray();

	
	}

	// Update is called once per frame
	void Update () {
	}
}
