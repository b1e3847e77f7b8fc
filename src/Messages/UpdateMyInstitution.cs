/*
 * Carries one Institution object, which is null until assigned.
 */
namespace Messages
{
    public class UpdateMyInstitution : BaseMessage {

        public UpdateMyInstitution()
                : base(-1, 1, "", 1100092) {
        }

        public Institution institution { get; set; }
    }
}
