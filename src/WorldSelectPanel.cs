/*
 * Lets the player switch between the default and Egypt worlds, and buy Egypt with rubies the first
 * time. Ownership is the presence of the EGYPT_BOUGHT_PARAM key in KeychainPrefs. UpdateButtons
 * reads that key to swap the lock and price for the play sprites, while the selected marker
 * follows RoadTileManager's current scene. Choosing a different world fades to black, rebuilds the
 * road, enemies, truck, sky and fog for that scene, unloads unused assets and fades back in.
 * Choosing either world then starts play if the game is over.
 */
using System.Collections;
using UnityEngine;

public class WorldSelectPanel : MonoBehaviour
{
    /// <summary>
    /// KeychainPrefs key whose presence, not its value, marks Egypt as bought.
    /// </summary>
    public static string EGYPT_BOUGHT_PARAM = "BGHT_EGYPT";
    public TweenColor fadeToBlack;
    public UILabel loadingText;
    public UISprite unlockSprite;
    public UISprite unlockSprite2;
    public UILabel unlockPrice;
    public UITexture buttonDefault;
    public UITexture buttonEgypt;
    public UISprite playSprite1;
    public UISprite playSprite2;
    public UISprite egyptSelectedSprite;
    public UISprite defaultSelectedSprite;

    void Awake()
    {
        // The fade overlay's collider is turned on only while a scene change is running.
        fadeToBlack.collider.enabled = false;
        loadingText.text = string.Empty;
    }

    void Start()
    {
        unlockPrice.text = ((int)GameParameters.egyptPrice).ToString();
    }

    public void Show()
    {
        LoadButtonTextures();
        // BringIn and BringOut reach any component on this object that handles them; none is
        // required to be present.
        gameObject.SendMessage("BringIn", gameObject, SendMessageOptions.DontRequireReceiver);
        UpdateButtons();
    }

    public void Hide()
    {
        UnloadButtonTextures();
        gameObject.SendMessage("BringOut", gameObject, SendMessageOptions.DontRequireReceiver);
    }

    void OnEnable()
    {
        UpdateButtons();
    }

    void UpdateButtons()
    {
        if (unlockSprite != null && KeychainPrefs.HasKey(EGYPT_BOUGHT_PARAM))
        {
            unlockSprite.enabled = false;
            unlockSprite2.enabled = false;
            unlockPrice.enabled = false;
            if (playSprite1 != null)
            {
                playSprite1.enabled = true;
            }
            if (playSprite2 != null)
            {
                playSprite2.enabled = true;
            }
        }
        else
        {
            if (playSprite1 != null)
            {
                playSprite1.enabled = false;
            }
            if (playSprite2 != null)
            {
                playSprite2.enabled = false;
            }
        }

        // Any scene other than "default", or a missing RoadTileManager, marks Egypt as selected.
        if (RoadTileManager.instance != null && RoadTileManager.instance.currentScene == "default")
        {
            defaultSelectedSprite.enabled = true;
            egyptSelectedSprite.enabled = false;
        }
        else
        {
            defaultSelectedSprite.enabled = false;
            egyptSelectedSprite.enabled = true;
        }
    }

    void LoadButtonTextures()
    {
        if (buttonDefault != null)
        {
            buttonDefault.mainTexture = (Texture)Resources.Load("Textures/LevelSelect/LevelSelect_default", typeof(Texture));
        }
        if (buttonEgypt != null)
        {
            buttonEgypt.mainTexture = (Texture)Resources.Load("Textures/LevelSelect/LevelSelect_egypt", typeof(Texture));
        }
        buttonDefault.panel.Refresh();
    }

    void UnloadButtonTextures()
    {
    }

    void SelectDefault()
    {
        StartCoroutine(SetScene("default"));
    }

    void SelectEgypt()
    {
        // Without the bought key, selecting Egypt asks to buy it instead of switching.
        if (KeychainPrefs.HasKey(EGYPT_BOUGHT_PARAM))
        {
            StartCoroutine(SetScene("egypt"));
        }
        else
        {
            Dialog.Instance.ShowYesNo("Unlock Egypt", "Unlock Egypt Scene now for " + ((int)GameParameters.egyptPrice).ToString() + " rubies?",
                                      "Yes", "No", PurchaseEgyptNow);
        }
    }

    void PurchaseEgyptNow()
    {
        // Checked at confirmation time. With too few rubies, the ruby purchase panel opens and
        // nothing is charged.
        if ((int)GameParameters.egyptPrice > InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Bucks))
        {
            IAPPanel.rubyInstance.Show();
            return;
        }

        InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, -(int)GameParameters.egyptPrice,
                                               InventoryManager.TransactionType.Spent);

        // Save runs straight after setting the key, once the rubies have been deducted.
        KeychainPrefs.SetInt(EGYPT_BOUGHT_PARAM, 1);
        KeychainPrefs.Save();

        Yerdy.PurchasedItem("BoughtEgypt", YerdyHandler.CurrencyDict((int)GameParameters.egyptPrice));

        StatsTracking.logEvent("BoughtEgypt");

        UpdateButtons();
    }

    IEnumerator SetScene(string sceneName)
    {
        // Selecting the scene that is already loaded skips the reload and only does the play step
        // below.
        if (RoadTileManager.instance.currentScene != sceneName)
        {
            fadeToBlack.collider.enabled = true;
            fadeToBlack.Play(true);
			
			PanelSlider slider = GetComponent<PanelSlider>();
			if (slider != null)
			{
				slider.BringOut();
			}

			// Waits for the fade's duration, so the rebuild happens behind the black overlay.
			yield return new WaitForSeconds(fadeToBlack.duration);

			loadingText.text = "Travelling...";
			RoadTileManager.instance.SetScene(sceneName);
			EnemyManager.instance.LoadBearsByWorld(sceneName);
			GameController.instance.ResetGameStats();
			Truck.instance.Reset();
			Truck.instance.SetupTruckModel();
			Truck.instance.SetupSkybox();
            RenderSettings.fogColor = RoadTileManager.instance.GetCurrentSceneInfo().fogColor;

            RhinoManager.instance.UpdateArmoredTruck();

            // Frees assets the previous scene no longer references, then holds the black screen
            // for 2 s before fading back in.
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            
            yield return new WaitForSeconds(2f);

            loadingText.text = string.Empty;
            fadeToBlack.Play(false);
            fadeToBlack.collider.enabled = false;
		}
		
		// Runs whether or not the scene changed, so picking the current world after a game over
		// still starts play.
		if (Menu.instance != null && GameController.instance.isGameOverState)
		{
			Menu.instance.DoPlay();
		}

        UnloadButtonTextures();
    }
}
