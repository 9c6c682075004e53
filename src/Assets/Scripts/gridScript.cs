/*
 * Builds the game map: a 20 by 20 array of gold amounts indexed by whole world coordinates, with
 * the base at the centre cell, plus up to eight shard objects at random cells. Awake fills the
 * gold and spawns the shards, then reports the shard count to the player, so the Player object
 * must already exist. Nodes read and drain gold through the world-position methods, which truncate
 * and clamp positions onto the grid. Other scripts look shards up by exact position or by index.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A value type, so a copy read from the array must be written back for a change to stick.
/// </summary>
public struct GridPoint
{
    public int gold;
    int fuel;
};

public class gridScript : MonoBehaviour
{
    // CONSTANTS

    const int c_GRID_POINT_SIZE = 16;
    private const int c_GRID_WIDTH = 20;
    private const int c_GRID_HEIGHT = 20;

    // Base is right at the centre
    private const int c_BASE_X = c_GRID_WIDTH / 2;
    private const int c_BASE_Y = c_GRID_HEIGHT / 2;

    private GridPoint[,] m_grid;

    private ArrayList m_shards = new ArrayList();

    // Use this for initialization
    void Awake()
    {
        m_grid = new GridPoint[c_GRID_WIDTH, c_GRID_HEIGHT];

        for (int i = 0; i < c_GRID_HEIGHT; ++i)
            for (int j = 0; j < c_GRID_WIDTH; ++j)
            {
                // The gold ceiling grows with distance from the base. Cell (0, 0) has squared
                // radius 200 and range 14, so its gold comes from 10 to 139, because Random.Range
                // on ints excludes the max. Cell (15, 10) gives range 5, so 10 to 49.
                float squaredRadius = (j - c_BASE_X) * (j - c_BASE_X) + (i - c_BASE_Y) * (i - c_BASE_Y);

                int range = (int)Mathf.Sqrt(squaredRadius);

                // The array is indexed [x, y], matching how GetGridPoint reads it.
                m_grid[j, i].gold = RandomGen(10, range * 10);
            }

        AddShards();

    }

    void AddShards()
    {
        GameObject shardPrefab = (GameObject)Resources.Load("Prefabs/Shard");

        int shardsToCreate = 8;

        int shardsNotCreated = 0;

        // Work out which ones to make active and inactive later
        int[,] shardPoses = new int[shardsToCreate, 2];

        // Every attempt's x and y go into shardPoses, failed ones included, and later attempts
        // avoid all of them.
        for (int shardCount = 0; shardCount < shardsToCreate; shardCount++)
        {
            int x = 0, y = 0;

            // If no shard is generated for some reason, we'd still like to continue 
            // with the other shards
            bool shardCreated = TryPlacement(out x, out y, 0, c_GRID_WIDTH, c_GRID_HEIGHT, c_BASE_X, c_BASE_Y, 2, shardPoses,
                                                    shardCount);

            shardPoses[shardCount, 0] = x;
            shardPoses[shardCount, 1] = y;

            if (shardCreated)
            {
                // A shard's world position equals its cell index, at one world unit per cell.
                Vector3 spawnPos = new Vector3(x, y, 0);

                GameObject go = (GameObject)Instantiate(shardPrefab, spawnPos, Quaternion.identity);

                m_shards.Add(go);
            }
            else
                shardsNotCreated++;


        }

        shardsToCreate = shardsToCreate - shardsNotCreated;

        // If every attempt failed, a single shard is placed at (0, 0), so the game still has one
        // to activate.
        if (shardsToCreate <= 0)
        {
            GameObject go = (GameObject)Instantiate(shardPrefab, new Vector3(0, 0, 0), Quaternion.identity);

            m_shards.Add(go);

            shardsToCreate++;
        }

        GameObject player = GameObject.Find("Player");

        // The player's total is the number of shards actually spawned, and reaching it wins the
        // game.
        player.GetComponent<playerScript>().SetNumberOfTotalShards(shardsToCreate);
    }

    /// <summary>
    /// Draws random cells in [min, max) until one is off every earlier recorded position and at
    /// least avoidRange from the avoid point, with distance truncated to an int. From base (10,
    /// 10), (11, 11) at 1.41 counts as 1 and is redrawn, while (12, 11) at 2.24 counts as 2 and is
    /// kept. The out values are set on every pass, even when it fails.
    /// </summary>
    bool TryPlacement(out int pointX, out int pointY, int min, int maxX, int maxY, int avoidPointX, int avoidPointY,
                      int avoidRange, int[,] shardPoses, int currentShardCount)
    {
        int overCount = 0;

        bool createNewNumber = false;

        do
        {
            createNewNumber = false;

            pointX = RandomGen(min, maxX);

            pointY = RandomGen(min, maxY);

            // Don't create a shard on another shard
            for (int i = 0; i < currentShardCount; i++)
            {
                if (pointX == shardPoses[i, 0] && pointY == shardPoses[i, 1])
                {
                    createNewNumber = true;
                }
            }

            int distance = (int)Vector3.Distance(new Vector3(pointX, pointY), new Vector3(avoidPointX, avoidPointY));

            // This is to make sure we don't stay here for ever trying 
            // to create a random number
            if (overCount++ > 1000)
            {
                Debug.Log("Failed to complete loop");
                return false;
            }

            if (distance < avoidRange)
                createNewNumber = true;

        } while (createNewNumber);

        return true;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Casting truncates toward zero and out-of-range values are clamped to edge cells, so any
    /// position maps to a cell: (25.7, -3) reads cell (19, 0). The cell returned is a copy.
    /// </summary>
    GridPoint GetGridPoint(Vector3 worldPos)
    {
        int x = (int)worldPos.x;
        int y = (int)worldPos.y;

        if (x < 0)
            x = 0;
        else if (x >= c_GRID_WIDTH)
            x = c_GRID_WIDTH - 1;

        if (y < 0)
            y = 0;
        else if (y >= c_GRID_HEIGHT)
            y = c_GRID_HEIGHT - 1;

        return m_grid[x, y];
    }

    // Return how much gold is left
    public int GetGridGold(Vector3 worldPos)
    {
        return GetGridPoint(worldPos).gold;
    }

    public void TakeGoldFromGridPoint(Vector3 worldPos, int amountTaken)
    {
        GridPoint g = GetGridPoint(worldPos);

        // Nothing is taken when the cell holds less than amountTaken; nodeScript asks for at most
        // what remains.
        if (g.gold - amountTaken >= 0)
        {
            g.gold -= amountTaken;

            // Writes the copy back using the same truncate-and-clamp as GetGridPoint.
            m_grid[Mathf.Clamp((int)worldPos.x, 0, c_GRID_WIDTH - 1), Mathf.Clamp((int)worldPos.y, 0, c_GRID_HEIGHT - 1)] = g;
        }
    }

    public bool FindIfShardExistsHere(Vector3 pos)
    {
        foreach (GameObject go in m_shards)
        {
            // Unity's Vector3 equality allows only a tiny tolerance, so this matches only when pos
            // is the shard's own whole-number cell.
            if (go.transform.position == pos)
                return true;
        }

        return false;
    }

    public GameObject GetShard(int index)
    {
        // Returning null past the end is what stops UIScript's loop over shards.
        if (index >= m_shards.Count)
            return null;

        return (GameObject)m_shards[index];
    }

    public GameObject GetShardAtPosition(Vector3 pos)
    {
        foreach (GameObject go in m_shards)
        {
            if (go.transform.position == pos)
                return go;
        }

        return null;
    }

    int RandomGen(int min, int max)
    {
        return Random.Range(min, max);
    }

    public int GetBaseX()
    {
        return c_BASE_X;
    }

    public int GetBaseY()
    {
        return c_BASE_Y;
    }
}
