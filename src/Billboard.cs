/*
 * Draws a textured quad whose mesh it builds and edits itself, in edit mode as well as play mode.
 * Each Update compares the public settings with copies kept from the previous pass and rewrites
 * only what changed: the material copy, vertex positions for the pivot, UVs for the projection and
 * vertex colors. Setting a material adds hidden MeshFilter and MeshRenderer components, or adopts
 * ones already present. Clearing it destroys them, so the mesh-editing steps run only while a
 * material is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Billboard : MonoBehaviour
{
	public Material material;
	/// <summary>
	/// When set, the next Update rescales the object once to the texture's aspect ratio and then
	/// clears the flag, so it acts like a one-shot button.
	/// </summary>
	public bool fitAspect;

	public Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Pivot pivot = Pivot.Center;						// this defines where the vertices are struck. set to 'manual to define the
	public Vector2 manualPivot = new Vector2();				// pivot on your own
	public Projection projectionType = Projection.orthographic;

	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	private Material lastFrameMaterial;
	/// <summary>
	/// Matches the UVs of the default mesh, so orthographic needs no UV rewrite at first.
	/// </summary>
	private Projection lastFrameProjection = Projection.orthographic;
	/// <summary>
	/// Starts outside every pivot, so the first UpdatePivot always shapes the default mesh.
	/// </summary>
	private Vector2 lastFramePivot = new Vector2(-1.0f, -1.0f);
	private Color lastFrameColor = Color.black;
	

	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
		Manual
	}

	public enum Projection
	{
		perspective,
		orthographic
	}
	
	/// <summary>
	/// Runs one Update right away so the quad is shaped before the first frame; without a material,
	/// nothing is created until Update sees one.
	/// </summary>
	void Start()
	{
		if (material != null)
		{
			CreateMeshComponents();
			Update();
		}
	}
	
	void Update()
	{
		UpdateMaterial();
		UpdateAspect();

		// Pivot, projection and color write into meshFilter.sharedMesh, which exists only while a
		// material keeps the components alive.
		if (material != null)
		{
			UpdatePivot();
			UpdateProjection();
			UpdateColor();
		}
	}

	public void FitAspect()
	{
		UpdateAspect(true);
	}

	/// <summary>
	/// Adds only the components that are missing and adopts existing ones as they are; new ones are
	/// hidden from the inspector and get the default quad or a material copy.
	/// </summary>
	private void CreateMeshComponents()
	{
		MeshFilter existingMeshFilter = gameObject.GetComponent<MeshFilter>();			// does there exist a mesh filter already?

		if (meshFilter == null && existingMeshFilter == null)
		{
			meshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
			meshFilter.hideFlags = HideFlags.HideInInspector | HideFlags.NotEditable;
			meshFilter.sharedMesh = GetNewDefaultMesh();
		}
		else if (existingMeshFilter != null)
			meshFilter = existingMeshFilter;

		MeshRenderer existingMeshRenderer = gameObject.GetComponent<MeshRenderer>();	// does there exist a mesh renderer already?

		if (meshRenderer == null && existingMeshRenderer == null)
		{
			meshRenderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
			meshRenderer.hideFlags = HideFlags.HideInInspector | HideFlags.NotEditable;
			InitMaterial();
		}
		else if (existingMeshRenderer != null)
			meshRenderer = existingMeshRenderer;
	}

	/// <summary>
	/// Destroys the held filter and renderer, adopted ones included, and nulls the fields so
	/// CreateMeshComponents can add fresh ones later.
	/// </summary>
	private void ReleaseMeshComponents()
	{
		if (meshFilter != null)
		{
			DestroyImmediate(meshFilter);
			meshFilter = null;
		}

		if (meshRenderer != null)
		{
			DestroyImmediate(meshRenderer);
			meshRenderer = null;
		}
	}

	void UpdateAspect(bool forceFit = false)
	{
		if (fitAspect || forceFit)
		{
			if (material != null)
			{
				Vector3 scale = gameObject.transform.localScale;						// get the local scale
				if (material.mainTexture != null)										// correct only if the material has a texture
					scale.x = scale.y * ((float)material.mainTexture.width / (float)material.mainTexture.height);
				gameObject.transform.localScale = scale;
			}
		}

		fitAspect = false;
	}

	void UpdateMaterial()
	{
		// This is a reference comparison. A change from null creates the components and a change
		// to null releases them; every change makes a fresh material copy.
		if (material != lastFrameMaterial)
		{
			if (lastFrameMaterial == null)						// set the material in the inspector, then add mesh components
				CreateMeshComponents();
			if (material == null)								// set the material in the inspector to null, then remove all mesh components
				ReleaseMeshComponents();

			InitMaterial();
			lastFrameMaterial = material;
		}
	}

	private void InitMaterial()
	{
		if (material != null)
		{
			// The copy keeps the tint below from changing the shared material asset.
			meshRenderer.sharedMaterial = new Material(material);							// create an instance of the material
			meshRenderer.sharedMaterial.color = this.color;
			meshRenderer.sharedMaterial.hideFlags = HideFlags.HideInInspector | HideFlags.NotEditable;
		}
	}

	private void UpdatePivot()
	{
		// The vertex order matches GetNewDefaultMesh. Center (0.5, 0.5) gives corners (-0.5,
		// -0.5), (0.5, -0.5), (-0.5, 0.5) and (0.5, 0.5), which centers the quad on the origin.
		// TopLeft (0, 0) spans x 0 to 1 and y 0 down to -1.
		Vector2 pivotVector = GetPivotVector();

		if (pivotVector != lastFramePivot)
		{
			lastFramePivot = pivotVector;

			Vector3[] new_vert = new Vector3[4];

			new_vert[0] = new Vector3(	0.0f - pivotVector.x, -1.0f + pivotVector.y,  0.0f);
			new_vert[1] = new Vector3(	1.0f - pivotVector.x, -1.0f + pivotVector.y,  0.0f);
			new_vert[2] = new Vector3(	0.0f - pivotVector.x,  0.0f + pivotVector.y,  0.0f);
			new_vert[3] = new Vector3(	1.0f - pivotVector.x,  0.0f + pivotVector.y,  0.0f);

			meshFilter.sharedMesh.vertices = new_vert;
		}
	}

	private void UpdateProjection()
	{
		if (projectionType != lastFrameProjection)
		{
			Vector2[] new_uv = new Vector2[4];
			switch (projectionType)
			{
				case Projection.perspective :
					// Swaps u between left and right vertices, mirroring the texture horizontally.
					new_uv[0] = new Vector2(1.0f, 0.0f);
					new_uv[1] = new Vector2(0.0f, 0.0f);
					new_uv[2] = new Vector2(1.0f, 1.0f);
					new_uv[3] = new Vector2(0.0f, 1.0f);
					break;

				case Projection.orthographic :
					new_uv[0] = new Vector2(0.0f, 0.0f);
					new_uv[1] = new Vector2(1.0f, 0.0f);
					new_uv[2] = new Vector2(0.0f, 1.0f);
					new_uv[3] = new Vector2(1.0f, 1.0f);
					break;

				default :
					break;
			}
			meshFilter.sharedMesh.uv = new_uv;

			lastFrameProjection = projectionType;
		}
	}

	private void UpdateColor()
	{
		// With the white default color and the black starting copy, the first Update writes vertex
		// colors.
		if (lastFrameColor != color)
		{
			lastFrameColor = color;
			Color[] new_colors = new Color[4];
			new_colors[0] = color;
			new_colors[1] = color;
			new_colors[2] = color;
			new_colors[3] = color;
			meshFilter.sharedMesh.colors = new_colors;
		}
	}
	
	/// <summary>
	/// Builds a unit quad from (0,0) to (1,1) with triangles 0-2-1 and 2-3-1 and normals facing -Z.
	/// UVs and normals are set before Global.SolveTangents, which reads them to build the tangents.
	/// </summary>
	private Mesh GetNewDefaultMesh()
	{
		// create a new mesh
		Mesh mesh = new Mesh();

		// calculate the vertices
		Vector3[] newVertices = new Vector3[4];
		newVertices[0] = new Vector3( 0.0f,  0.0f,  0.0f);
		newVertices[1] = new Vector3( 1.0f,  0.0f,  0.0f);
		newVertices[2] = new Vector3( 0.0f,  1.0f,  0.0f);
		newVertices[3] = new Vector3( 1.0f,  1.0f,  0.0f);

		// calculate the triangles
		int[] newTriangles = new int[2 * 3];
		newTriangles[0] = 0;
		newTriangles[1] = 2;
		newTriangles[2] = 1;
		newTriangles[3] = 2;
		newTriangles[4] = 3;
		newTriangles[5] = 1;

		// calculate the normals
		Vector3[] newNormals = new Vector3[4];

		newNormals[0] = -Vector3.forward;
		newNormals[1] = -Vector3.forward;
		newNormals[2] = -Vector3.forward;
		newNormals[3] = -Vector3.forward;

		// calculate the uvs
		Vector2[] newUVs = new Vector2[4];

		newUVs[0] = new Vector2(0, 0);
		newUVs[1] = new Vector2(1, 0);
		newUVs[2] = new Vector2(0, 1);
		newUVs[3] = new Vector2(1, 1);

		// assing to mesh
		mesh.vertices = newVertices;
		mesh.triangles = newTriangles;
		mesh.normals = newNormals;
		mesh.uv = newUVs;
		
		Global.SolveTangents(mesh);

		return mesh;
	}

	/// <summary>
	/// x runs from 0 at the left to 1 at the right, and y from 0 at the top to 1 at the bottom;
	/// Manual and any unknown value use manualPivot.
	/// </summary>
	private Vector2 GetPivotVector()
	{
		switch (pivot)
		{
			case Pivot.TopLeft :
				return new Vector2(0.0f, 0.0f);

			case Pivot.Top :
				return new Vector2(0.5f, 0.0f);

			case Pivot.TopRight :
				return new Vector2(1.0f, 0.0f);

			case Pivot.Left :
				return new Vector2(0.0f, 0.5f);

			case Pivot.Center :
				return new Vector2(0.5f, 0.5f);

			case Pivot.Right :
				return new Vector2(1.0f, 0.5f);

			case Pivot.BottomLeft :
				return new Vector2(0.0f, 1.0f);

			case Pivot.Bottom :
				return new Vector2(0.5f, 1.0f);

			case Pivot.BottomRight :
				return new Vector2(1.0f, 1.0f);

			case Pivot.Manual :
				return manualPivot;

			default :
				return manualPivot;
		}
	}
}
