/*
 * Sits on the base node: every two seconds it hands all gold the base's nodeScript holds to the
 * Player object found at Start.
 */
using UnityEngine;

public class baseScript : MonoBehaviour {

    private float m_sendGoldDelay;

    private float m_sendGoldTime;

    private GameObject m_player;

	// Use this for initialization
	void Start () {

        m_player = GameObject.Find("Player");

        m_sendGoldDelay = 2.0f;

        m_sendGoldTime = Time.time + m_sendGoldDelay;
	}
	
	// Update is called once per frame
	void Update () {

        if (Time.time >= m_sendGoldTime)
        {
            GetComponent<nodeScript>().SendPlayerGold(m_player);

            m_sendGoldTime = Time.time + m_sendGoldDelay;
        }

	}
}
