/*
 * Tests Billboard, DisableWithTimer, Global and SplineUtil against the engine stub, each starting
 * from Engine.Reset. Engine.Frame and Engine.Run advance time so that Start and Update run. Near
 * compares vector arrays with the approximate == of Vector3, so float rounding in transforms and
 * mesh work does not fail a test. Quad supplies a unit square mesh as input, and Child builds
 * hierarchies through the parent property.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The classes that need nothing but the engine: Billboard, DisableWithTimer, Global, SplineUtil.
public class BuildTests
{
	/// <summary>
	/// The lengths are checked first so the loop cannot index past either array, and the message
	/// names the vertex that is off.
	/// </summary>
	static void Near(Vector3[] expected, Vector3[] actual)
	{
		Assert.Equal(expected.Length, actual.Length);
		for (int i = 0; i < expected.Length; i++)
			Assert.True(expected[i] == actual[i], "vertex " + i + ": expected " + expected[i] + ", got " + actual[i]);
	}

	/// <summary>
	/// The parent property keeps the world pose, so a child made after its parent has moved stays
	/// where it was created, with a compensating local pose.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// A unit square in the XY plane, with vertices 0 to 3 at (0,0), (1,0), (0,1) and (1,1), split
	/// into triangles 0,2,1 and 2,3,1.
	/// </summary>
	static Mesh Quad()
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) };
		mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
		return mesh;
	}

	/// <summary>
	/// With the default pivot, Start builds a quad centred on the origin (±0.5), with colours from
	/// the color field. The MeshRenderer gets a material distinct from board.material that carries
	/// the colour.
	/// </summary>
	[Fact]
	public void BillboardStartShapesTheQuad()
	{
		Engine.Reset();
		GameObject go = new GameObject("Board");
		Billboard board = go.AddComponent<Billboard>();
		board.material = new Material("board");
		board.color = Color.red;
		Engine.Frame(1f / 60f);

		Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
		Near(new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) }, mesh.vertices);
		Assert.Equal(new[] { 0, 2, 1, 2, 3, 1 }, mesh.triangles);
		Assert.Equal(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) }, mesh.uv);
		Assert.Equal(new[] { Color.red, Color.red, Color.red, Color.red }, mesh.colors);
		Material shown = go.GetComponent<MeshRenderer>().sharedMaterial;
		Assert.NotSame(board.material, shown);
		Assert.Equal(Color.red, shown.color);

		// A TopLeft pivot chosen before Start shapes the fresh quad too.
		Billboard topLeft = new GameObject("TopLeft").AddComponent<Billboard>();
		topLeft.material = board.material;
		topLeft.pivot = Billboard.Pivot.TopLeft;
		Engine.Frame(1f / 60f);
		// A TopLeft pivot puts the origin at the top-left corner, so x runs from 0 to 1 and y from
		// -1 to 0.
		Near(new[] { new Vector3(0, -1, 0), new Vector3(1, -1, 0), new Vector3(0, 0, 0), new Vector3(1, 0, 0) }, topLeft.GetComponent<MeshFilter>().sharedMesh.vertices);
	}

	/// <summary>
	/// The scale (1,3,1) and the 200 x 100 texture are used later by FitAspect.
	/// </summary>
	[Fact]
	public void BillboardPivotProjectionColourAndAspectChangeIt()
	{
		Engine.Reset();
		GameObject go = new GameObject("Board");
		go.transform.localScale = new Vector3(1, 3, 1);
		Billboard board = go.AddComponent<Billboard>();
		board.material = new Material("board");
		board.material.mainTexture = new Texture2D(200, 100);
		Engine.Frame(1f / 60f);
		// This mesh object is fetched once and still shows every later change, so Billboard
		// rewrites its mesh in place rather than building a new one.
		Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;

		board.pivot = Billboard.Pivot.TopRight;
		board.projectionType = Billboard.Projection.perspective;
		board.color = Color.blue;
		Engine.Frame(1f / 60f);
		// With a TopRight pivot both x and y run from -1 to 0, and perspective projection mirrors
		// u, so the uv order becomes (1,0),(0,0),(1,1),(0,1).
		Near(new[] { new Vector3(-1, -1, 0), new Vector3(0, -1, 0), new Vector3(-1, 0, 0), new Vector3(0, 0, 0) }, mesh.vertices);
		Assert.Equal(new[] { new Vector2(1, 0), new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 1) }, mesh.uv);
		Assert.Equal(Color.blue, mesh.colors[3]);

		board.pivot = Billboard.Pivot.Manual;
		board.manualPivot = new Vector2(0.25f, 1f);
		Engine.Frame(1f / 60f);
		// With the manual pivot (0.25, 1), x runs from -0.25 to 0.75, which is one unit starting
		// at minus the pivot's x, and y runs from 0 to 1.
		Near(new[] { new Vector3(-0.25f, 0, 0), new Vector3(0.75f, 0, 0), new Vector3(-0.25f, 1, 0), new Vector3(0.75f, 1, 0) }, mesh.vertices);

		// FitAspect, and the fitAspect flag once: width follows the texture's aspect (200 x 100).
		Assert.Equal(1f, go.transform.localScale.x);
		// The width becomes the height times the texture aspect: 3 × 200 / 100 = 6.
		board.FitAspect();
		Assert.Equal(6f, go.transform.localScale.x);
		go.transform.localScale = new Vector3(1, 2, 1);
		board.fitAspect = true;
		Engine.Frame(1f / 60f);
		// The flag is applied on the next frame with height 2, giving 2 × 2 = 4, and is then reset
		// to false.
		Assert.Equal(4f, go.transform.localScale.x);
		Assert.False(board.fitAspect);

		// No material: the mesh components go.
		board.material = null;
		Engine.Frame(1f / 60f);
		// The overloaded == null shows that both mesh components were destroyed.
		Assert.True(go.GetComponent<MeshFilter>() == null && go.GetComponent<MeshRenderer>() == null);
	}

	[Fact]
	public void DisableWithTimerHidesItsObjectOnceTimeHasRunUnlessAborted()
	{
		Engine.Reset();
		GameObject go = new GameObject("Hint");
		GameObject child = Child(go, "Text");
		DisableWithTimer timer = go.AddComponent<DisableWithTimer>();
		timer.time = 1f;
		// Two seconds pass with no StartTimer, and the object stays active.
		Engine.Run(2f);
		Assert.True(go.active);	// not started

		timer.StartTimer();
		Engine.Run(0.9f);
		Assert.True(go.active);
		// At 0.9 s after starting, the 1 s timer has not fired; by 1.1 s it has.
		Engine.Run(0.2f);
		Assert.False(go.activeSelf);
		// The child's own activeSelf is off too, so the timer deactivates the whole tree and not
		// just the root.
		Assert.False(child.activeSelf);

		go.SetActiveRecursively(true);
		timer.StartTimer();
		Engine.Run(0.5f);
		// The abort comes at 0.5 s, and a further 1 s (1.5 s in all, past the 1 s time) leaves the
		// object active.
		timer.AbortTimer();
		Engine.Run(1f);
		Assert.True(go.active);
	}

	[Fact]
	public void GlobalObjectHelpersKeepLocalPoseAndParent()
	{
		Engine.Reset();
		GameObject parent = new GameObject("Parent");
		parent.layer = 8;
		parent.transform.position = new Vector3(1, 2, 3);
		parent.transform.localScale = new Vector3(2, 2, 2);

		// The parent is at (1,2,3) with scale 2 and layer 8. The empty child takes the layer and
		// an identity local pose, so its world position is the parent's (1,2,3).
		GameObject empty = Global.CreateEmptyGameObject(parent, "Empty");
		Assert.Same(parent.transform, empty.transform.parent);
		Assert.Equal(8, empty.layer);
		Near(new[] { Vector3.zero, Vector3.one, new Vector3(1, 2, 3) }, new[] { empty.transform.localPosition, empty.transform.localScale, empty.transform.position });

		GameObject prefab = new GameObject("Coin");
		prefab.transform.position = new Vector3(5, 0, 0);
		Child(prefab, "Shine");
		// The copy keeps the prefab's name without any suffix, brings its child along, and takes
		// the prefab's position (5,0,0) as its local position, so in the world it sits at (1,2,3)
		// + 2 × (5,0,0) = (11,2,3).
		GameObject coin = Global.InstantiateObject(prefab, parent);
		Assert.Equal("Coin", coin.name);
		Assert.Same(parent.transform, coin.transform.parent);
		Assert.Equal(1, coin.transform.childCount);
		Near(new[] { new Vector3(5, 0, 0) }, new[] { coin.transform.localPosition });
		// A null parent is allowed, and the third argument names the copy.
		Assert.Equal("Named", Global.InstantiateObject(prefab, null, "Named").name);

		GameObject old = Child(parent, "Old");
		old.transform.position = new Vector3(4, 4, 0);
		Child(old, "A");
		Child(old, "B");
		// ReplaceObject moves old's two children to the replacement and puts it under old's parent
		// at old's world position (4,4,0).
		GameObject replacement = Global.ReplaceObject(old, new GameObject("New"), true);
		Assert.Equal(2, replacement.transform.childCount);
		Assert.Same(parent.transform, replacement.transform.parent);
		Near(new[] { new Vector3(4, 4, 0) }, new[] { replacement.transform.position });
		// The old object is checked only after a frame has run.
		Engine.Frame(1f / 60f);
		Assert.True(old == null);
	}

	[Fact]
	public void GlobalHierarchyAndSearchHelpers()
	{
		Engine.Reset();
		GameObject root = new GameObject("Root");
		GameObject a = Child(root, "A"), b = Child(root, "B"), a1 = Child(a, "A1");
		Assert.Equal("Root/A/A1", Global.GetHierarchyName(a1));
		Assert.Equal("<null>", Global.GetHierarchyName(null));
		Assert.Equal(new[] { a, b }, Global.GetChilds(root));
		// The order a, b, a1 is level by level; a depth-first walk would give a, a1, b.
		Assert.Equal(new[] { a, b, a1 }, Global.GetDeepChilds(root));

		MeshFilter onRoot = root.AddComponent<MeshFilter>(), deep = a1.AddComponent<MeshFilter>();
		// By default the search includes the root itself; with false it skips the root and finds
		// the component on the grandchild.
		Assert.Same(onRoot, Global.FindComponentInChilds<MeshFilter>(root));
		Assert.Same(deep, Global.FindComponentInChilds<MeshFilter>(root, false));
		Assert.Equal(new[] { onRoot, deep }, Global.FindComponentsInChilds<MeshFilter>(root));
		Assert.Equal(new[] { deep }, Global.FindComponentsInChilds<MeshFilter>(root, false));
		Assert.Null(Global.FindComponentInChilds<MeshRenderer>(root));

		root.AddComponent<Animation>();
		Animation fader = b.AddComponent<Animation>();
		fader.AddClip(new AnimationClip { name = "FadeIn", length = 1f }, "FadeIn");
		// The root's Animation has no clips and is passed over, and an unknown clip name gives
		// null.
		Assert.Same(fader, Global.FindAnimationByClipNameInChilds(root, "FadeIn"));
		Assert.Null(Global.FindAnimationByClipNameInChilds(root, "FadeOut"));
	}

	/// <summary>
	/// The quad faces -Z. When u runs along +x the tangent is (1,0,0) with w -1. When u and v are
	/// swapped so that u runs along +y, the tangent is (0,1,0) and w flips to +1.
	/// </summary>
	[Fact]
	public void GlobalSolveTangentsFollowsTheUvDirectionAndHandedness()
	{
		Engine.Reset();
		Vector3 n = -Vector3.forward;
		Mesh mesh = Quad();
		mesh.normals = new[] { n, n, n, n };
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		Global.SolveTangents(mesh);
		Assert.All(mesh.tangents, t => Assert.True(t == new Vector4(1, 0, 0, -1), t.ToString()));

		mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 0), new Vector2(1, 1) };
		Global.SolveTangents(mesh);
		Assert.All(mesh.tangents, t => Assert.True(t == new Vector4(0, 1, 0, 1), t.ToString()));
	}

	[Fact]
	public void GlobalListAndEnumHelpers()
	{
		Engine.Reset();
		List<int> odd = new List<int> { 1, 2, 3 };
		// With an odd count the middle element stays in place, and with an even count every
		// element moves.
		Global.InvertList(odd);
		Assert.Equal(new[] { 3, 2, 1 }, odd);
		int[] even = { 1, 2, 3, 4 };
		Global.InvertArray(even);
		Assert.Equal(new[] { 4, 3, 2, 1 }, even);

		Assert.Equal(Billboard.Pivot.TopRight, Global.GetEnumValueByString<Billboard.Pivot>("TopRight"));
		StringWriter log = new StringWriter();
		System.IO.TextWriter old = System.Console.Out;
		// The console is captured because Debug prints there, and the two log lines are checked
		// after it is restored.
		System.Console.SetOut(log);
		try
		{
			// An unknown name is logged and falls back to TopLeft, and a type argument that is not
			// an enum is logged and gives 0.
			Assert.Equal(Billboard.Pivot.TopLeft, Global.GetEnumValueByString<Billboard.Pivot>("Middle"));
			Assert.Equal(0, Global.GetEnumValueByString<int>("1"));
		}
		finally { System.Console.SetOut(old); }
		Assert.Contains("The value 'Middle' wasn't found", log.ToString());
		Assert.Contains("T isn't a valid enum", log.ToString());
	}

	[Fact]
	public void GlobalCombineMeshesMovesEachMeshIntoOne()
	{
		Engine.Reset();
		GameObject parent = new GameObject("Terrain");
		Material[] materials = { new Material("ground") };
		CombineInstance[] parts = new CombineInstance[2];
		parts[0].mesh = Quad();
		parts[0].transform = Matrix4x4.identity;
		parts[1].mesh = Quad();
		parts[1].transform = Matrix4x4.TRS(new Vector3(2, 0, 0), Quaternion.identity, Vector3.one);
		GameObject combined = Global.CombineMeshes(parts, new Global.CombineMeshInfo(materials), parent, "Hills");
		Mesh mesh = combined.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal("Hills_mesh", mesh.name);
		Assert.Same(parent.transform, combined.transform.parent);
		// The second quad is translated 2 along x and its vertices take indices 4 to 7, so vertex
		// 4 is (2,0,0) and vertex 7 is (1,1,0) + (2,0,0) = (3,1,0).
		Near(new[] { new Vector3(2, 0, 0), new Vector3(3, 1, 0) }, new[] { mesh.vertices[4], mesh.vertices[7] });
		// The second quad's triangles 0,2,1,2,3,1 are offset by its first vertex index 4, giving
		// 4,6,5,6,7,5 from the seventh index on.
		Assert.Equal(new[] { 4, 6, 5, 6, 7, 5 }, mesh.triangles[6..]);
		// The combined renderer does not cast shadows, and it uses the materials from
		// CombineMeshInfo as the same objects, not copies.
		Assert.False(combined.GetComponent<MeshRenderer>().castShadows);
		Assert.Same(materials[0], combined.GetComponent<MeshRenderer>().sharedMaterials[0]);

		// From the children of a root, in world space; the used objects deleted.
		GameObject root = new GameObject("Root");
		GameObject left = Child(root, "Left"), right = Child(root, "Right");
		// The children were made while the root was at the origin, so moving the root carries them
		// along: left ends up at (0,10,0) and right at (5,10,0).
		root.transform.position = new Vector3(0, 10, 0);
		right.transform.localPosition = new Vector3(5, 0, 0);
		left.AddComponent<MeshFilter>().sharedMesh = Quad();
		right.AddComponent<MeshFilter>().sharedMesh = Quad();
		mesh = Global.CombineMeshes(root, null, true).GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(8, mesh.vertexCount);
		// Vertex 0 is left's (0,0,0) moved to (0,10,0), and vertex 7 is right's (1,1,0) plus
		// (5,10,0), which gives (6,11,0).
		Near(new[] { new Vector3(0, 10, 0), new Vector3(6, 11, 0) }, new[] { mesh.vertices[0], mesh.vertices[7] });
		// With true, the source objects are already null with no frame run.
		Assert.True(left == null && right == null);
	}

	[Fact]
	public void SplineUtilClampsAndWraps()
	{
		Engine.Reset();
		// Clamping to 0..4 turns -3 into 0 and 7 into 4, and a count of 0 gives -1. Wrapping by 5
		// turns -1 into 4, -5 into 0 and 7 into 2.
		Assert.Equal(new[] { 0, 2, 4, -1 }, new[] { SplineUtil.ClampIndex(-3, 5), SplineUtil.ClampIndex(2, 5), SplineUtil.ClampIndex(7, 5), SplineUtil.ClampIndex(0, 0) });
		Assert.Equal(new[] { 4, 0, 2, 4, 2 }, new[] { SplineUtil.WrapIndex(-1, 5), SplineUtil.WrapIndex(-5, 5), SplineUtil.WrapIndex(2, 5), SplineUtil.WrapIndex(4, 5), SplineUtil.WrapIndex(7, 5) });

		foreach (BaseSpline.SplineWrapMode loop in new[] { BaseSpline.SplineWrapMode.Loop, BaseSpline.SplineWrapMode.Repeat })
			Assert.Equal(new[] { 0.5f, 0.5f, 0f, 0.25f }, Wrap(loop, -2.5f, 2.5f, 1f, 0.25f));
		// PingPong reflects at each end: -0.25 becomes 0.25, 1.25 becomes 0.75, 2.25 becomes 0.25
		// and -1.25 becomes 0.75.
		Assert.Equal(new[] { 0.25f, 0.75f, 0.25f, 0.75f }, Wrap(BaseSpline.SplineWrapMode.PingPong, -0.25f, 1.25f, 2.25f, -1.25f));
		// Once clamps to 0..1, so -0.5 becomes 0 and 3 becomes 1.
		Assert.Equal(new[] { 0f, 1f, 1f, 0.25f }, Wrap(BaseSpline.SplineWrapMode.Once, -0.5f, 3f, 1f, 0.25f));
	}

	/// <summary>
	/// Wraps each position against a length of 1, so the results read directly as fractions.
	/// </summary>
	static float[] Wrap(BaseSpline.SplineWrapMode mode, params float[] positions)
	{
		float[] wrapped = new float[positions.Length];
		for (int i = 0; i < positions.Length; i++)
			wrapped[i] = SplineUtil.WrapPosition(mode, positions[i], 1f);
		return wrapped;
	}
}
