/*
 * Unity component whose Awake is empty, so it adds no behaviour.
 */
using UnityEngine;

public class AdColonyRemoveForAmazon : MonoBehaviour
{
	void Awake ()
	{
	}
}
