/*
 * Reports one success flag, which reads false unless set to true.
 */
namespace Messages
{
    public class DeleteAccountResponse : BaseMessage {

        public DeleteAccountResponse()
                : base(-1, 1, "", 1100089) {
        }

        public bool success { get; set; }
    }
}
