/*
 * One gold-mining node in a tree rooted at the base node. A non-base node activates adjacent
 * shards once it first has fuel. While fuelled, it pulls up to 10 gold from its grid cell each
 * second and passes 10 gold to its send target every two seconds; it burns one fuel every five
 * seconds. Every node, base included, pushes fuel from its reserve down to its children every 0.1
 * seconds. The reserve cap is shared by all nodes and raised by shard activation. The player fills
 * the base's reserve, and baseScript drains the base's gold to the player.
 */
using UnityEngine;
using System.Collections;

public class nodeScript : MonoBehaviour {

    const int c_GRID_POINT_SIZE = 16;

    const int c_NUMBER_OF_CONNECTIONS = 4;

    [SerializeField]
    int m_gold;         // Gold Received

    [SerializeField]
    int m_fuel;

    [SerializeField]
    int m_reserveFuel;  // This can only be used to send to child nodes

    [SerializeField]
    int m_test;

    /// <summary>
    /// Static, so one cap applies to every node's reserve, and AddReserveFuelCapacity raises it for
    /// all nodes at once.
    /// </summary>
    static int m_maxReserveFuelCount = 20;

    /// <summary>
    /// Cap on working fuel, the fuel that extraction and sending depend on.
    /// </summary>
    const int c_MAX_FUEL_COUNT = 20;

    GameObject m_sendTarget;

    GameObject m_grid;

    GameObject m_fuelMeter;

    ArrayList m_childrenNodes = new ArrayList();
    
    float m_extractGoldDelay;

    float m_sendGoldDelay;

    float m_sendFuelDelay;

    float m_endBumpDelay;

    float m_fuelDepleteDelay;

    float m_extractGoldTime;

    float m_sendGoldTime;

    float m_sendFuelTime;

    float m_endBumpTime;

    float m_fuelDepleteTime;

    /// <summary>
    /// Resting x scale that the bump pulse swings around.
    /// </summary>
    float m_baseScale;

    bool m_isBase;

    bool m_bump;

    bool m_visualiseSend;

    /// <summary>
    /// Set once the node first has working fuel, so its neighbours are checked for shards only a
    /// single time.
    /// </summary>
    bool m_shardsChecked;

    /// <summary>
    /// Captured before the random jitter in Start, so it stays the whole-number cell used for grid,
    /// shard and spawn lookups.
    /// </summary>
    Vector3 m_gridPosition;

    Vector3 m_sendVisualisationPos;

    static int m_count = 0;

	// Use this for initialization
	void Start ()
    {
        m_grid = GameObject.Find("Grid");

        m_gold = 0;

        m_fuel = 0;

        m_reserveFuel = 0;

        m_extractGoldDelay = 1.0f;

        m_sendGoldDelay = 2.0f;

        m_sendFuelDelay = 0.1f;

        m_endBumpDelay = 0.5f;

        m_fuelDepleteDelay = 5.0f;

        m_extractGoldTime = Time.time + m_extractGoldDelay;

        m_sendGoldTime = Time.time + m_sendGoldDelay;

        m_sendFuelTime = Time.time + m_sendFuelDelay;

        m_endBumpTime = Time.time + m_endBumpDelay;

        m_fuelDepleteTime = Time.time + m_fuelDepleteDelay;

        m_bump = false;

        m_visualiseSend = false;

        m_gridPosition = this.transform.position;

        m_baseScale = this.transform.localScale.x;

        // The base holds no working fuel; it only stores and passes on reserve, and Update skips
        // mining, sending and depletion for it.
        if (this.tag == "base")
        {
            m_isBase = true;

            m_reserveFuel = m_fuel;

            m_fuel = 0;
        }
        else
        {
            m_fuelMeter = this.transform.Find("Fuel Meter").gameObject;

            this.name = "Node" + m_count++;

            // Visual jitter of up to 0.15 each way; lookups use m_gridPosition, not this moved
            // position.
            this.transform.position += new Vector3(RandomGen(-0.15f, 0.15f), RandomGen(-0.15f, 0.15f));
        }

    }

    /// <summary>
    /// Checks the four orthogonal neighbour cells of the grid position and activates any shard
    /// there; Activate does nothing for a shard already active.
    /// </summary>
    void CheckForShard()
    {
        Vector3[] checkPoints = new Vector3[c_NUMBER_OF_CONNECTIONS];

        checkPoints[0] = m_gridPosition + new Vector3(-1, 0);

        checkPoints[1] = m_gridPosition + new Vector3(0, 1);

        checkPoints[2] = m_gridPosition + new Vector3(1, 0);

        checkPoints[3] = m_gridPosition + new Vector3(0, -1);

        for (int i = 0; i < c_NUMBER_OF_CONNECTIONS; i++)
        {
            if (m_grid.GetComponent<gridScript>().FindIfShardExistsHere(checkPoints[i]))
            {
                GameObject shard = m_grid.GetComponent<gridScript>().GetShardAtPosition(checkPoints[i]);

                shard.GetComponent<shardScript>().Activate();
            }
        }
    }

	// Update is called once per frame
	void Update ()
    {

        // Copies the shared cap into a serialized field each frame so each node shows it.
        m_test = m_maxReserveFuelCount;

        // Extract Gold and Send Gold
        // Bases dont have to do this
        if (!m_isBase)
        {
            if (m_fuel > 0 && !m_shardsChecked)
            {
                CheckForShard();

                m_shardsChecked = true;
            }

            ExtractGold();

            SendGold();

            if (Time.time >= m_fuelDepleteTime)
            {
                DepleteFuel();

                m_fuelDepleteTime = Time.time + m_fuelDepleteDelay;
            }

            // Meter height is the share of working fuel, so 10 of 20 gives 0.5; the float cast
            // avoids integer division to 0.
            m_fuelMeter.transform.localScale = new Vector3(1, (float)m_fuel / c_MAX_FUEL_COUNT, 1);
        }

        // Send Fuel
        SendFuel();

        Bump();
	}

    void ExtractGold()
    {
        if (Time.time >= m_extractGoldTime)
        {
            ExtractGoldFromGrid();

            m_extractGoldTime = Time.time + m_extractGoldDelay;
        }
    }

    void SendGold()
    {
        if (Time.time >= m_sendGoldTime)
        {
            SendTargetGold(10);

            m_sendGoldTime = Time.time + m_sendGoldDelay;
        }

        if (m_visualiseSend)
        {
            VisualiseSend();

            MoveSendVisualisation();
        }
    }

    void SendFuel()
    {
        if (Time.time >= m_sendFuelTime)
        {
            SendChildrenFuel(m_maxReserveFuelCount);
            
            m_sendFuelTime = Time.time + m_sendFuelDelay;
        }
    }

    void ExtractGoldFromGrid()
    {
        // Only extract gold from grid when we have fuel
        if (m_fuel > 0 && m_grid.GetComponent<gridScript>().GetGridGold(m_gridPosition) > 0)
        {            
            // Takes at most 10 per tick: a cell with 7 left gives 7 and drops to 0, after which
            // the check above stops extraction.
            int goldAmount = Mathf.Min(10, m_grid.GetComponent<gridScript>().GetGridGold(m_gridPosition));

            m_grid.GetComponent<gridScript>().TakeGoldFromGridPoint(m_gridPosition, goldAmount);

            m_gold += goldAmount;

            StartBump();
        }
    }

    void SendTargetGold(int gold)
    {
        // Only send target gold when we actually have gold
        if (m_fuel > 0 && m_gold - gold >= 0)
        {
            // Send target if it exists
            if (m_sendTarget != null)
            {
                m_sendTarget.GetComponent<nodeScript>().AddGold(gold);
            }

            m_gold -= gold;

            StartBump();

            // The line's far end starts at this node and MoveSendVisualisation walks it toward the
            // target.
            m_sendVisualisationPos = transform.position;

            m_visualiseSend = m_sendTarget != null;
        }
    }

    void DepleteFuel()
    {
        if (m_fuel - 1 >= 0)
            m_fuel -= 1;
    }

    void VisualiseSend()
    {
        LineRenderer line = this.GetComponent<LineRenderer>();

        line.enabled = true;

        line.SetPosition(0, transform.position);

        line.SetPosition(1, m_sendVisualisationPos);
    }

    void MoveSendVisualisation()
    {
        // Moves 0.06 units per frame toward the target and stops within 0.08; m_sendTarget is set
        // here because m_visualiseSend is only true when a target exists.
        Vector3 moveDir = (m_sendTarget.transform.position - transform.position).normalized * 0.06f;

        m_sendVisualisationPos += moveDir;

        if (Vector3.Distance(m_sendVisualisationPos, m_sendTarget.transform.position) < 0.08f)
        {
            m_visualiseSend = false;

            this.GetComponent<LineRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Hands over all held gold in one go; baseScript calls this on the base.
    /// </summary>
    public void SendPlayerGold(GameObject player)
    {
        if (m_gold > 0)
        {
            player.GetComponent<playerScript>().AddGold(m_gold);

            m_gold = 0;

            StartBump();
        }
    }

    /// <summary>
    /// Sends the given amount only when that much is held; otherwise nothing changes.
    /// </summary>
    public void SendPlayerGold(GameObject player, int gold)
    {
        if (m_gold - gold >= 0)
        {
            player.GetComponent<playerScript>().AddGold(gold);

            m_gold -= gold;

            StartBump();
        }
    }

    /// <summary>
    /// First limits the request to the reserve. A non-base node tops its working fuel up to 20 from
    /// that amount. The rest is dealt one unit at a time, round-robin, to children whose reserve is
    /// under the shared cap. Example: reserve 15, fuel 12 and a request of 20 clamps to 15; 8 go to
    /// working fuel, and the last 7 split over two empty children as 4 and 3.
    /// </summary>
    public void SendChildrenFuel(int fuel)
    {
        // cannot send more than we have in reserves

        if (fuel > m_reserveFuel)
            fuel = m_reserveFuel;

        if (!m_isBase)
        {
            int remainingFuel = c_MAX_FUEL_COUNT - m_fuel;

            if (remainingFuel > fuel)
                remainingFuel = fuel;

            fuel -= remainingFuel;

            m_reserveFuel -= remainingFuel;

            m_fuel += remainingFuel;
        }

        while (m_childrenNodes.Count > 0 && fuel > 0)
        {
            bool cantSendFuel = true;

            foreach (GameObject go in m_childrenNodes)
            {
                if (go.GetComponent<nodeScript>().GetReserveFuel() < m_maxReserveFuelCount)
                {
                    fuel--;

                    m_reserveFuel--;

                    go.GetComponent<nodeScript>().AddReserveFuel(1);

                    cantSendFuel = false;
                }

                if (fuel <= 0)
                    break;
            }

            // A pass where no child could take fuel ends the loop, so children at the cap never
            // stall it.
            if (cantSendFuel)
                break;
        }
    }

    /// <summary>
    /// Restarts the 0.5-second pulse; repeated calls extend it.
    /// </summary>
    void StartBump()
    {
        m_bump = true;

        m_endBumpTime = Time.time + m_endBumpDelay;
    }

    void Bump()
    {
        if (Time.time >= m_endBumpTime)
        {
            m_bump = false;
        }

        if (m_bump)
        {
            // Scale swings 0.01 either side of the resting scale with a period of about 0.4
            // seconds.
            float s = m_baseScale + Mathf.Sin(Time.time * 3.14f * 5.0f) * 0.01f;

            transform.localScale = new Vector3(s, s, 1);
        }
    }

    /// <summary>
    /// Private, but other nodeScript instances can call it; a parent's gold grows this way when a
    /// child sends.
    /// </summary>
    void AddGold(int gold)
    {
        m_gold += gold;
    }

    public void AddFuel(int fuel)
    {
        m_fuel += fuel;

        if (m_fuel > c_MAX_FUEL_COUNT)
        {
            m_fuel = c_MAX_FUEL_COUNT;
        }
    }

    /// <summary>
    /// Any excess over the shared cap is dropped; SendChildrenFuel only gives to children below the
    /// cap.
    /// </summary>
    public void AddReserveFuel(int fuel)
    {
        m_reserveFuel += fuel;

        // Cap off the max reserve fuel
        if (m_reserveFuel > m_maxReserveFuelCount)
        {
            m_reserveFuel = m_maxReserveFuelCount;
        }
    }

    public static void AddReserveFuelCapacity(int capacity)
    {
        m_maxReserveFuelCount += capacity;
    }

    public void AddChild(GameObject node)
    {
        m_childrenNodes.Add(node);
    }

    public void SetSendTarget(GameObject sendTarget)
    {
        m_sendTarget = sendTarget;
    }

    public Vector3 GetGridPosition()
    {
        return m_gridPosition;
    }

    public int GetReserveFuel()
    {
        return m_reserveFuel;
    }

    /// <summary>
    /// This is the working-fuel cap, not the shared reserve cap; playerScript compares the base's
    /// reserve against it.
    /// </summary>
    public int GetMaxFuelCapacity()
    {
        return c_MAX_FUEL_COUNT;
    }

    int RandomGen(int min, int max)
    {
        return Random.Range(min, max);
    }

    float RandomGen(float min, float max)
    {
        return Random.Range(min, max);
    }
}
