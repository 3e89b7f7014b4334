/*
 * Displays a store item's name and an icon loaded from Resources through buttonIconPath. Equipping
 * calls InventoryManager.EquipItem and closes the dialog; closing just hides it.
 */
using UnityEngine;

public class UnlockDialog : MonoBehaviour
{
    public UILabel weaponNameLabel;
    public UITexture weaponTex;
    public StoreItem product;

    void Awake() 
    {
        gameObject.SetActiveRecursively(false);
    }

    public void Init(StoreItem item) 
    {
        product = item;

        weaponNameLabel.text = item.name;
        weaponTex.mainTexture = Resources.Load(product.buttonIconPath, typeof(Texture2D)) as Texture2D;
        weaponTex.MakePixelPerfect();

        gameObject.SetActiveRecursively(true);
    }

    void EquipClicked() {
        InventoryManager.instance.EquipItem(product, false);
        gameObject.SetActiveRecursively(false);
    }

    void CloseClicked() {
        gameObject.SetActiveRecursively(false);
    }
}
