/*
 * Component that holds two strings and two textures and has no methods.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {
	public string caption;
	public string validStreaker;
	public Texture2D collectionTexture;
	public Texture2D inactiveCollectionTexture;
}
