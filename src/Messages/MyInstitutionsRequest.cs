/*
 * Carries no fields. Only fixed base-constructor values are set.
 */
namespace Messages
{
	public class MyInstitutionsRequest : BaseMessage
	{
		public MyInstitutionsRequest()
			: base(-1, 1, "", 1100006)
		{
		}
	}
}
