/*
 * Returns the user's id and name, a temporaryPassword string and a success flag that reads false
 * unless set.
 */
namespace Messages
{
    public class ResetPasswordResponse : BaseMessage {

        public ResetPasswordResponse()
                : base(-1, 1, "", 1100085) {
        }

        public long userID { get; set; }

        public string name { get; set; }
        
        public string temporaryPassword { get; set; }

        public bool success { get; set; }
    }
}
