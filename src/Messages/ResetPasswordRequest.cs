/*
 * The class is declared as ResetPasswordReqest, so references must use that spelling. It carries a
 * long userID.
 */
namespace Messages
{
    public class ResetPasswordReqest : BaseMessage {

        public ResetPasswordReqest()
                : base(-1, 1, "", 1100084) {
        }

        public long userID { get; set; }
    }
}
