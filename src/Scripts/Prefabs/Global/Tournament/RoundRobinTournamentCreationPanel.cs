/*
 * A Unity component whose Start and Update methods are empty, so it adds no behaviour of its own.
 */
using UnityEngine;

public class RoundRobinTournamentCreationPanel : MonoBehaviour {

    void Start () {
	
	}
	
	void Update () {
	
	}
}
