// Stands in for the Unity editor's scene and prefabs: what the scripts find by name and load from Resources.
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Clears the scene with NewScene, then creates the objects that scripts find by name; each
    /// object passed to Resources.Register leaves the scene, so only Resources.Load reaches it.
    /// </summary>
    public static void Build()
    {
        Application.NewScene();

        // Draw shows only enabled sprites whose z is above this camera's -10.
        new GameObject("Main Camera", typeof(Camera)).transform.position = new Vector3(10, 10, -10);

        new GameObject("Grid", typeof(gridScript));

        new GameObject("Player", typeof(playerScript), typeof(UIScript));

        // Starts disabled, so Draw leaves it out until a script enables it.
        new GameObject("NodePlacement", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().enabled = false;

        Transform canvas = new GameObject("Canvas").transform;

        // Parenting these to Canvas lets canvas.Find reach GameComplete by name.
        foreach (string text in new string[] { "Stats", "Shards", "GameComplete" })
            new GameObject(text, typeof(Text)).transform.parent = canvas;

        Text gameComplete = canvas.Find("GameComplete").GetComponent<Text>();

        gameComplete.text = "Game Complete!";

        gameComplete.enabled = false;

        GameObject baseNode = new GameObject("BaseNode", typeof(nodeScript), typeof(baseScript), typeof(SpriteRenderer));

        baseNode.tag = "base";

        Resources.Register("Prefabs/BaseNode", baseNode);

        GameObject node = new GameObject("Node", typeof(nodeScript), typeof(SpriteRenderer), typeof(LineRenderer));

        node.GetComponent<LineRenderer>().enabled = false;

        // Register takes children along, so Fuel Meter becomes part of the Node prefab.
        new GameObject("Fuel Meter").transform.parent = node.transform;

        Resources.Register("Prefabs/Node", node);

        Resources.Register("Prefabs/Shard", new GameObject("Shard", typeof(shardScript), typeof(SpriteRenderer)));

        Resources.Register("Prefabs/ShardIcon", new GameObject("ShardIcon", typeof(shardIconScript), typeof(SpriteRenderer)));
    }
}
