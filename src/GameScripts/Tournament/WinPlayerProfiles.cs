/*
 * A MonoBehaviour whose Start and Update hooks run no code.
 */
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WinPlayerProfiles : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
