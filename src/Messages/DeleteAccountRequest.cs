/*
 * Carries no fields. Its constructor only forwards fixed values to BaseMessage.
 */
namespace Messages
{
    public class DeleteAccountRequest : BaseMessage {

        public DeleteAccountRequest()
                : base(-1, 1, "", 1100088) {
        }
    }
}
