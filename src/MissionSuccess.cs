/*
 * Component whose Start and Update do nothing.
 */
using UnityEngine;

public class MissionSuccess : MonoBehaviour {

    void Start() {
    }

    void Update() {
    }
}
