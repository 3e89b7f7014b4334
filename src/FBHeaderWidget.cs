/*
 * Shows one section title in the gifting list by setting its label.
 */
using UnityEngine;

public class FBHeaderWidget : MonoBehaviour
{
	public UILabel headerLabel;
	
	public void Init(string header)
    {
        headerLabel.text = header;
    }
}
