using UnityEngine;

/// <summary>
/// hides and shows store view
/// </summary>
public class Store : MonoBehaviour {
    /// <summary>
    /// Starts hidden; other screens find it through ObjectBroker.
    /// </summary>
    void Awake () {
        ObjectBroker.Register (this);
        Hide ();
    }

    public void Hide(){
		NGUITools.SetActiveChildren (gameObject, false, false);
	}

    public void Show() {
        NGUITools.SetActiveChildren(gameObject, true, false);
	}
}
