using UnityEngine;
using System.Collections.Generic;

public class Global
{
	public static GameObject CreateEmptyGameObject(GameObject parent = null, string name = "DEFAULT")
	{
		// store intial local properties
		GameObject gameObject = new GameObject(name);

		Vector3 localPosition = gameObject.transform.localPosition;
		Quaternion localRotation = gameObject.transform.localRotation;
		Vector3 localScale = gameObject.transform.localScale;

		if (parent != null)
		{
			// now do the actual attaching to the parent
			gameObject.transform.parent = parent.transform;
			gameObject.layer = parent.layer;
		}

		// reapply local properties to be local
		gameObject.transform.localPosition = localPosition;
		gameObject.transform.localRotation = localRotation;
		gameObject.transform.localScale = localScale;

		return gameObject;
	}

	public static GameObject InstantiateObject(Object prefab, GameObject parent = null, string name = "")
	{
		// instantiate an object and store it's initial local properties
		GameObject gameObject = Object.Instantiate(prefab) as GameObject;

		Vector3 localPosition = gameObject.transform.localPosition;
		Quaternion localRotation = gameObject.transform.localRotation;
		Vector3 localScale = gameObject.transform.localScale;

		if (parent != null)
		{
			// now do the actual attaching to the parent
			gameObject.transform.parent = parent.transform;
			gameObject.layer = parent.layer;
		}

		// reapply local properties to be local
		gameObject.transform.localPosition = localPosition;
		gameObject.transform.localRotation = localRotation;
		gameObject.transform.localScale = localScale;
		
		// use prefabs name if no name was specified
		gameObject.name = (name == string.Empty ? prefab.name : name);

		return gameObject;
	}

	public static GameObject ReplaceObject(GameObject toReplace, GameObject newObject, bool incurPose = false)
	{
		if (incurPose)
		{
			newObject.transform.position = toReplace.transform.position;
			newObject.transform.rotation = toReplace.transform.rotation;
		}

		while (toReplace.transform.childCount > 0)
		{
			// take ownership to all children of the toReplace GameObject
			toReplace.transform.GetChild(0).parent = newObject.transform;
		}

		// replace objects and destroy GameObject to be replaced
		newObject.transform.parent = toReplace.transform.parent;
		Object.DestroyObject(toReplace);

		return newObject;
	}

	public static string GetHierarchyName(GameObject hierarchyObject)
	{
		if (hierarchyObject == null)
			return "<null>";

		string name = hierarchyObject.name;
		for (Transform parent = hierarchyObject.transform.parent; parent != null; parent = parent.parent)
		{
			name = name.Insert(0, parent.gameObject.name + "/");
		}

		return name;
	}

	public static GameObject[] GetDeepChilds(GameObject parent = null)
	{
		List<GameObject> childList = new List<GameObject>();
		childList.AddRange(GetChilds(parent));
		for (int i=0; i < childList.Count; ++i)
		{
			childList.AddRange(GetChilds(childList[i]));
		}

		return childList.ToArray();
	}

	public static GameObject[] GetChilds(GameObject parent)
	{
		GameObject[] childs = new GameObject[parent.transform.GetChildCount()];
		for (int i=0; i < childs.Length; ++i)
		{
			childs[i] = parent.transform.GetChild(i).gameObject;
		}

		return childs;
	}

	public static T FindComponentInChilds<T>(GameObject parent, bool searchAlsoInParent = true) where T : Component
	{
		if (searchAlsoInParent)
		{
			// we're done, if we already found the component in ourself
			T inParent = parent.GetComponent<T>();
			if (inParent != null)
				return inParent;
		}

		// now look in all childs and our childs childs
		GameObject[] childs = GetDeepChilds(parent);
		for (int i=0; i < childs.Length; ++i)
		{
			T component = childs[i].GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}

		return null;
	}

	public static T[] FindComponentsInChilds<T>(GameObject parent, bool searchAlsoInParent = true) where T : Component
	{
		List<T> list = new List<T>();
		if (searchAlsoInParent)
		{
			// add the component if it was found
			T component = parent.GetComponent<T>();
			if (component != null)
				list.Add(component);
		}

		// search in all childs and childs childs
		GameObject[] childs = GetDeepChilds(parent);
		for (int i=0; i < childs.Length; ++i)
		{
			T component = childs[i].GetComponent<T>();
			if (component != null)
			{
				list.Add(component);
			}
		}

		return list.ToArray();
	}

	public static Animation FindAnimationByClipNameInChilds(GameObject parent, string clipname, bool searchAlsoInParent = true)
	{
		if (searchAlsoInParent)
		{
			// we're done, if we already found the component in ourself
			Animation inParent = parent.animation;
			if ((inParent != null) && inParent.GetClip(clipname))
				return inParent;
		}

		// now look in all childs and our childs childs
		GameObject[] childs = GetDeepChilds(parent);
		for (int i=0; i < childs.Length; ++i)
		{
			Animation component = childs[i].animation;
			if (component != null && component.GetClip(clipname) != null)
			{
				return component;
			}
		}

		return null;
	}

#region world space functions

	public static void SolveTangents(Mesh mesh)
	{
		int triangleCount = mesh.triangles.Length / 3;
		int vertexCount = mesh.vertices.Length;

		Vector3[] tan1 = new Vector3[vertexCount];
		Vector3[] tan2 = new Vector3[vertexCount];
		
		Vector4[] tangents = new Vector4[vertexCount];
		
		for (long a = 0; a < triangleCount * 3; a += 3)
		{
			long i1 = mesh.triangles[a + 0];
			long i2 = mesh.triangles[a + 1];
			long i3 = mesh.triangles[a + 2];

			Vector3 v1 = mesh.vertices[i1];
			Vector3 v2 = mesh.vertices[i2];
			Vector3 v3 = mesh.vertices[i3];

			Vector2 w1 = mesh.uv[i1];
			Vector2 w2 = mesh.uv[i2];
			Vector2 w3 = mesh.uv[i3];

			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;

			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;

			float r = 1.0f / (s1 * t2 - s2 * t1);

			Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
			Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

			tan1[i1] += sdir;
			tan1[i2] += sdir;
			tan1[i3] += sdir;

			tan2[i1] += tdir;
			tan2[i2] += tdir;
			tan2[i3] += tdir;
		}

		for (long a = 0; a < vertexCount; ++a)
		{
			Vector3 n = mesh.normals[a];
			Vector3 t = tan1[a];

			// Gram-Schmidt orthogonalize
			Vector3 tangent = (t - n * Vector3.Dot(n, t)).normalized;
			tangents[a] = new Vector4(tangent.x, tangent.y, tangent.z);
			// Calculate handedness
			tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
		}
		
		mesh.tangents = tangents;
	}

	public static void InvertList<T>(List<T> destList)
	{
		if (destList == null)
			return;
		if (destList.Count <= 1)
			return;

		int length = destList.Count;
		int halfCount = destList.Count / 2;
		for (int i = 0; i < halfCount; ++i)
		{
			int j = length - i - 1;

			T tmp = destList[i];
			destList[i] = destList[j];
			destList[j] = tmp;
		}
	}

	public static void InvertArray<T>(T[] destArray)
	{
		if (destArray == null)
			return;
		if (destArray.Length <= 1)
			return;

		int length = destArray.Length;
		int halfCount = destArray.Length / 2;
		for (int i = 0; i < halfCount; ++i)
		{
			int j = length - i - 1;

			T tmp = destArray[i];
			destArray[i] = destArray[j];
			destArray[j] = tmp;
		}
	}

	public static T GetEnumValueByString<T>(string enumValueString)
	{
		try
		{
			foreach (T enumValue in System.Enum.GetValues(typeof(T)))
			{
				if (enumValueString == enumValue.ToString())
					return enumValue;
			}

			Debug.Log("Global.GetEnumValueByString(): The value '" + enumValueString + "' wasn't found in this enum.");
		}
		catch
		{
			Debug.Log("Global.GetEnumValueByString(): T isn't a valid enum.");
		}

		return default(T);
	}

	public static bool IsMobileDevice()
	{
#if UNITY_EDITOR
		return false;
#else
		#if UNITY_ANDROID || UNITY_IOS
		return true;
		#else
		return false;
		#endif
#endif
	}

#endregion

#region string transformations

	public static string GetDisplayedFloat(float value)
	{
		return string.Format("{0:0.0}", value);
	}

#endregion

#region mesh methods

	[System.Serializable]
	public class CombineMeshInfo
	{
		public bool					castShadows			= false;
		public bool					receiveShadows		= false;
		public Material[]			materials			= null;
		public bool					mergeSubMeshes		= true;

		public CombineMeshInfo() {}
		public CombineMeshInfo(	Material[] materials, bool mergeSubMeshes = true,
								bool castShadows = false, bool receiveShadows = false)
		{
			this.materials = materials;
			this.castShadows = castShadows;
			this.receiveShadows = receiveShadows;
			this.mergeSubMeshes = mergeSubMeshes;
		}
	}

	public static GameObject CombineMeshes (CombineInstance[] meshes, CombineMeshInfo meshInfo = null, GameObject parent = null, string name = "DEFAULT") 
	{
		Mesh mesh = new Mesh ();
		mesh.CombineMeshes (meshes, meshInfo != null ? meshInfo.mergeSubMeshes : true);
		mesh.name = name + "_mesh";

		GameObject meshObject = CreateEmptyGameObject(parent, name);
		MeshFilter meshFilter = meshObject.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = meshObject.AddComponent<MeshRenderer>();

		meshFilter.mesh = mesh;

		if (meshInfo != null)
		{
			meshRenderer.castShadows = meshInfo.castShadows;
			meshRenderer.receiveShadows = meshInfo.receiveShadows;
			meshRenderer.materials = meshInfo.materials;
		}
		
		return meshObject;
	}

	// creates a new gameone mesh object (and does not delete the mesh objects found in the rootObject)
	public static GameObject CombineMeshes (GameObject rootObject, CombineMeshInfo meshInfo = null, bool deleteAddedMeshObjects = false, GameObject parent = null, string name = "DEFAULT") 
	{
		List<MeshFilter> meshList = new List<MeshFilter>();
		GameObject[] childs = Global.GetDeepChilds(rootObject);
		
		for (int i=0; i < childs.Length; ++i)
		{
			MeshFilter meshFilter = childs[i].GetComponent<MeshFilter>();
			if (meshFilter != null && meshFilter.sharedMesh != null)
			{
				meshList.Add(meshFilter);
			}
		}

		Mesh mesh = new Mesh();
		CombineInstance[] meshes = new CombineInstance[meshList.Count];
		
		for (int i=0; i < meshes.Length; ++i)
		{
			meshes[i].mesh = meshList[i].sharedMesh;
			meshes[i].transform = meshList[i].transform.localToWorldMatrix;
		}
		mesh.CombineMeshes(meshes);
		mesh.name = name + "_mesh";

		GameObject meshObject = CreateEmptyGameObject(parent, name);
		MeshFilter meshFilterOfMeshObject = meshObject.AddComponent<MeshFilter>();
		MeshRenderer meshRendererOfMeshObject = meshObject.AddComponent<MeshRenderer>();
		
		meshFilterOfMeshObject.mesh = mesh;
		
		if (meshInfo != null)
		{
			meshRendererOfMeshObject.castShadows = meshInfo.castShadows;
			meshRendererOfMeshObject.receiveShadows = meshInfo.receiveShadows;
			meshRendererOfMeshObject.materials = meshInfo.materials;
		}
		
		if (deleteAddedMeshObjects)
		{
			// delete the childs where we utilized the mesh
			// considering, that there are no other components utilizing the mesh object, we only want to delete the mesh object
			for (int i=0; i < meshList.Count; ++i)
			{
				if (meshList[i] != null && meshList[i].gameObject != meshObject)
					Object.DestroyImmediate(meshList[i].gameObject);
			}
		}
		
		return meshObject;
	}

#endregion
}
