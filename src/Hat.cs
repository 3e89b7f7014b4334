/*
 * Labels a hat with its HatType for HatPool to file it.
 */
using UnityEngine;

public class Hat : MonoBehaviour 
{
	public HatPool.HatType myType;
}
