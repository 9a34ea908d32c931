// Plain stand-in for Photon Chat's AuthenticationValues (c. 2017; ExitGames.Client.Photon.Chat): the user id.
namespace ExitGames.Client.Photon.Chat
{
	public class AuthenticationValues
	{
		internal readonly string userId;

		public AuthenticationValues(string userId)
		{
			this.userId = userId;
		}
	}
}
