/*
 * Empty Unity component class with no members of its own.
 */
using UnityEngine;

public class FLIPHandler : MonoBehaviour
{
}
