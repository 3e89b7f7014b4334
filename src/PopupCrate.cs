using UnityEngine;

/// <summary>
/// Everything to do with the popup crate that appears when explosion animation occurs
/// </summary>
public class PopupCrate : MonoBehaviour 
{
	public ModelExploder exploder;
    public Renderer nonExplodeRenderer;
	
	public static PopupCrate instance;
	
	// Use this for initialization
	void Awake () 
	{
		instance = this;
        nonExplodeRenderer.enabled = false;
	}
	
	// Use this for initialization
	void Start () 
	{
		exploder.Reconstruct ();
	}
	
    public void Show()
    {
        nonExplodeRenderer.enabled = true;
    }
	
	public void Explode()
	{
        nonExplodeRenderer.enabled = false;
		exploder.Explode();
        SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_crate_smash1", audio, true, 1f, true);
        SoundManager.instance.PlaySoundFromResourcesDelayed("Sounds/GUI/SndGUI_crate_award", null, 0.5f);
	}
}
