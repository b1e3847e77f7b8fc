/*
 * Unity component for an arena object, with empty Start and Update callbacks.
 */
using Messages;
using UnityEngine;

public class ArenaPrefab : MonoBehaviour
{ 
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
