/*
 * Unity component that exposes a particle system for the winner, assigned in the inspector.
 */
using UnityEngine;

public class MGParicleSystem : MonoBehaviour {
    public ParticleSystem particleSystemWinner;
   
    void Start () {
        float resolution = Screen.width / 2;
	}

    void Update () {
	
	}
}
