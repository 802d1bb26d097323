/*
 * Builds character outfits by cloning skinned meshes from a source avatar model onto a body
 * model's skeleton, matching bones by name through a recursive hierarchy search. Each equip made
 * by SetAvatar is stored in equips under its part position. Body meshes an equip covers are hidden
 * and reference-counted in parts, so a mesh reappears only once every equip that hid it through
 * SetAvatar is gone. SetAvatar first removes the equips that the Clash table marks for its
 * position and then builds the new one; ConpartsAvatar removes equips by position directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LantaVio;
using LantaVio.Table;
using LantaVio.Core;

namespace LantaVio {
    // For different specific avatar model's part, we shoule manager it and join it to a main model.
    public class AvatarUtils {
        /// <summary>
        /// Position i holds the mesh name for PartDef value i, because GetPartName indexes this
        /// array with the cast enum value. Matching compares exact strings, including any trailing
        /// space or tab inside an entry.
        /// </summary>
        private static readonly string[] PartMeshName = new string[]
        { 
            "head", "shoulder", "chest", "bigarm", "forearm", "hand", "belly", 
            "crotch", "leg", "knee", "calf", "foot", "sole", "eyes", "hair", 
            "cloth", "upperCloth", "underCloth", "gloves", "shoes", "hairY", "Headdress", "Glasses", "Face", "Necklace", "Cape", "armband", "Bangle", "Belt", "Props\t", "Garters", "Socks",
            "Lcloth", "Luppercloth ", "Lshoes", "Lhand","Lundercloth","allcloth","incloth","outclth"
        };

        /// <summary>
        /// One entry per equipped part: resId is the resource id, equip is the root object created
        /// under the body that holds the cloned meshes, and meshes lists the body meshes this equip
        /// hid so they can be re-shown on removal.
        /// </summary>
        public struct EquipInfo
        {
            public int resId;
            public GameObject equip;
            public List<GameObject> meshes;
        }

        /// <summary>
        /// Hide counter per part index. SetAvatar increments an index for each body mesh it hides,
        /// and removal decrements it, reactivating the mesh at zero. Example: two equips that both
        /// hide "hand" (index 5) leave parts[5] at 2, so removing one of them keeps the hand
        /// hidden.
        /// </summary>
        public static int[] parts = new int[PartMeshName.Length];
        /// <summary>
        /// Keyed by part position, so a position holds at most one equip; Dictionary.Add throws on
        /// a duplicate key.
        /// </summary>
        public static Dictionary<int, EquipInfo> equips = new Dictionary<int, EquipInfo>();

        /// <summary>
        /// Maps a part enum value to its mesh name. An out-of-range value throws inside the try,
        /// the exception is logged as an error, and null is returned.
        /// </summary>
        public static string GetPartName(PartDef part)
        {
            try
            {
                return PartMeshName[(int)part];
            }
            catch (Exception e)
            {
                LogManager.Log(e.ToString(), LogType.Error);
            }
            return null; 
        }
        
        /// <summary>
        /// Linear search by exact name over the entries; returns -1 when nothing matches.
        /// </summary>
        private static int GetPartIndex(GameObject part)
        {
            int index = -1;
            for (int i = 0; i < PartMeshName.Length; i++)
            {
                // Compares against the object's current name, so an object whose name matches no
                // entry gives -1.
                if (PartMeshName[i] == part.name)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }


        // Found a mesh point, should use when you what to replace some part of avator. After that,
        // you should give the mesh a bone attach value.
        public static Transform GetPart(Transform root, string searchName)
        {
            try
            {
                // This is a depth-first, pre-order search: each child's name is tested before its
                // subtree, and the first match in child order wins, while the root itself is never
                // compared. Example: if root has child A, which holds B, and also a direct child
                // B, a search for "B" returns A's B because A comes first.
                foreach (Transform part in root)
                {
                    string name = part.name;
                    if (name == searchName)
                    {
                        return part;
                    }
                    Transform retrievedPart = GetPart(part, searchName);
                    if (null != retrievedPart)
                    {
                        return retrievedPart;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                // Any exception during the walk is logged, and the method then falls through to
                // return null.
                LogManager.Log(e.ToString(), LogType.Error);
            }

            return null;
        }

        /// <summary>
        /// Clones the named part of avatarModel onto bodyModel. It hides any body part with the
        /// same name, creates a new object of that name under the body root with the source mesh
        /// and materials, and rebinds its bones to the body skeleton. There is no try/catch here,
        /// and the result is recorded in neither equips nor parts.
        /// </summary>
        public static void ChangeAvatar(GameObject bodyModel, GameObject avatarModel, string partName)
        {
            Transform avatarPart = GetPart(avatarModel.transform, partName);
            if (avatarPart == null)
            {
                Debug.LogError(string.Format("Avatar Part Not Found: {0}", partName));
                return;
            }
            // The body is searched before the same-named object is created at 214, so this finds
            // the existing body part and not the clone.
            Transform bodyPart = GetPart(bodyModel.transform, partName);
            // The old part is deactivated rather than destroyed, so it stays in the hierarchy.
            if (bodyPart != null)
                bodyPart.gameObject.SetActive(false);

            GameObject go = new GameObject(partName);
            go.transform.parent = bodyModel.transform;
            SkinnedMeshRenderer avatarRenderer = go.AddComponent<SkinnedMeshRenderer>();

            SkinnedMeshRenderer bodyRenderer = avatarPart.GetComponent<SkinnedMeshRenderer>();
            avatarRenderer.sharedMesh = bodyRenderer.sharedMesh;
            avatarRenderer.sharedMaterials = bodyRenderer.sharedMaterials;
            // The new object is passed first as the target, and the source part second as the bone
            // source.
            SetBones(go, avatarPart.gameObject, bodyModel);
        }

        /// <summary>
        /// Rebuilds goBodyPart's bone array from goAvatarPart's bones by looking up each bone's
        /// name under root. Order is kept because the mesh's bone weights refer to bones by array
        /// index. A bone name not found under root leaves a null slot.
        /// </summary>
        public static void SetBones(GameObject goBodyPart, GameObject goAvatarPart, GameObject root)
        {
            SkinnedMeshRenderer bodyRenderer = goBodyPart.GetComponent<SkinnedMeshRenderer>();
            SkinnedMeshRenderer avatarRenderer = goAvatarPart.GetComponent<SkinnedMeshRenderer>();
            Transform[] bones = new Transform[avatarRenderer.bones.Length];
            for (int i = 0; i < avatarRenderer.bones.Length; ++i)
            {
                bones[i] = GetPart(root.transform, avatarRenderer.bones[i].name);
            }
            bodyRenderer.bones = bones;
        }

        //equip
        public static void EquipAvatar(GameObject goBodyRoot, GameObject goAvatarPart, int resId, int partPos, string[] meshName, int[] partsIndex)
        {
            try {
                // Builds an equip the same way SetAvatar does, but it removes no clashing equips,
                // does not increment parts, and does not store the EquipInfo in equips.
                // ConpartsAvatar and HasEquip therefore do not see it. Nothing happens when
                // goAvatarPart is null.
                if (null != goAvatarPart)
                {
                    EquipInfo info = new EquipInfo();
                    info.resId = resId;
                    // This root holds all of the equip's cloned meshes, so destroying it removes
                    // every clone at once.
                    GameObject goNewPart = new GameObject(GetPartName((PartDef)(partPos)));
                    goNewPart.transform.parent = goBodyRoot.transform;

                    // Shader.Find returns null when no shader with that name is loaded.
                    Shader shader = Shader.Find("PQ/PQ_Skin");

                    info.equip = goNewPart;

                    foreach (string name in meshName)
                    {
                        // Empty names are skipped. A child is created for every other name before
                        // the source lookup, so a name missing from the source leaves a child with
                        // an empty renderer.
                        if (name.Length==0)
                            continue;
                        GameObject child = new GameObject(name);
                        child.transform.parent = goNewPart.transform;
                        SkinnedMeshRenderer newRenderer = child.AddComponent<SkinnedMeshRenderer>();
                        Transform avatarPart = GetPart(goAvatarPart.transform, name);
                        SkinnedMeshRenderer avatarRenderer = null != avatarPart ? avatarPart.GetComponent<SkinnedMeshRenderer>() : null;
                        if (null != avatarRenderer)
                        {
                            newRenderer.sharedMesh = avatarRenderer.sharedMesh;
                            newRenderer.sharedMaterials = avatarRenderer.sharedMaterials;

                            // sharedMaterial is the first shared material. Changing it alters that
                            // material asset for every renderer that uses it, the source avatar
                            // included.
                            newRenderer.sharedMaterial.shader = shader;
                            newRenderer.sharedMaterial.SetFloat("_Brightness", 0);

                            Transform[] bones = new Transform[avatarRenderer.bones.Length];
                            for (int i = 0; i < avatarRenderer.bones.Length; ++i)
                            {
                                // Remaps bones by name onto the body skeleton, as SetBones does.
                                bones[i] = GetPart(goBodyRoot.transform, avatarRenderer.bones[i].name);
                            }
                            newRenderer.bones = bones;
                        }
                    }

                    info.meshes = new List<GameObject>();
                    if (partsIndex != null)
                    {
                        foreach (int meshPart in partsIndex)
                        {
                            try
                            {
                                // Zero and negative values are skipped, so index 0 ("head") is
                                // never hidden here.
                                if (meshPart > 0)
                                {
                                    Transform objMesh = GetPart(goBodyRoot.transform, GetPartName((PartDef)meshPart));
                                    if (null != objMesh)
                                    {
                                        info.meshes.Add(objMesh.gameObject);
                                        objMesh.gameObject.SetActive(false);
                                    }
                                }
                            }
                            catch (UnityException e)
                            {
                                LogManager.Log(e.ToString(), LogType.Fatal);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.Log(e.ToString(), LogType.Error);
            }

        }

        /// <summary>
        /// Removes the equips at the given part positions. For each mesh an equip hid, its counter
        /// in parts is decremented, and the mesh is reactivated at zero. The equip root is then
        /// destroyed and the entry removed. A position without an equip is ignored, since Remove on
        /// a missing key does nothing.
        /// </summary>
        public static void ConpartsAvatar(int[] conparts)
        {
            if (conparts!=null && conparts.Length > 0)
            {
                foreach (int conPart in conparts)
                {
                    if (equips.ContainsKey(conPart))
                    {
                        if (equips[conPart].meshes.Count > 0)
                        {
                            foreach (GameObject go in equips[conPart].meshes)
                            {
                                // Unity's overloaded null check also treats destroyed objects as
                                // null, so meshes destroyed elsewhere are skipped.
                                if (null != go)
                                {
                                    int index = -1;
                                    index = GetPartIndex(go);
                                    // The mesh was found by the name PartMeshName holds at the
                                    // index SetAvatar incremented, so looking that name up again
                                    // yields the same counter.
                                    parts[index]--;
                                    if (parts[index] == 0)
                                    {
                                        go.SetActive(true);
                                    }
                                }
                            }
                        }
                        if (null != equips[conPart].equip)
                        {
                            Debug.Log("equips" + equips[conPart].resId);
                            // GameObject.Destroy defers destruction until the end of the current
                            // frame.
                            GameObject.Destroy(equips[conPart].equip);
                        }
                    }

                    equips.Remove(conPart);
                }
            }
        }

        /// <summary>
        /// Equips one part at partPos in two steps. First it removes every equip that the Clash row
        /// for partPos marks (see GetDestoryPart), using the same counter logic as ConpartsAvatar.
        /// Then, only when goAvatarPart is non-null, it clones each named mesh onto goBodyRoot's
        /// skeleton, hides and counts the body meshes listed in partsIndex, and records the result
        /// in equips. With goAvatarPart null, the call only removes clashes.
        /// </summary>
        public static void SetAvatar(GameObject goBodyRoot, GameObject goAvatarPart, int resId, int partPos, string[] meshName = null, int[] partsIndex = null)
        {
            //先删除冲突的装备
            try {
            // Clash removal must run before building, because equips.Add at the end throws if
            // partPos is still a key. The outer catch logs any such exception.
            int[] clashs = GetDestoryPart(partPos);
            if (clashs != null && clashs.Length > 0)
            {
                foreach (int clash in clashs)
                {
                    if (equips.ContainsKey(clash))
                    {
                        if (equips[clash].meshes.Count > 0)
                        {
                            foreach (GameObject go in equips[clash].meshes)
                            {

                                if (null != go)
                                {
                                    Debug.Log("equips[i].meshes::" + go.name);
                                    int index = -1;
                                    index = GetPartIndex(go);
                                    parts[index]--;
                                    if (parts[index] == 0)
                                    {
                                        go.SetActive(true);
                                    }
                                }
                            }
                        }
                        if (null != equips[clash].equip)
                        {
                            Debug.Log("equips" + equips[clash].resId);
                            GameObject.Destroy(equips[clash].equip);
                        }
                    }

                    equips.Remove(clash);
                }
            }
            if (null != goAvatarPart)
            {
                EquipInfo info = new EquipInfo();
                info.resId = resId;
                GameObject goNewPart = new GameObject(GetPartName((PartDef)(partPos)));
                goNewPart.transform.parent = goBodyRoot.transform;

                Shader shader = Shader.Find("PQ/PQ_Skin");
                info.equip = goNewPart;

                // Each non-empty name becomes a child of the equip root. The child gets a copy of
                // the source renderer's mesh and materials, and its bones are remapped by name
                // onto goBodyRoot.
                foreach (string name in meshName)
                {
                    if (name.Length==0)
                        continue;
                    {
                        GameObject child = new GameObject(name);
                        child.transform.parent = goNewPart.transform;
                        SkinnedMeshRenderer newRenderer = child.AddComponent<SkinnedMeshRenderer>();
                        Debug.Log("goAvatarPart:" + goAvatarPart.name);
                        Transform avatarPart = GetPart(goAvatarPart.transform, name);
                        SkinnedMeshRenderer avatarRenderer = null != avatarPart ? avatarPart.GetComponent<SkinnedMeshRenderer>() : null;
                        if (null != avatarRenderer)
                        {
                            Debug.Log("avatarRender:" + newRenderer.name);
                            newRenderer.sharedMesh = avatarRenderer.sharedMesh;
                            newRenderer.sharedMaterials = avatarRenderer.sharedMaterials;

                            newRenderer.sharedMaterial.shader = shader;
                            newRenderer.sharedMaterial.SetFloat("_Brightness", 0);

                            Transform[] bones = new Transform[avatarRenderer.bones.Length];
                            for (int i = 0; i < avatarRenderer.bones.Length; ++i)
                            {
                                bones[i] = GetPart(goBodyRoot.transform, avatarRenderer.bones[i].name);
                            }
                            newRenderer.bones = bones;
                        }
                    }
                }

                info.meshes = new List<GameObject>();
                if (partsIndex != null)
                {
                    foreach (int meshPart in partsIndex)
                    {
                        try{
                            if (meshPart > 0)
                            {
                                Transform objMesh = GetPart(goBodyRoot.transform, GetPartName((PartDef)meshPart));
                                if (null != objMesh)
                                {
                                    info.meshes.Add(objMesh.gameObject);
                                    objMesh.gameObject.SetActive(false);
                                    // Counts this hide, so the mesh is reactivated only after
                                    // every equip that hid it has been removed. Example: a glove
                                    // hiding "hand" raises parts[5] from 0 to 1, and
                                    // ConpartsAvatar on the glove's position brings it back to 0
                                    // and shows the hand.
                                    parts[meshPart]++;
                                }
                            }
                        }
                        catch (UnityException e)
                        {
                            LogManager.Log(e.ToString(), LogType.Fatal);
                        }

                    }
                }


                // The equip is recorded under partPos only after all of its meshes are built.
                equips.Add(partPos, info);
            }
        }
            catch (Exception e)
            {
                LogManager.Log(e.ToString(), LogType.Error);
            }
        }

        /// <summary>
        /// Linear scan over the recorded equips, returning true as soon as one carries the given
        /// resId.
        /// </summary>
        public static bool HasEquip(int resId)
        {
            foreach (KeyValuePair<int, EquipInfo> kvp in equips)
            {
                EquipInfo info = kvp.Value;

                if (info.resId == resId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the text after the last "/". Example: "a/b/c" gives idx 3 and Substring(4, 1),
        /// which is "c"; a path with no "/" gives idx -1 and comes back whole, and a path ending in
        /// "/" gives "".
        /// </summary>
        public static string GetAssetNameFromPath(string path)
        {
            int idx = path.LastIndexOf("/");
            string name = path.Substring(idx + 1, path.Length - idx - 1);
            return name;
        }

        #region 部件冲突列表(冲突则需要删除该部件//-1表示删除)
        /// <summary>
        /// Reads the Clash table row keyed by partPos and returns the indices, not the values, of
        /// the clashparts entries equal to -1. These indices are part positions used as equips
        /// keys. Example: clashparts {0, -1, 3, -1} gives {1, 3}.
        /// </summary>
        public static int[] GetDestoryPart(int partPos)
        {
            List<int> listDestroy = new List<int>();
            Clash clash = Singleton<TablePool>.Instance.GetDataByKey<Clash>(partPos);
            int[] conparts = clash.clashparts;
            Debug.Log("clashparts::" + conparts.Length);
            for (int i = 0; i < conparts.Length; i++)
            {
                if (conparts[i] == -1)
                {
                    listDestroy.Add(i);
                }
            }
            Debug.Log("CLASH::" + clash.ToString());

            return listDestroy.ToArray();
        }
        #endregion
    }

}
