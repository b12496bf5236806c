/*
 * Sends a NavMeshAgent to random ground points near its current position, choosing a new one
 * within 10 units of the current target; pressing E swaps the target for the position of the
 * object named "Player".
 */
using UnityEngine;
using UnityEngine.AI;

public class enemyAIPatrol : MonoBehaviour
{
    private GameObject player;
    private NavMeshAgent agent;
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private LayerMask playerLayer;
    private Vector3 destPoint;
    bool walkpointSet;
    [SerializeField] private float range;

    #region Start & Update
    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        player = GameObject.Find("Player");
        
    }

    void Update()
    {
        if(!Input.GetKeyDown(KeyCode.E))
        {
            Patrol();
        }else{
            // The agent only gets this next frame if a walk point is still set; otherwise
            // SearchForDestination replaces it.
            destPoint = player.GetComponent<Transform>().position;
        }

    }
    #endregion

    #region Patrol
    private void Patrol()
    {
        if(!walkpointSet)
        {
            SearchForDestination();
        }
        if(walkpointSet)
        {
            agent.SetDestination(destPoint);
        }
        // Points lie at most range × 1.41 away, so with range below about 7.07 each point is
        // replaced every frame.
        if(Vector3.Distance(transform.position, destPoint) < 10)
        {
            walkpointSet = false;
        }
    }
    #endregion

    #region Destination
    private void SearchForDestination()
    {
        float z = Random.Range(-range, range);
        float x = Random.Range(-range, range);

        destPoint = new Vector3(transform.position.x + x, transform.position.y, transform.position.z + z);

        if(Physics.Raycast(destPoint, -Vector3.up, Mathf.Infinity, groundLayer))
        {
            walkpointSet = true;
        }
    }
    #endregion
}
