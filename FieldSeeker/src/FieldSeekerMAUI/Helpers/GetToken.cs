/*
 * Carries a token, a technician name and a service URL as one settable object.
 */
namespace FieldSeekerMAUI.Helpers
{
	public class GetToken
	{
		public string Token { get; set; }
		public string TechnicianName { get; set; }
		public string ServiceURL { get; set; }
	}
}
