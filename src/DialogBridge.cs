/// <summary>
/// Implements the GenericDialog interface by forwarding every call to the shared Dialog instance.
/// </summary>
public class DialogBridge : GenericDialog {
	private void Awake() {
		// Renames the object on wake so it is known as "Dialog" in the scene.
		gameObject.name = "Dialog";
	}

	/// <summary>
	/// Show the yes/no dialog.
	/// </summary>
	/// <param name="title">Title text.</param>
	/// <param name="body">Body text.</param>
	/// <param name="yes">Yes text.</param>
	/// <param name="no">No text.</param>
	/// <param name="yesDelegate">Yes will do this function.</param>
	/// <param name="noDelegate">No will do this function.</param>
	public override void ShowYesNo(string title, string body, string yes, string no, OnYesClicked yesDelegate, OnNoClicked noDelegate) {
		// The wrappers let callers pass null callbacks, because each delegate is only invoked when
		// it is set.
		Dialog.Instance.ShowYesNo(title, body, yes, no, () => {
			if(yesDelegate != null)
				yesDelegate();
		}, () => {
			if(noDelegate != null)
				noDelegate();
		});
	}

	/// <summary>
	/// Show the ok dialog.
	/// </summary>
	/// <param name="title">Title text.</param>
	/// <param name="body">Body text.</param>
	/// <param name="yes">Yes text.</param>
	/// <param name="yesDelegate">Yes will do this function.</param>
	public override void ShowOk(string title, string body, string yes, OnYesClicked yesDelegate) {
		Dialog.Instance.ShowOk(title, body, yes, () => {
			if(yesDelegate != null)
				yesDelegate();
		});
	}
	
	/// <summary>
	/// Dialogs without buttons have to be manually dismissed
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="body">Body.</param>
	public override void ShowNoButtons(string title, string body) {
		// Nothing closes this dialog by itself, so the caller must dismiss it.
		Dialog.Instance.ShowNoButtons(title, body);
	}
}
