/*
 * Drives the on-screen HUD. Each frame it writes the player's gold, reserve fuel and shard count
 * into Canvas text. It also keeps one icon per shard that was inactive at Start, placed at that
 * shard's position and pinned to the screen border when the shard is off screen. Start reads
 * shards from the grid, so it relies on gridScript having created them in its Awake.
 * shardScript.Activate removes an icon through RemoveShardIcon, and playerScript calls GameOver
 * once every shard is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIScript : MonoBehaviour
{
    private Text m_stats;
    private Text m_shards;
    private Text m_gameComplete;
    playerScript m_player;
    /// <summary>
    /// Icon objects for shards that were inactive at Start; each icon stores its shard's world
    /// position, which is also the key RemoveShardIcon matches on.
    /// </summary>
    ArrayList m_shardIcons;
    gridScript m_grid;

    // Use this for initialization
    void Start()
    {
        GameObject go = GameObject.Find("Canvas").transform.Find("Stats").gameObject;

        m_stats = go.GetComponent<Text>();

        go = GameObject.Find("Canvas").transform.Find("Shards").gameObject;

        m_shards = go.GetComponent<Text>();

        go = GameObject.Find("Player");

        m_player = go.GetComponent<playerScript>();

        go = GameObject.Find("Canvas").transform.Find("GameComplete").gameObject;

        m_gameComplete = go.GetComponent<Text>();

        m_shardIcons = new ArrayList();

        m_grid = GameObject.Find("Grid").GetComponent<gridScript>();

        GameObject shardIconPrefab = (GameObject)Resources.Load("Prefabs/ShardIcon");

        // GetShard returns null past the last index, which ends this loop; only shards still
        // inactive get an icon.
        for (int i = 0; m_grid.GetShard(i) != null; i++)
        {
            if (!m_grid.GetShard(i).GetComponent<shardScript>().IsActive())
            {
                GameObject shardIcon = (GameObject)Instantiate(shardIconPrefab);

                m_shardIcons.Add(shardIcon);

                shardIcon.GetComponent<shardIconScript>().SetShardPosition(m_grid.GetShard(i).transform.position);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The fuel shown is the player's own reserve, not any node's.
        m_stats.text = m_player.GetGold() + " gold\n" + (m_player.GetFuel().ToString()) + " Reserve Fuel";
        m_shards.text = m_player.GetActiveShards() + " of " + m_player.GetTotalShards() + " Shards";

        UpdateShardIcons();
    }

    void UpdateShardIcons()
    {
        foreach (GameObject go in m_shardIcons)
        {
            float cameraWidth, cameraHeight;
            Vector3 screenPosition;

            // Half the icon's scale over the screen pixel size, used as an extra inset: scale 1 on
            // an 800-pixel-wide screen gives 0.000625, so x stays within about 0.1006 to 0.8994 of
            // the viewport.
            cameraWidth = go.transform.localScale.x / Screen.width / 2;

            cameraHeight = go.transform.localScale.y / Screen.height / 2;

            screenPosition = go.GetComponent<shardIconScript>().GetShardPosition();

            // Viewport x and y run 0 to 1 across the view, and z keeps the depth, so
            // ViewportToWorldPoint below puts the icon back at the shard's depth.
            screenPosition = Camera.main.WorldToViewportPoint(screenPosition);

            go.GetComponent<SpriteRenderer>().enabled = true;

            // Clamping pins off-screen shards to the nearest border with a 0.1 margin; on-screen
            // shards keep their true position.
            screenPosition.x = Mathf.Clamp(screenPosition.x, cameraWidth + 0.1f, 1 - cameraWidth - 0.1f);

            screenPosition.y = Mathf.Clamp(screenPosition.y, cameraHeight + 0.1f, 1 - cameraHeight - 0.1f);

            go.transform.position = Camera.main.ViewportToWorldPoint(screenPosition);
        }
    }

    public void RemoveShardIcon(Vector3 shardPos)
    {
        foreach (GameObject go in m_shardIcons)
        {
            // Only the first icon with this exact position is removed, and breaking at once stops
            // the foreach over the list just changed.
            if (go.GetComponent<shardIconScript>().GetShardPosition() == shardPos)
            {
                m_shardIcons.Remove(go);

                Destroy(go);

                break;
            }
        }
    }

    public void GameOver()
    {
        m_stats.enabled = false;

        m_shards.enabled = false;

        m_gameComplete.enabled = true;
    }
}
