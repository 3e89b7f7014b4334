using System;
using UnityEngine;

/// <summary>
/// Scrolls a material texture horizontally at 0.3 units per second. It wraps after one full width.
/// </summary>
public class AnimateMatOffset : MonoBehaviour
{
	
	Material mat;
	Vector2 offset = Vector2.zero;
	public String materialTextureName = "_MainTex";
	float rate = 0.3f;
	
	
	// Use this for initialization
	void Start () 
	{
		// renderer.material makes a per-object copy, so other objects using the material do not
		// scroll.
		mat = gameObject.renderer.material;	
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{				
		offset.x += rate * Time.deltaTime;
		
		if(offset.x > 1)
		{
			// Resetting to 0 rather than subtracting 1 drops any overshoot, which can cause a tiny
			// jump.
			offset.x = 0;
		}
		
		mat.SetTextureOffset(materialTextureName,offset);
	}
}
