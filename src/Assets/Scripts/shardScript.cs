/*
 * A shard that a fuelled node activates from an adjacent cell. Activate acts once: it raises the
 * shared node reserve cap by 20, starts the player's camera cutscene and removes the shard's HUD
 * icon. Update then fades the sprite toward the active colour. Once the colour matches, it returns
 * the player to normal and counts the shard.
 */
using UnityEngine;



public class shardScript : MonoBehaviour
{
    const int c_RESERVE_FUEL_CHANGE = 20;

    [SerializeField]
    bool m_isActive;

    bool m_letPlayerGo;

    Color m_activeColor;

    GameObject m_player;

    // Use this for initialization
    void Start()
    {
        m_activeColor = new Color(0.4f, 0.84f, 0.95f);

        m_player = GameObject.Find("Player");
    }

    // Update is called once per frame
    void Update()
    {
        SpriteRenderer sp = GetComponent<SpriteRenderer>();

        if (m_isActive && sp.color != m_activeColor)
        {
            sp.color = Color.Lerp(sp.color, m_activeColor, 10.0f * Time.deltaTime);
        }

        // m_letPlayerGo makes this fire once, and the player leaves the cutscene only when the
        // fade reaches the active colour.
        if (!m_letPlayerGo && sp.color == m_activeColor)
        {
            m_letPlayerGo = true;
            m_player.GetComponent<playerScript>().SetPlayerState(PlayerState.PLAYERSTATE_NORMAL);
            m_player.GetComponent<playerScript>().AddActiveShards(1);
        }

    }

    public void Activate()
    {
        if (!m_isActive)
        {
            nodeScript.AddReserveFuelCapacity(c_RESERVE_FUEL_CHANGE);

            m_player.GetComponent<playerScript>().StartShardCutsceen(this.transform.position);

            GameObject.Find("Player").GetComponent<UIScript>().RemoveShardIcon(this.transform.position);

            m_isActive = true;
        }
    }

    public bool IsActive()
    {
        return m_isActive;
    }
}
