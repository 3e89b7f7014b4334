using UnityEngine;

public class GrowLblBg : MonoBehaviour {

	public UILabel label;
	public UISlicedSprite sprite;
	
	float prevLength;
	
	void Awake(){
		if(sprite == null){
			sprite = GetComponent<UISlicedSprite>();
		}
	}
	
	void Update () {
	
		// Rescales only when the label width changes. The 34 and +3 map the label's relative width
		// to the background scale.
		if(label.relativeSize.x != prevLength){
			if(string.IsNullOrEmpty(label.text)){
				sprite.enabled = false;
				// prevLength is reset here, so an empty label is checked again every frame.
				prevLength = -1f;
				return;
			}
			sprite.enabled = true;
			Vector3 newScale = sprite.transform.localScale;
			newScale.x = (label.relativeSize.x * 34f) + 3f;
			sprite.transform.localScale = newScale;
			
			prevLength = label.relativeSize.x;
		}
	}
}
