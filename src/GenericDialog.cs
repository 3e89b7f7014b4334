/// <summary>
/// Generic dialog.  We'll need multiple backends for this, but one single interface.
/// This is the interface.
/// </summary>
public abstract class GenericDialog : UIPanelHelper {
	/// <summary>
	/// Callback function for yes.
	/// </summary>
	public delegate void OnYesClicked();
	
	/// <summary>
	/// Callback function for no.
	/// </summary>
	public delegate void OnNoClicked();
	
	/// <summary>
	/// Show the yes/no dialog.
	/// </summary>
	/// <param name="title">Title text.</param>
	/// <param name="body">Body text.</param>
	/// <param name="yes">Yes text.</param>
	/// <param name="no">No text.</param>
	/// <param name="yesDelegate">Yes will do this function.</param>
	/// <param name="noDelegate">No will do this function.</param>
	public abstract void ShowYesNo(string title, string body, string yes, string no, OnYesClicked yesDelegate, OnNoClicked noDelegate);
	
	/// <summary>
	/// Show the ok dialog.
	/// </summary>
	/// <param name="title">Title text.</param>
	/// <param name="body">Body text.</param>
	/// <param name="yes">Yes text.</param>
	/// <param name="yesDelegate">Yes will do this function.</param>
	public abstract void ShowOk(string title, string body, string yes, OnYesClicked yesDelegate);
	
	/// <summary>
	/// Dialogs without buttons have to be manually dismissed
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="body">Body.</param>
	public abstract void ShowNoButtons(string title, string body);
}
