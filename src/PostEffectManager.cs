using UnityEngine;

/// <summary>
/// handles post process(Full Screen Shader Effect) manager 
/// </summary>
public class PostEffectManager : MonoBehaviour {
	
	// enable/disable post process
	public bool isPostProcessEnabled;
	
	// postprocess multiplier shader effect
	public UnityEngine.GameObject DofObject;
	
	// default camera object
	public Camera DefaultCam;
	
	// static instance
	public static PostEffectManager instance;
	
	// ShaderCameraMatrix component object
	public ShaderCameraMatrix shaderMatrix;
	
	 public bool useAutoset = true;
	
	void Awake () {
	   instance = this;
    }
	// Use this for initialization
	void Start () {

	}
	
	// turn off / on post process
	public void SetPostProcess(bool state) {
	    // The effect camera and the default camera swap the MainCamera tag, so only one of them
	    // holds it at a time.
	    DofObject.SetActiveRecursively(state);
		DofObject.tag = state ? "MainCamera" : "Untagged";
		// using with full screen effect make opaque default camera to optimize
		DefaultCam.enabled = !state;
		shaderMatrix.enabled = !state;
		DefaultCam.tag = state ? "Untagged" : "MainCamera";
        
    }
	// back to Default 
	public void SetGlobal(bool state) {
	    DofObject.SetActiveRecursively(state);
		DofObject.tag = state ? "MainCamera" : "Untagged";
		DefaultCam.enabled = state;
		shaderMatrix.enabled = state;
		DefaultCam.tag = state ? "Untagged" : "MainCamera";
        
    }
}
