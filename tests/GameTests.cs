// One short test for each part of play, then the rules they rest on: each builds the example's scene
// and plays it through the stand-in's frame loop. One class, so that none runs beside another.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>
    /// At 0.02 s a frame, a second is 50 frames; Seconds(2) runs 100.
    /// </summary>
    const float c_DELTA_TIME = 0.02f;

    /// <summary>
    /// The base node's cell, checked in the first test. The field spans cells 0 to 19 on each axis.
    /// </summary>
    static readonly Vector3 c_BASE = new Vector3(10, 10);

    // Before anything starts, puts the grid's shards on these cells, and the rest out of the way at x = 0
    class ShardPlacer : MonoBehaviour
    {
        /// <summary>
        /// This is static because NewGame fills it before the ShardPlacer object exists; Awake
        /// reads it on the next frame.
        /// </summary>
        public static Vector3[] m_cells;

        void Awake()
        {
            // The loop ends at the first index whose shard is null. With two cells given and five
            // shards, shards 2, 3 and 4 go to (0, 2), (0, 3) and (0, 4).
            for (int i = 0; Grid().GetShard(i) != null; i++)
                Grid().GetShard(i).transform.position = i < m_cells.Length ? m_cells[i] : new Vector3(0, i);
        }
    }

    static void NewGame(params Vector3[] shardCells)
    {
        // nodeScript's reserve cap is static, as in Unity: each game starts from the script's own value
        typeof(nodeScript).GetField("m_maxReserveFuelCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 20);

        Scene.Build();

        ShardPlacer.m_cells = shardCells;

        new GameObject("ShardPlacer", typeof(ShardPlacer));

        // One frame runs every Awake and Start, so a test's first key meets a started scene.
        Frames(1);
    }

    static void Frames(int count, params KeyCode[] keys)
    {
        for (int i = 0; i < count; i++)
            Application.RunFrame(c_DELTA_TIME, keys);
    }

    /// <summary>
    /// The frame count is truncated, so a time shorter than one frame runs none.
    /// </summary>
    static void Seconds(float seconds) { Frames((int)(seconds / c_DELTA_TIME)); }

    // Pressed and let go, count times
    static void Press(int count, KeyCode key)
    {
        // The empty frame lets go of the key; Input.SetKeys marks a key as down only when it was
        // not held the frame before, so each loop gives exactly one GetKeyDown.
        for (int i = 0; i < count; i++)
        {
            Frames(1, key);
            Frames(1);
        }
    }

    // W, then W again: a node on the first free spot
    static void BuildNode() { Press(2, KeyCode.W); }

    static gridScript Grid() { return GameObject.Find("Grid").GetComponent<gridScript>(); }

    static playerScript Player() { return GameObject.Find("Player").GetComponent<playerScript>(); }

    static Text Hud(string name) { return GameObject.Find("Canvas").transform.Find(name).GetComponent<Text>(); }

    static nodeScript Node(Vector3 cell) { return Object.FindObjectsOfType<nodeScript>().Single(n => n.GetGridPosition() == cell); }

    /// <summary>
    /// The tests read the meter's height as a fraction. It is 0.75 after 15 units, and 1 at the cap
    /// of 20.
    /// </summary>
    static float FuelMeter(Vector3 cell) { return Node(cell).transform.Find("Fuel Meter").localScale.y; }

    static SpriteRenderer Placement() { return GameObject.Find("NodePlacement").GetComponent<SpriteRenderer>(); }

    static Vector3 CameraPosition() { return Camera.main.transform.position; }

    [Fact]
    public void NewGameHasTheFieldTheShardsTheBaseAndTheHud()
    {
        Scene.Build();
        Frames(1);

        for (int x = 0; x < 20; x++)
            for (int y = 0; y < 20; y++)
                Assert.True(Grid().GetGridGold(new Vector3(x, y)) > 0);

        int shards = Player().GetTotalShards();
        Assert.InRange(shards, 1, 8);
        Assert.NotNull(Grid().GetShard(shards - 1));
        Assert.Null(Grid().GetShard(shards));
        Assert.Equal(shards, Object.FindObjectsOfType<shardIconScript>().Length);

        nodeScript baseNode = Object.FindObjectsOfType<nodeScript>().Single();
        Assert.Equal("base", baseNode.tag);
        Assert.True(baseNode.transform.position == c_BASE);

        Assert.Equal("50 gold\n30 Reserve Fuel", Hud("Stats").text);
        Assert.Equal("0 of " + shards + " Shards", Hud("Shards").text);
    }

    [Fact]
    public void EBuysTenFuelForFiveGold()
    {
        NewGame();
        Frames(1, KeyCode.E);
        Assert.Equal("45 gold\n40 Reserve Fuel", Hud("Stats").text);

        // Held, E buys once a press
        Frames(5, KeyCode.E);
        Assert.Equal("45 gold\n40 Reserve Fuel", Hud("Stats").text);
    }

    [Fact]
    public void FuelFlowsFromThePlayerThroughTheBaseToEachNodeAUnitAtATime()
    {
        Vector3 first = new Vector3(9, 10), second = new Vector3(10, 11);
        NewGame();
        BuildNode();
        BuildNode();

        // 10 every 0.5 s to the base, shared out a unit at a time: 15 each
        Seconds(2);
        // 50 gold less 10 for each of the two nodes leaves 30, and the player's whole reserve of
        // 30 has gone out, 15 to each node.
        Assert.Equal("30 gold\n0 Reserve Fuel", Hud("Stats").text);
        Assert.Equal(0.75f, FuelMeter(first));
        Assert.Equal(0.75f, FuelMeter(second));

        // 1 less every 5 s
        Seconds(2.5f);
        Assert.Equal(0.75f, FuelMeter(first));

        Seconds(1);
        Assert.Equal(0.7f, FuelMeter(first));
        Assert.Equal(0.7f, FuelMeter(second));
    }

    [Fact]
    public void WPicksASpotThatEStepsOnAndWBuildsOnIt()
    {
        NewGame();
        Frames(1, KeyCode.W);
        Seconds(1);

        Assert.True(Placement().enabled);
        Assert.True(Placement().transform.position == new Vector3(9, 10));
        // The camera has moved to the picked spot at x = 9.
        Assert.InRange(CameraPosition().x, 9, 9.1f);

        // Held for 0.3 s, E steps twice
        Frames(15, KeyCode.E);
        Frames(1);
        Assert.True(Placement().transform.position == new Vector3(11, 10));

        Frames(1, KeyCode.W);
        Seconds(1);
        Assert.NotNull(Node(new Vector3(11, 10)));
        Assert.False(Placement().enabled);
        Assert.StartsWith("40 gold", Hud("Stats").text);
        // After the build, the camera goes back to the base at x = 10.
        Assert.InRange(CameraPosition().x, 9.9f, 10.1f);
    }

    [Fact]
    public void ANodeMinesItsOwnCellAndTheGoldReachesThePlayer()
    {
        Vector3 cell = new Vector3(9, 10), under = new Vector3(8, 9), fiveLeft = new Vector3(10, 11);
        NewGame();
        BuildNode();
        BuildNode();

        // Moved left and down over an emptied cell, it still mines its own cell
        Node(cell).transform.position = cell + new Vector3(-0.1f, -0.1f);
        Grid().TakeGoldFromGridPoint(under, Grid().GetGridGold(under));

        // A cell with under 10 left gives only what it holds, which is under the 10 a node sends
        Grid().TakeGoldFromGridPoint(fiveLeft, 5);
        bool lineDrawn = false;

        // 12 / 0.02 = 600 frames, each checked on its own.
        for (int i = 0; i < 12 / c_DELTA_TIME; i++)
        {
            Frames(1);
            // The line may show only for part of a transfer, so any frame with the line drawn
            // counts.
            lineDrawn |= Node(cell).GetComponent<LineRenderer>().enabled;
        }

        Assert.True(lineDrawn);
        Assert.Equal(0, Grid().GetGridGold(cell));
        Assert.Equal(0, Grid().GetGridGold(fiveLeft));
        // This is 10 above the 30 left after the two builds.
        Assert.StartsWith("40 gold", Hud("Stats").text);
    }

    [Fact]
    public void AFuelledNodeWakesTheShardBesideIt()
    {
        Vector3 shardCell = new Vector3(8, 10);
        NewGame(shardCell);
        int shards = Player().GetTotalShards();
        BuildNode();

        // This waits, for at most 100 frames (2 s), until the number of shard icons changes from
        // the count at the start.
        for (int i = 0; i < 100 && Object.FindObjectsOfType<shardIconScript>().Length == shards; i++)
            Frames(1);

        // The camera goes to the shard, and W and E do nothing
        Frames(1, KeyCode.E);
        Frames(1, KeyCode.W);
        Frames(2);
        Assert.StartsWith("40 gold", Hud("Stats").text);
        Assert.False(Placement().enabled);
        // This range runs from the shard at x = 8 to short of the node at x = 9.
        Assert.InRange(CameraPosition().x, 8, 9.6f);

        Seconds(2);
        Assert.Equal("1 of " + shards + " Shards", Hud("Shards").text);
        Assert.Equal(shards - 1, Object.FindObjectsOfType<shardIconScript>().Length);
        Assert.True(Grid().GetShardAtPosition(shardCell).GetComponent<SpriteRenderer>().color == new Color(0.4f, 0.84f, 0.95f));

        // Play is normal again, and a node's reserve now holds 40
        Press(3, KeyCode.E);
        Seconds(2);
        Assert.Equal(40, Node(new Vector3(9, 10)).GetReserveFuel());
    }

    [Fact]
    public void TheLastShardCompletesTheGame()
    {
        // Two shards beside each of the four nodes around the base
        NewGame(new Vector3(8, 10), new Vector3(9, 11), new Vector3(9, 9), new Vector3(10, 12),
                new Vector3(11, 11), new Vector3(12, 10), new Vector3(11, 9), new Vector3(10, 8));

        for (int i = 0; i < 4; i++)
            BuildNode();

        Seconds(5);
        Assert.False(Hud("Stats").enabled);
        Assert.False(Hud("Shards").enabled);
        Assert.True(Hud("GameComplete").enabled);
        // The camera has left its z of -10 for a positive z.
        Assert.True(CameraPosition().z > 0);
    }

    [Fact]
    public void TheCameraFollowsTheBaseAndShardIconsStayInView()
    {
        Vector3 near = new Vector3(13, 12), far = new Vector3(19, 19);
        NewGame(near, far);
        Camera.main.transform.position = new Vector3(0, 0, -10);
        Seconds(2);

        Assert.True(Vector3.Distance(CameraPosition(), c_BASE + new Vector3(0, 0, -10)) < 0.01f);

        shardIconScript[] icons = Object.FindObjectsOfType<shardIconScript>();
        Assert.True(icons.Single(i => i.GetShardPosition() == near).transform.position == near);

        // With the camera at (10, 10, -10) the view is 16 by 10 units, so this point is (10 + 0.4
        // × 16, 10 + 0.4 × 10, 0) = (16.4, 14, 0). The shard at (19, 19) lies outside the view,
        // whose corners are (2, 5) and (18, 15), so its icon is held at this point. The near shard
        // at (13, 12) lies inside the view, so its icon sits on it.
        Vector3 edge = Camera.main.ViewportToWorldPoint(new Vector3(0.9f, 0.9f, 10));
        Assert.True(Vector3.Distance(icons.Single(i => i.GetShardPosition() == far).transform.position, edge) < 0.01f);
    }

    [Fact]
    public void EscQuits()
    {
        NewGame();
        Frames(1, KeyCode.Escape);

        Assert.True(Application.quitCalled);
    }

    [Fact]
    public void BuyingAndBuildingNeedEnoughGold()
    {
        NewGame();
        // Ten presses spend all 50 gold on 100 fuel; the eleventh, with no gold, buys nothing.
        Press(11, KeyCode.E);
        Assert.Equal("0 gold\n130 Reserve Fuel", Hud("Stats").text);

        Frames(1, KeyCode.W);
        Frames(1);
        // With no gold, W shows no placement spot.
        Assert.False(Placement().enabled);
    }

    [Fact]
    public void BuildSpotsLeaveOutCellsWithANodeOrAShard()
    {
        NewGame(new Vector3(9, 10));
        BuildNode();
        Frames(1, KeyCode.W);

        // The last spot repeats the first, so the spots cycle after five.
        Vector3[] expected = { new Vector3(11, 10), new Vector3(10, 9), new Vector3(9, 11), new Vector3(10, 12), new Vector3(11, 11), new Vector3(11, 10) };

        foreach (Vector3 spot in expected)
        {
            Frames(11);
            Assert.True(Placement().transform.position == spot);
            Frames(1, KeyCode.E);
        }
    }

    [Fact]
    public void FuelNeverPassesItsCaps()
    {
        // The player sends the base 10 only while its reserve + 10 <= 20
        NewGame();
        // Two sends of 10 fill the base to 20 and leave the player 10 of its 30; a third send
        // would pass the cap.
        Seconds(3);
        Assert.Equal(20, Object.FindObjectsOfType<nodeScript>().Single().GetReserveFuel());
        Assert.EndsWith("\n10 Reserve Fuel", Hud("Stats").text);

        // With fuel to spare, each cap is reached and never passed
        BuildNode();
        // Eight presses turn the 40 gold left after the build into 80 fuel.
        Press(8, KeyCode.E);
        Vector3 cell = new Vector3(9, 10);
        int baseReserve = 0, nodeReserve = 0;
        float meter = 0;

        // 250 frames; the peak of each value is kept, so any moment over a cap would show.
        for (int i = 0; i < 5 / c_DELTA_TIME; i++)
        {
            Frames(1);
            baseReserve = System.Math.Max(baseReserve, Object.FindObjectsOfType<nodeScript>().Single(n => n.tag == "base").GetReserveFuel());
            nodeReserve = System.Math.Max(nodeReserve, Node(cell).GetReserveFuel());
            meter = System.Math.Max(meter, FuelMeter(cell));
        }

        Assert.Equal(20, baseReserve);
        Assert.Equal(20, nodeReserve);
        Assert.Equal(1, meter);
    }

    [Fact]
    public void ShardsFallAwayFromTheBaseAndFromEachOther()
    {
        // Shard cells are random, so 100 new games are checked.
        for (int game = 0; game < 100; game++)
        {
            Scene.Build();
            Frames(1);

            Vector3[] shards = Enumerable.Range(0, Player().GetTotalShards()).Select(i => Grid().GetShard(i).transform.position).ToArray();
            Assert.All(shards, s => Assert.True(Vector3.Distance(s, c_BASE) >= 2 && s.x >= 0 && s.x < 20 && s.y >= 0 && s.y < 20));
            // Distinct compares the fields exactly, so no two shards share a cell.
            Assert.Equal(shards.Length, shards.Distinct().Count());
        }
    }
}
