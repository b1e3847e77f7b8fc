/*
 * Describes a device as six strings, with the OS and screen size held as text. LoginRequest and
 * SocialLogin each embed one.
 */
namespace Messages
{
	public class DeviceDetails : BaseMessage
	{
		public DeviceDetails()
			: base(-1, 1, "", 1100003)
		{
		}

		public string deviceId { get; set; }

		public string model { get; set; }

		public string manufacturer { get; set; }

		public string os { get; set; }

		public string osVersion { get; set; }

		public string screenSize { get; set; }
	}
}
