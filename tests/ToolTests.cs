/*
 * Tests tool components, each in a scene built by a callback, registered as level 5 and loaded at
 * once. The constructor and Dispose both reset the engine, so no objects, levels or input carry
 * over between tests. Each test builds its objects inside the callback, advances time with
 * Engine.Frame or Engine.Run, and then checks positions and states. Each test ends by requiring
 * that no error was logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The tool components, each in a small scene of its own (no game scenes).</summary>
public class ToolTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test.
    /// </summary>
    public ToolTests()
    {
        Engine.Reset();
        // Zeroed here because every test ends by asserting the count is still 0.
        Debug.ErrorCount = 0;
    }

    public void Dispose()
    {
        Engine.Reset();
    }

    /// <summary>
    /// The tests read the fields assigned inside `build` right after this returns, so they rely on
    /// `build` having run during this load.
    /// </summary>
    static void Scene(Action build)
    {
        Engine.RegisterLevel(5, build);
        Engine.LoadLevelNow(5);
    }

    static GameObject At(string name, Transform parent, float x, float y, float z = 0f)
    {
        GameObject go = new GameObject(name);
        // With `false` the position below is local to the parent; a null parent leaves the object
        // at the root.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static IEnumerable<Transform> Children(Transform parent)
    {
        // Lists only direct children, in index order.
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Vectors count as equal when they are less than 0.001 apart.
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
    }

    [Fact]
    public void TargetCameraOrbitsOnQAndEAndMovesOnTheAxes()
    {
        TargetCamera rig = null;
        Camera camera = null;
        Scene(() =>
        {
            rig = new GameObject("CameraRig").AddComponent<TargetCamera>();
            camera = At("Camera", rig.transform, 0, 0).AddComponent<Camera>();
            rig.m_Cameras = new List<Camera> { camera };
            rig.m_CameraType = TargetCameraType.Zup;
        });
        // One frame with Q down already sets the pan direction to -1.
        Input.SetKeyDown(KeyCode.Q);
        Engine.Frame(Program.FRAME);
        Assert.Equal(-1, rig.m_PanDirection);
        Input.SetKeyUp(KeyCode.Q);
        Engine.Run(1f);
        Assert.Equal(0, rig.m_PanDirection);
        // After Q is released, a second of frames settles the orbit at -60 degrees.
        Assert.Equal(-60f, rig.m_Rotation, 3);
        // The camera sits 10 units out at 25 degrees of elevation, so c ≈ 9.063. At -60 degrees
        // that gives about (4.53, -7.85, 4.23).
        float c = Mathf.Cos(25f * Mathf.Deg2Rad) * 10f;
        Near(new Vector3(0.5f * c, -0.8660254f * c, Mathf.Sin(25f * Mathf.Deg2Rad) * 10f), camera.transform.localPosition);

        Input.SetAxis("Horizontal", 1f);
        Input.SetAxis("Mouse ScrollWheel", 2f);
        Engine.Frame(Program.FRAME);
        // A single frame of Horizontal input moves the rig one unit, in a direction that depends
        // on the -60 degree rotation.
        Near(new Vector3(-0.5f, 0f, -0.8660254f), rig.transform.localPosition);
        // A scroll of 2 lowers the distance from the 10 used above to 8.
        Assert.Equal(8f, rig.m_Dist);

        // E stays held; one second turns the rig back by 60 degrees to 0.
        Input.SetKeyDown(KeyCode.E);
        Engine.Run(1f);
        Assert.Equal(0f, rig.m_Rotation, 3);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TestTerrainsLaysItsCopiesInARow()
    {
        TestTerrains terrains = null;
        Scene(() =>
        {
            terrains = new GameObject("Terrains").AddComponent<TestTerrains>();
            terrains.m_LinePrefab = Engine.Prefab("Line");
            terrains.m_Size = 2.5f;
            terrains.m_Count = 3;
        });
        Engine.Frame(Program.FRAME);
        // Only the clones are counted. Copy i lies at i × m_Size, so with a size of 2.5 the copies
        // are at 0, 2.5 and 5.
        Assert.Equal(new[] { 0f, 2.5f, 5f }, Children(terrains.transform).Where(t => t.name == "Line(Clone)").Select(t => t.localPosition.x));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void VectorLineSetsItsSegmentsOnTwoBezierCurves()
    {
        VectorLine line = null;
        VectorPoint end = null;
        Scene(() =>
        {
            line = new GameObject("Line").AddComponent<VectorLine>();
            line.m_SegementPrefab = Engine.Prefab("Dot");
            line.m_SegmentCount = 4;
            line.m_FirstHandle = At("Handle", line.transform, 0, 1);
            line.m_MidPoint = At("MidPoint", line.transform, 2, 0).AddComponent<VectorPoint>();
            line.m_MidPoint.Init(true);
            line.m_MidPoint.m_LeftHandle.transform.localPosition = new Vector3(0, 1, 0);
            line.m_MidPoint.m_RightHandle.transform.localPosition = new Vector3(0, -1, 0);
            end = At("EndPoint", line.transform, 4, 0).AddComponent<VectorPoint>();
            end.Init(false);
            end.m_LeftHandle.transform.localPosition = new Vector3(0, -1, 0);
            line.m_EndPoint = end;
        });
        // The frame below runs with this object present, so the final error check covers it.
        new GameObject("Bare").AddComponent<VectorLine>().m_MidPoint = null;   // just added: no anchors until a Draw
        Engine.Frame(Program.FRAME);
        line.Draw();
        Engine.Frame(Program.FRAME);
        // At t = 0.5 a cubic Bezier sits at (p0 + 3 p1 + 3 p2 + p3) / 8.
        Vector3[] expected = { new Vector3(0, 0, 0), new Vector3(1, 0.75f, 0), new Vector3(2, 0, 0), new Vector3(3, -0.75f, 0) };
        Assert.Equal(4, line.m_LineCircles.Count);
        for (int i = 0; i < 4; i++)
            Near(expected[i], line.m_LineCircles[i].transform.localPosition);

        // No Draw follows, so the frame alone must move the segments. With the end at (4,2) and
        // its handle at (4,1), segment 3 becomes (3, 0.25).
        end.transform.localPosition = new Vector3(4, 2, 0);
        Engine.Frame(Program.FRAME);
        Near(new Vector3(3, 0.25f, 0), line.m_LineCircles[3].transform.localPosition);
        line.m_SegmentCount = 2;
        line.Draw();
        // A Draw with a smaller count must leave only that many segment objects under the line.
        Assert.Equal(2, Children(line.transform).Count(t => t.name == "Dot(Clone)"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void UIViewportFitsItsCameraBetweenTheCornersOnTheSourceCamera()
    {
        UIViewport viewport = null;
        // The 5 assumes the source camera shows 5 units above and below its centre.
        float halfWidth = 5f * Screen.width / Screen.height;
        Scene(() =>
        {
            Camera source = At("SourceCamera", null, 0, 0, -10).AddComponent<Camera>();
            viewport = new GameObject("Viewport").AddComponent<UIViewport>();
            viewport.GetComponent<Camera>().enabled = false;
            viewport.sourceCamera = source;
            viewport.topLeft = At("TopLeft", null, -halfWidth / 2, 2.5f).transform;
            // The corners sit a quarter of the view in from each edge, so the fitted rect is
            // (0.25, 0.25, 0.5, 0.5).
            viewport.bottomRight = At("BottomRight", null, halfWidth / 2, -2.5f).transform;
        });
        Engine.Frame(Program.FRAME);
        Camera camera = viewport.GetComponent<Camera>();
        Assert.True(camera.enabled);
        Near(new Vector3(0.25f, 0.25f), new Vector3(camera.rect.x, camera.rect.y));
        Near(new Vector3(0.5f, 0.5f), new Vector3(camera.rect.width, camera.rect.height));
        Assert.Equal(0.5f, camera.orthographicSize, 3);

        // Once a corner is inactive, the next frame turns the viewport camera off.
        viewport.topLeft.gameObject.SetActive(false);
        Engine.Frame(Program.FRAME);
        Assert.False(camera.enabled);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void EmptySceneLoadsTheBattleLevel()
    {
        Engine.RegisterLevel(1, () => new GameObject("Level1").AddComponent<Camera>());
        Engine.RegisterLevel(0, () => new GameObject("EmptyScene").AddComponent<EmptyScene>());
        Engine.LoadLevelNow(0);
        Engine.Frame(Program.FRAME);
        Assert.Equal(1, Application.loadedLevel);
        // After one frame, EmptyScene has loaded level 1, and its own object no longer exists.
        Assert.Null(Object.FindObjectOfType<EmptyScene>());
        Assert.Equal("Level1", Object.FindObjectOfType<Camera>().name);
        Assert.Equal(0, Debug.ErrorCount);
    }
}
