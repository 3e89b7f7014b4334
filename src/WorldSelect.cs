/*
 * Controls a world-select screen of three scrollable world maps and shows one map at a time. It
 * saves each map's scroll offset on Hide and restores it on Show, refreshes the level buttons, and
 * finds the next playable level. On start it opens a map or shows one-time dialogs, depending on
 * static flags in LoadNextLevel. Children are switched on in Awake so the level buttons can be
 * collected, then switched off two frames later.
 */
using UnityEngine;
using System.Collections;

public class WorldSelect : MonoBehaviour {
	
	public SpinXTimes gearSpin;
	public TweenPosition optionsSlide;
	bool optionsShowing;

	/// <summary>
	/// Which world map is showing, 1 to 3; CurrentDraggable and RefreshLevelButtons fall back to
	/// world 1 for any other value.
	/// </summary>
	int mapShowing = 1;
	
	public GameObject worldMap1;
	public GameObject worldMap2;
	public GameObject worldMap3;
	
	public Camera uiCamera;
	
	public GameObject cinematic1Button;
	public GameObject cinematic2Button;
	public GameObject cinematic3Button;
	
	public UIDraggablePanel world1Draggable; 
	public UIDraggablePanel world2Draggable; 
	public UIDraggablePanel world3Draggable; 
	
	/// <summary>
	/// Filled by HideAfterStart, so these are null until two frames after Start.
	/// </summary>
	[HideInInspector] public LevelDetailDisplay[] world1LvlButtons;
	[HideInInspector] public LevelDetailDisplay[] world2LvlButtons;
	[HideInInspector] public LevelDetailDisplay[] world3LvlButtons;
	
	[HideInInspector] public bool showing;
	
	/// <summary>
	/// Negated local positions of each map's draggable panel, saved by CaptureOffsets; being
	/// static, they outlive this instance.
	/// </summary>
	public static Vector3 lastWorld1Offsets;
	public static Vector3 lastWorld2Offsets;
	public static Vector3 lastWorld3Offsets;
	
	void Awake(){
		ObjectBroker.Register(this);
		NGUITools.SetActiveChildren(gameObject, true);
	}
	
	/// <summary>
	/// The lookup must happen while the children are still active, since GetComponentsInChildren
	/// skips inactive objects by default; only after that are they switched off.
	/// </summary>
	IEnumerator HideAfterStart(){
		yield return null;
		yield return null;
		
		world1LvlButtons = world1Draggable.gameObject.GetComponentsInChildren<LevelDetailDisplay>();
		world2LvlButtons = world2Draggable.gameObject.GetComponentsInChildren<LevelDetailDisplay>();
		world3LvlButtons = world3Draggable.gameObject.GetComponentsInChildren<LevelDetailDisplay>();
		NGUITools.SetActiveChildren(gameObject, false);
	}
	
	/// <summary>
	/// Waiting three frames lets HideAfterStart finish its hide first, so the map opened here stays
	/// visible. Each end message is shown once, guarded by its own stored key.
	/// </summary>
	IEnumerator DelayAutoShowMap(){
		yield return null;
		yield return null;
		yield return null;
		ObjectBroker.Get<PreWorldSelect>().ShowMap(LoadNextLevel.worldToOpen);
		
		if(LoadNextLevel.worldToOpen == 2 && !KeychainPrefs.HasKey("SeenEndMsg")){
			KeychainPrefs.SetInt("SeenEndMsg", 1);
			ObjectBroker.Get<Dialog>().ShowOk("Congratulations", "You've freed the Jungle of the Dog's tyranny. Dog bases have been reported to the east. To the Desert!", "OK");
		}
		
		if(LoadNextLevel.worldToOpen == 3 && !KeychainPrefs.HasKey("SeenEndMsg2")){
			KeychainPrefs.SetInt("SeenEndMsg2", 1);
			ObjectBroker.Get<Dialog>().ShowOk("Congratulations", "You've liberated the desert of the dogs military encampments! Next you'll take on the dog capital of Dogma.", "OK");
		}
	}
	
	void Start() {
		StartCoroutine(HideAfterStart());
		if(LoadNextLevel.openLvlSelect) {
			StartCoroutine(DelayAutoShowMap());
		}
		
		// Cleared so the map opens automatically only once per request.
		LoadNextLevel.openLvlSelect = false;
		
		if(LoadNextLevel.showEliteUnlockedDialog){
			LoadNextLevel.showEliteUnlockedDialog = false;
			ObjectBroker.Get<Dialog>().ShowOk("Elite Missions Unlocked!", "Go back to complete levels in elite mode to earn more cash!", "OK");
		}
	}
	
	public void Hide () {
		CaptureOffsets();
		NGUITools.SetActiveChildren(gameObject, false);
		ResetCameraSize();
		showing = false;
		if(ObjectBroker.Get<PreWorldSelect>() != null){
			// The current map's panel x and y go to the zoom-out tween; a missing panel or a map
			// number outside 1 to 3 falls back to the origin.
			if(world1Draggable != null && mapShowing == 1){
				ObjectBroker.Get<PreWorldSelect>().PlayZoomWorldOutTween(new Vector3(world1Draggable.transform.localPosition.x, world1Draggable.transform.localPosition.y, 0), 1);
			}else if(world2Draggable != null && mapShowing == 2){
				ObjectBroker.Get<PreWorldSelect>().PlayZoomWorldOutTween(new Vector3(world2Draggable.transform.localPosition.x, world2Draggable.transform.localPosition.y, 0), 2);
			}else if(world3Draggable != null && mapShowing == 3){
				ObjectBroker.Get<PreWorldSelect>().PlayZoomWorldOutTween(new Vector3(world3Draggable.transform.localPosition.x, world3Draggable.transform.localPosition.y, 0), 3);
			}else{
				ObjectBroker.Get<PreWorldSelect>().PlayZoomWorldOutTween(Vector3.zero, mapShowing);
			}
		}
	}
	
	public void HideToMenu(){
		CaptureOffsets();
		NGUITools.SetActiveChildren(gameObject, false);
		ResetCameraSize();
		showing = false;
		if(ObjectBroker.Get<PreWorldSelect>() != null){
			// Same steps as Hide, but plays the tween that zooms fully out to the menu.
			if(world1Draggable != null && mapShowing == 1){
				ObjectBroker.Get<PreWorldSelect>().PlayZoomCompletelyOutTween(new Vector3(world1Draggable.transform.localPosition.x, world1Draggable.transform.localPosition.y, 0), 1);
			}else if(world2Draggable != null && mapShowing == 2){
				ObjectBroker.Get<PreWorldSelect>().PlayZoomCompletelyOutTween(new Vector3(world2Draggable.transform.localPosition.x, world2Draggable.transform.localPosition.y, 0), 2);
			}else if(world3Draggable != null && mapShowing == 3){
				ObjectBroker.Get<PreWorldSelect>().PlayZoomCompletelyOutTween(new Vector3(world3Draggable.transform.localPosition.x, world3Draggable.transform.localPosition.y, 0), 3);
			}else{
				ObjectBroker.Get<PreWorldSelect>().PlayZoomCompletelyOutTween(Vector3.zero, mapShowing);
			}
		}
	}
	
	public void ResetCameraSize(){
		uiCamera.orthographicSize = 1;
	}
	
	public void Show(int map, Vector3 positionOffsets) {
		
		// The options panel snaps back to its closed position each time the screen opens.
		optionsSlide.Reset();
		optionsSlide.transform.localPosition = optionsSlide.from;
		optionsShowing = false;
		
		showing = true;
		NGUITools.SetActiveChildren(gameObject, true);
		mapShowing = map;
		
		// All children were just switched on, so the two other maps are turned off; any other map
		// number leaves all three visible.
		if(map == 1){ 
			NGUITools.SetActive(worldMap2, false);
			NGUITools.SetActive(worldMap3, false);
		}else if(map == 2){
			NGUITools.SetActive(worldMap1, false);
			NGUITools.SetActive(worldMap3, false);
		}else if(map == 3){
			NGUITools.SetActive(worldMap1, false);
			NGUITools.SetActive(worldMap2, false);
		}
		
		DelayedButtonRefresh(positionOffsets);
		
		// The cinematic plays only on the first visit to world 1; for map 1 the key written is
		// FirstClick1, the same key that is checked.
		if(map == 1 && !KeychainPrefs.HasKey("FirstClick1")){
			Debug.Log("View cinematic");
			KeychainPrefs.SetInt("FirstClick" + map, 1);
			ShowWorld1Vid();
		}else{
			Debug.Log("Not viewing cinematic, map = " + map);
		}
	}
	
	void DelayedButtonRefresh(Vector3 positionOffsets){
		//move the new world to the left position so that the buttons aren't drawn in the wrong place
		CurrentDraggable().transform.localPosition = new Vector3(-positionOffsets.x, -positionOffsets.y, CurrentDraggable().transform.localPosition.z);
		UIPanel panel = CurrentDraggable().GetComponent<UIPanel>();
		Vector4 newBounds = panel.clipRange;
		newBounds.x = positionOffsets.x;
		newBounds.y = positionOffsets.y;
		panel.clipRange = newBounds;
		
		RefreshLevelButtons(mapShowing);
	}
	
	public void CaptureOffsets(){
		// Reads all three panels, so each must be assigned.
		lastWorld1Offsets = -world1Draggable.transform.localPosition;
		lastWorld2Offsets = -world2Draggable.transform.localPosition;
		lastWorld3Offsets = -world3Draggable.transform.localPosition;
	}
	
	private UIDraggablePanel CurrentDraggable(){
		if(mapShowing == 1){
			return world1Draggable;
		}else if(mapShowing == 2){
			return world2Draggable;
		}else if(mapShowing == 3){
			return world3Draggable;
		}
		return world1Draggable;
	}
	
	private void RefreshLevelButtons(int world){
		LevelDetailDisplay[] buttons = world1LvlButtons;
		if(world == 2) buttons = world2LvlButtons;
		else if(world == 3) buttons = world3LvlButtons;
		
		for(int i = 0; i < buttons.Length; i++){
			buttons[i].Refresh();
		}
	}
	
	/// <summary>
	/// Returns the button of the first level with no stars whose previous level either doesn't
	/// exist or has stars. For example, if level B has prevLevel A, A has 3 stars and B has 0, B's
	/// button is chosen. Returns null when no such level is found.
	/// </summary>
	public LevelDetailDisplay GetCurrentLevelButton(int world){
		LevelDetailDisplay[] buttons = world1LvlButtons;
		if(world == 2) buttons = world2LvlButtons;
		else if (world == 3) buttons = world3LvlButtons;
		
		bool firstLockedFound = false;
		int i = 0;
		for(i = 0; i < buttons.Length; i++){
			int lvlScore = KeychainPrefs.GetInt("Stars4Lvl" + buttons[i].levelDetails.levelKey);
			if(lvlScore <= 0){
				if(buttons[i].levelDetails.prevLevel == null){
					firstLockedFound = true;
					break;
				}else{
					int prevLvlScore = KeychainPrefs.GetInt("Stars4Lvl" + buttons[i].levelDetails.prevLevel.levelKey);
					if(prevLvlScore > 0){
						firstLockedFound = true;
						break;
					}
				}
			}
		}
		
		if(!firstLockedFound){
			return null;
		}
		
		return buttons[i];
	}
	
	public void ToggleOptions(){
		// StartSpin and Play receive the old state before it is flipped.
		gearSpin.StartSpin(optionsShowing);
		optionsSlide.Play(!optionsShowing);
		optionsShowing = !optionsShowing;
	}
	
	public void OpenStore(){
		ResetCameraSize();
		InAppPurchase.directOrigin = "WorldMap";
		ObjectBroker.Get<ProductPanel>().Show();
	}
	
	bool watchingVideo;
	public void ShowWorld1Vid () {
		watchingVideo = true;
		string url = "world1Cinematic.mp4";
		Debug.Log("Playing world1 video ");
		Handheld.PlayFullScreenMovie(url, Color.black, FullScreenMovieControlMode.Full);
	}
}
