/*
 * Returns video settings: type and place codes, TURN and STUN server details, a signaling server
 * URL with two ports, a secure-only flag and a path.
 */
namespace Messages
{
    public class VideoOptionResponse : BaseMessage {

        public VideoOptionResponse()
                : base(-1, 1, "", 1100087) {
        }

        public int videoType { get; set; }

        public int videoPlace { get; set; }

        public string turnServerURL { get; set; }

        public string turnUsername { get; set; }

        public string turnPassword { get; set; }

        public string backupStunServerURL { get; set; }

        public string signalingServerURL { get; set; }

        /// <summary>
        /// Both ports are ints and read 0 when unset. forceSecureServer reads false when unset.
        /// </summary>
        public int signalingServerPort { get; set; }

        public int securedSignalingServerPort { get; set; }

        public bool forceSecureServer { get; set; }

        public string path { get; set; }
    }
}
