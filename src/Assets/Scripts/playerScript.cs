/*
 * Runs the player as a state machine with four states: normal play, choosing a build cell,
 * following a newly activated shard, and game over. A fuel feed runs alongside in every state.
 * Start creates the base node and keeps every node in m_nodes, with the base at index 0. Gold
 * arrives from the base and is spent on nodes (10 each) and reserve fuel (5 gold for 10). Reserve
 * fuel is passed to the base in batches of 10. Shard scripts drive the cutscene and the win
 * through StartShardCutsceen, SetPlayerState and AddActiveShards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A candidate build cell and the existing node beside it, which becomes the new node's parent and
/// send target.
/// </summary>
struct NodeSpawn
{
    public GameObject nodeParent;
    public Vector3 spawn;
}

public enum PlayerState
{
    PLAYERSTATE_NORMAL,
    PLAYERSTATE_BUILD,
    PLAYERSTATE_VIEWSHARDCUTSCEEN,
    PLAYERSTATE_GAMECOMPLETE
}

public class playerScript : MonoBehaviour {

    const int c_NODE_COST = 10;

    const int c_FUEL_COST = 5;

    const int c_FUEL_AMOUNT_PER_PURCHASE = 10;

    PlayerState m_playerState;

	int m_gold;

    int m_reserveFuel;

    int m_numberOfTotalShards;

    int m_numberOfActiveShards;

    ArrayList m_nodes;

    List<NodeSpawn> m_spawnLocations;

    GameObject m_node;

    GameObject m_nodePlacementIcon;

    int m_spawnIndex;

    float m_cameraSpeed;

    float m_fuelSendDelay;

    float m_fuelSendTime;

    float m_buildStepDelay;

    float m_buildStepTime;

    Vector3 m_shardPos;

	// Use this for initialization
	void Start ()
	{
        m_node = (GameObject)Resources.Load("Prefabs/Node");

        m_nodes = new ArrayList();

        // In the case where we need to do other things on the placement icon
        m_nodePlacementIcon = GameObject.Find("NodePlacement");

		GameObject grid = GameObject.Find("Grid");

		int baseX = grid.GetComponent<gridScript>().GetBaseX();

		int baseY = grid.GetComponent<gridScript>().GetBaseY();

		GameObject baseNode = (GameObject)Resources.Load("Prefabs/BaseNode");

		// The base sits on the grid's centre cell and is added first; Normal and SendFuelToBase
		// read it as m_nodes[0].
		GameObject nodeObject = (GameObject)Instantiate(baseNode, new Vector3(baseX, baseY, 0f), Quaternion.identity);

		m_nodes.Add(nodeObject);

        m_gold = 50;

        m_reserveFuel = 30;

        m_playerState = PlayerState.PLAYERSTATE_NORMAL;

        m_cameraSpeed = 5.0f;

        m_fuelSendDelay = 0.5f;

        m_fuelSendTime = Time.time + m_fuelSendDelay;

        m_buildStepDelay = 0.2f;

        m_buildStepTime = Time.time + m_buildStepDelay;
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Normal Mode of player
        switch (m_playerState)
        {
            case PlayerState.PLAYERSTATE_NORMAL:
                Normal();
                break;

            case PlayerState.PLAYERSTATE_BUILD:
                Build();
                break;

            case PlayerState.PLAYERSTATE_VIEWSHARDCUTSCEEN:
                ViewShardCutsceen();
                break;
            case PlayerState.PLAYERSTATE_GAMECOMPLETE:
                GameOver();
                break;
        }

        // This timer runs in every state, every half second.
        if (Time.time >= m_fuelSendTime)
        {
            SendFuelToBase(c_FUEL_AMOUNT_PER_PURCHASE);

            m_fuelSendTime = Time.time + m_fuelSendDelay;
        }

        if (Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    void Normal()
    {
        // Postion camera at base by default
        GameObject baseNode = (GameObject)m_nodes[0];

        MoveCamera(baseNode.transform.position);

        // If m_gold is higher than the cost -> create node
        if (Input.GetKeyDown(KeyCode.W) && m_gold - c_NODE_COST >= 0)
        {
            // Entering build mode only needs the gold, which is charged when a node is built.
            // GetKeyDown is true only on the press frame and Build runs from the next frame, so
            // this press does not also build.
            CreateSpawnList();

            m_playerState = PlayerState.PLAYERSTATE_BUILD;
        }

        // Buy fuel for base -> Reserve Fuel
        if (m_nodes.Count > 0 && Input.GetKeyDown(KeyCode.E) && m_gold - c_FUEL_COST >= 0)
        {
            // The fuel stays with the player until SendFuelToBase moves it to the base.
            m_reserveFuel += c_FUEL_AMOUNT_PER_PURCHASE;

            m_gold -= c_FUEL_COST;
        }
    }

    /// <summary>
    /// Collects each cell orthogonally next to an existing node that is not already listed, not a
    /// node's cell and not a shard cell. The first node that produced a cell becomes its parent.
    /// With nodes at (10, 10) and (11, 10), cell (10, 11) goes to the base, (11, 11) goes to the
    /// second node, and (11, 10) is skipped as occupied.
    /// </summary>
    void CreateSpawnList()
    {
        // Using a list, I need to check all the locations in 4 directions before removing duplicates 
        // (I know I could remove duplicates while I'm adding it to the list, but I want to be easy to debug
	    m_spawnLocations = new List<NodeSpawn>();

        // For each node in nodes, check nodes around it
        // If there is a node around it, pass
        // If there is a shard at the point, pass
	    foreach(GameObject go in m_nodes)
	    {
            Vector3 gridPosition = go.GetComponent<nodeScript>().GetGridPosition();
            
            Vector3[] checkspawns = new Vector3[4];

            checkspawns[0] = gridPosition + new Vector3(-1, 0);

            checkspawns[1] = gridPosition + new Vector3(0, 1);

            checkspawns[2] = gridPosition + new Vector3(1, 0);

            checkspawns[3] = gridPosition + new Vector3(0, -1);

            for (int i = 0; i < 4; i++)
            {
                bool noSpawnZone = false;

                for (int j = 0; j < m_spawnLocations.Count; j++)
                {
                    NodeSpawn spawn = m_spawnLocations[j];

                    if (checkspawns[i] == spawn.spawn)
                    {
                        noSpawnZone = true;
                        break;
                    }
                }

                for (int j = 0; j < m_nodes.Count; j++)
                {
                    GameObject node = (GameObject)m_nodes[j];

                    if (checkspawns[i] == node.GetComponent<nodeScript>().GetGridPosition())
                    {
                        noSpawnZone = true;
                        break;
                    }
                }

                // Find if there is a shard at the current spot
                GameObject grid = GameObject.Find("Grid");

                if (grid.GetComponent<gridScript>().FindIfShardExistsHere(checkspawns[i]))
                {
                    noSpawnZone = true;
                }

                // If we found a node here, dont add it to the list, go to next index
                if (noSpawnZone)
                    continue;

                NodeSpawn nodeSpawn;

                nodeSpawn.nodeParent = go;

                nodeSpawn.spawn = checkspawns[i];

                m_spawnLocations.Add(nodeSpawn);
            }
	    }

        m_spawnIndex = 0;
    }

    void Build()
    {
        // Build Mode
        NodeSpawn spawn = m_spawnLocations[m_spawnIndex];

        // The camera and placement icon follow the selected candidate each frame.
        MoveCamera(spawn.spawn);

        SetPlacementIcon(spawn.spawn);

        // Create Node on W
        if (Input.GetKeyDown(KeyCode.W))
        {
            // Builds before FromBuildToNormal clears the list, since BuildNode reads the selected
            // entry.
            BuildNode();

            FromBuildToNormal();

            // Remove gold from player
            m_gold -= c_NODE_COST;
        }

        // Go through node cycling on E (only check when enough time has passed)
        if (Input.GetKey(KeyCode.E))
        {
            if (Time.time >= m_buildStepTime)
            {
                // Holding E steps to the next candidate every 0.2 seconds and wraps to the first
                // after the last.
                if (++m_spawnIndex >= m_spawnLocations.Count)
                {
                    m_spawnIndex = 0;
                }

                m_buildStepTime = Time.time + m_buildStepDelay;
            }
        }
    }

    /// <summary>
    /// Also used by SetPlayerState, so returning to normal after a cutscene discards any build in
    /// progress.
    /// </summary>
    void FromBuildToNormal()
    {
        m_spawnLocations.Clear();

        m_nodePlacementIcon.GetComponent<SpriteRenderer>().enabled = false;

        m_playerState = PlayerState.PLAYERSTATE_NORMAL;
    }

    void SetPlacementIcon(Vector3 location)
    {
        m_nodePlacementIcon.GetComponent<SpriteRenderer>().enabled = true;

        m_nodePlacementIcon.transform.position = location;
    }

    void BuildNode()
    {
        NodeSpawn spawn = m_spawnLocations[m_spawnIndex];

        // The new node's Start records this whole-number cell as its grid position.
        GameObject nodeObject = (GameObject)Instantiate(m_node, spawn.spawn, Quaternion.identity);

        // Child nodes use these values
        nodeObject.GetComponent<nodeScript>().SetSendTarget(spawn.nodeParent);

        // Links both ways: the child sends gold to the parent, and the parent feeds fuel to the
        // child.
        spawn.nodeParent.GetComponent<nodeScript>().AddChild(nodeObject);

        m_nodes.Add(nodeObject);
    }

    /// <summary>
    /// The state stays on the cutscene until shardScript sets it back.
    /// </summary>
    public void StartShardCutsceen(Vector3 shardPos)
    {
        m_shardPos = shardPos;

        m_playerState = PlayerState.PLAYERSTATE_VIEWSHARDCUTSCEEN;
    }

    void ViewShardCutsceen()
    {
        MoveCamera(m_shardPos);
    }
    void GameOver()
    {
        // Keeps x and y and eases the camera's z toward 10.
        Vector3 camPos = Camera.main.transform.position;

        MoveCamera(new Vector3(camPos.x, camPos.y, 10), true);
    }

    /// <summary>
    /// Each frame covers a fraction of the remaining distance equal to m_cameraSpeed times
    /// deltaTime, about 8 percent per frame at 60 frames per second. z is held at -10 unless
    /// moveWithZ is set.
    /// </summary>
    void MoveCamera(Vector3 location, bool moveWithZ = false)
    {
        Camera cam = Camera.main;

        float z = -10.0f;

        if (moveWithZ)
        {
            z = location.z;
        }

        Vector3 newPos = new Vector3(location.x, location.y, z);

        cam.transform.position = Vector3.Lerp(cam.transform.position, newPos, m_cameraSpeed * Time.deltaTime);
    }

    void SendFuelToBase(int fuel)
    {
        // Sends only whole batches. The player must hold the full amount, and the base's reserve
        // must stay at or under GetMaxFuelCapacity afterwards, so a base reserve of 15 makes a
        // batch of 10 wait.
        if (m_reserveFuel - fuel >= 0)
        {
            GameObject baseNode = (GameObject)m_nodes[0];

            if (baseNode.GetComponent<nodeScript>().GetReserveFuel() + fuel <=
                baseNode.GetComponent<nodeScript>().GetMaxFuelCapacity())
            {                
                baseNode.GetComponent<nodeScript>().AddReserveFuel(fuel);
                m_reserveFuel -= fuel;
            }
            
        }
    }

    // For exiting build phase outside of the class
    public void SetPlayerState(PlayerState playerState)
    {
        m_playerState = playerState;

        if (m_playerState == PlayerState.PLAYERSTATE_NORMAL)
        {
            FromBuildToNormal();
        }
    }

    public void SetNumberOfTotalShards(int shards)
    {
        m_numberOfTotalShards = shards;
    }

    public void AddActiveShards(int shard)
    {
        m_numberOfActiveShards += shard;

        // Reaching the total switches to game over and hides the HUD counters; shardScript calls
        // this after SetPlayerState, so game over is the state that remains.
        if (m_numberOfActiveShards >= m_numberOfTotalShards)
        {
            m_playerState = PlayerState.PLAYERSTATE_GAMECOMPLETE;

            GetComponent<UIScript>().GameOver();
        }
    }

    public void AddGold(int gold)
    {
        m_gold += gold;
    }

    void AddFuel(int fuel)
    {
        m_reserveFuel += fuel;
    }

    public int GetGold()
    {
        return m_gold;
    }

    public int GetFuel()
    {
        return m_reserveFuel;
    }

    public int GetActiveShards()
    {
        return m_numberOfActiveShards;
    }

    public int GetTotalShards()
    {
        return m_numberOfTotalShards;
    }
}
