/*
 * Raises OnDestroy and then destroys itself when it enters a trigger tagged
 * ObstacleDestroyCollider, so listeners can update their counts.
 */
using System;
using UnityEngine;

public class ObstacleDestroy : MonoBehaviour
{
    public event Action OnDestroy;
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "ObstacleDestroyCollider")
        {
            OnDestroy?.Invoke();
            Destroy(gameObject);
        }
    }
}
