/*
 * Tests the components that get a scene of their own per test: each test builds that scene through
 * EngineHost, loads it and steps the engine once. It then drives the component directly, or steps
 * again, and checks transforms, combined mesh vertices and renderer or animation state. Part and
 * SecondSubmesh build mesh children with known vertices and materials. Children and Vertices read
 * back the direct children and the one "Combined mesh" child drawn with a given material.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The components that no scene of the game holds, each on a scene of the test's own.
public class ComponentsTests
{
    /// <summary>
    /// Axis vectors used as mesh vertices, so every merged vertex can be predicted as a part's
    /// position plus one of these.
    /// </summary>
    static readonly Vector3 Up = new Vector3(0, 1, 0), Right = new Vector3(1, 0, 0), Forward = new Vector3(0, 0, 1);

    /// <summary>
    /// Stops the host, resets the engine and re-registers, so no object or asset from an earlier
    /// test is left. It then registers the build action as the content of "TestScene", loads the
    /// scene and runs one step, after which the objects the action made can be used.
    /// </summary>
    static void Scene(Action build)
    {
        Host.Stop();
        EngineHost.Reset();
        Host.Register();
        EngineHost.RegisterScene("TestScene", build);
        SceneManager.LoadScene("TestScene");
        EngineHost.Step();
    }

    /// <summary>
    /// Makes a named child at a local position, with a mesh asset registered under the same name
    /// that holds the given vertices, and a renderer using the material; the returned object is the
    /// new part.
    /// </summary>
    static GameObject Part(Transform parent, string name, Vector3 position, Material material, params Vector3[] vertices)
    {
        var part = new GameObject(name);
        part.transform.SetParent(parent, false);
        part.transform.localPosition = position;
        // The chained assignment stores the registered mesh as the filter's shared mesh and also
        // keeps it in the local, so the vertices set next land on that same mesh.
        var mesh = part.AddComponent<MeshFilter>().sharedMesh = EngineHost.RegisterAsset<Mesh>(name);
        mesh.vertices = vertices;
        part.AddComponent<MeshRenderer>().material = material;
        return part;
    }

    /// <summary>Gives the part's mesh a second submesh, drawn with the second material.</summary>
    static void SecondSubmesh(GameObject part, Material material)
    {
        // The second material is appended after the renderer's current one, so submesh 0 keeps the
        // first material and submesh 1 gets the new one.
        part.GetComponent<MeshFilter>().sharedMesh.subMeshCount = 2;
        part.GetComponent<MeshRenderer>().sharedMaterials = new[] { part.GetComponent<MeshRenderer>().material, material };
    }

    /// <summary>
    /// GetComponentsInChildren also returns the parent and every deeper descendant; the filter on
    /// c.parent keeps only the direct children.
    /// </summary>
    static Transform[] Children(Transform parent) => parent.GetComponentsInChildren<Transform>().Where(c => c.parent == parent).ToArray();

    /// <summary>
    /// Single throws when no combined child, or more than one, uses the material, so every call
    /// also checks that there is exactly one merged mesh per material.
    /// </summary>
    static Vector3[] Vertices(Transform parent, Material material) => Children(parent)
        .Where(c => c.name == "Combined mesh" && c.GetComponent<MeshRenderer>().material == material)
        .Single().GetComponent<MeshFilter>().mesh.vertices;

    [Fact]
    public void BuildRoomFloorsEachTileOfItsGridOnce()
    {
        BuildRoom room = null;
        Scene(() =>
        {
            new GameObject("MAIN_GAME");
            new GameObject("ROOM").AddComponent<BuildLocalPub>();
            room = new GameObject("GRASS").AddComponent<BuildRoom>();
            room.prHomePole = Host.PolePrefab();
        });

        // InitMe is called twice; the counts below (41 × 41 = 1681 entries with 1681 distinct
        // keys) show that the second call adds no tiles.
        room.InitMe();
        room.InitMe();

        // A tile named home_x_z sits at world (x, 0, z); for x = 40 and z = 7 that is (40, 0, 7),
        // with a floor child floor_40_7 whose myName label reads "40_7".
        var tile = room.transform.Find("home_40_7");
        Assert.Equal(new Vector3(40, 0, 7), tile.position);
        Assert.Equal(41 * 41, room.furniList.Count);
        Assert.Equal(41 * 41, room.furniList.Keys.Distinct().Count());
        var floor = tile.Find("floor_40_7");
        Assert.Equal("40_7", floor.Find("myName").GetComponent<TextMesh>().text);
        // Even after two InitMe calls, the tile has only one floor child.
        Assert.Single(Children(tile), c => c.name.StartsWith("floor_"));
    }

    [Fact]
    public void MeshCombinerMergesElevenCopiesOfItsPrefabPerMaterial()
    {
        var red = EngineHost.RegisterAsset<Material>("red");
        var blue = EngineHost.RegisterAsset<Material>("blue");
        var green = EngineHost.RegisterAsset<Material>("green");
        MeshCombiner combiner = null;
        Scene(() =>
        {
            combiner = new GameObject("Combiner").AddComponent<MeshCombiner>();
            combiner.myPrefab = EngineHost.Prefab("Model", g =>
            {
                Part(g.transform, "Seat", Vector3.zero, red, Vector3.zero, Up, Right);
                SecondSubmesh(Part(g.transform, "Back", new Vector3(0, 1, 0), blue, Vector3.zero, Forward), green);
            });
        });
        // One more step, after which the copies and the merged meshes are checked.
        EngineHost.Step();

        var copies = Children(combiner.transform).Where(c => c.name == "Model(Clone)").ToList();
        Assert.Equal(11, copies.Count);
        // Every copy lies within 5 units of the origin on each axis.
        Assert.All(copies, c => Assert.True(Mathf.Abs(c.position.x) <= 5 && Mathf.Abs(c.position.y) <= 5 && Mathf.Abs(c.position.z) <= 5));
        // Red vertices are the Seat's three vertices for each copy, in copy order; for a copy at
        // (2, -1, 3) they are (2, -1, 3), (2, 0, 3) and (3, -1, 3). The Back part sits one unit
        // up, so its blue vertices for that copy are (2, 0, 3) and (2, 0, 4).
        Assert.Equal(copies.SelectMany(c => new[] { c.position, c.position + Up, c.position + Right }), Vertices(combiner.transform, red));
        Assert.Equal(copies.SelectMany(c => new[] { c.position + Up, c.position + Up + Forward }), Vertices(combiner.transform, blue));
        // The green submesh shares the Back mesh's vertices, so its merged vertex list equals the
        // blue one.
        Assert.Equal(Vertices(combiner.transform, blue), Vertices(combiner.transform, green));
        // Once merged, every renderer under the copies is disabled, so the parts are not drawn
        // twice.
        Assert.All(copies.SelectMany(c => c.GetComponentsInChildren<MeshRenderer>()), r => Assert.False(r.enabled));
    }

    [Fact]
    public void RoomBuildersMergeTheMeshesOfTheirChildren()
    {
        var grey = EngineHost.RegisterAsset<Material>("grey");
        var white = EngineHost.RegisterAsset<Material>("white");
        BuildRoom room = null;
        BuildLocalPub pub = null;
        Scene(() =>
        {
            room = new GameObject("GRASS").AddComponent<BuildRoom>();
            pub = new GameObject("ROOM").AddComponent<BuildLocalPub>();
        });
        // Both builders are set in the build action, so they are not null when their CombineMeshes
        // method groups are taken here.
        foreach (var (builder, combine) in new (Component, Action)[] { (room, room.CombineMeshes), (pub, pub.CombineMeshes) })
        {
            // The builder is moved to x = 10, yet the expected vertices below carry no 10: merged
            // vertices are in the builder's local space. For example, tile_a at local (1, 0, 0)
            // gives (1, 0, 0) and (1, 1, 0).
            builder.transform.position = new Vector3(10, 0, 0);
            Part(builder.transform, "tile_a", new Vector3(1, 0, 0), grey, Vector3.zero, Up);
            // tile_b's only vertex, (2, 0, 3), appears in both the grey and the white merged
            // meshes because both of its submeshes use it.
            SecondSubmesh(Part(builder.transform, "tile_b", new Vector3(2, 0, 3), grey, Vector3.zero), white);

            combine();

            Assert.Equal(new[] { new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(2, 0, 3) }, Vertices(builder.transform, grey));
            Assert.Equal(new[] { new Vector3(2, 0, 3) }, Vertices(builder.transform, white));
            // Every tile renderer is disabled after the merge.
            Assert.All(Children(builder.transform).Where(c => c.name.StartsWith("tile")), c => Assert.False(c.GetComponent<MeshRenderer>().enabled));
        }
    }

    [Fact]
    public void DoorOpensWhileSomethingIsInItsTrigger()
    {
        Animation door = null;
        GameObject visitor = null;
        Scene(() =>
        {
            var frame = new GameObject("DoorFrame");
            frame.AddComponent<BoxCollider>().isTrigger = true;
            var doorClass = frame.AddComponent<HomeDoorClass>();
            doorClass.myDoor = new GameObject("Door").transform;
            door = doorClass.myDoor.gameObject.AddComponent<Animation>();
            visitor = new GameObject("Visitor");
            visitor.AddComponent<BoxCollider>();
            visitor.transform.position = new Vector3(5, 0, 0);
        });
        EngineHost.Step();
        // With the visitor at x = 5, outside the frame's trigger, no clip has been played on the
        // door.
        Assert.Null(EngineHost.AnimationClip(door));

        // Moving the visitor to x = 0.5 puts it inside the trigger, and one step later the door
        // plays "open"; moving it out to -5 plays "close".
        visitor.transform.position = new Vector3(0.5f, 0, 0);
        EngineHost.Step();
        Assert.Equal("open", EngineHost.AnimationClip(door));

        visitor.transform.position = new Vector3(-5, 0, 0);
        EngineHost.Step();
        Assert.Equal("close", EngineHost.AnimationClip(door));
    }
}
