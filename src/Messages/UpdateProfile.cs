/*
 * Wraps one MyProfile object, which is null until assigned.
 */
namespace Messages
{
	public class UpdateProfile : BaseMessage
	{
		public UpdateProfile()
			: base(-1, 1, "", 1100025)
		{
		}

		public MyProfile profile { get; set; }
	}
}
