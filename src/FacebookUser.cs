/// <summary>
/// One Facebook friend as FriendsManager keeps it.
/// </summary>
public class FacebookUser
{
	public string FacebookId;
	public string FacebookName;
	public string FacebookProfilePicURL;
}
