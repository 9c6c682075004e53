using UnityEngine;

public class shardIconScript : MonoBehaviour
{
    Vector3 m_shardPosition;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
 
    }

    /// <summary>
    /// The shard's world position, also the key RemoveShardIcon matches on.
    /// </summary>
    public void SetShardPosition(Vector3 pos)
    {
        m_shardPosition = pos;
    }

    public Vector3 GetShardPosition()
    {
        return m_shardPosition;
    }
}
