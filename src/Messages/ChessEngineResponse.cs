/*
 * Holds a float latestVersion, which has the same type as the request's version, and a download
 * path string.
 */
namespace Messages
{
    public class ChessEngineResponse : BaseMessage {

        public ChessEngineResponse()
                : base(-1, 1, "", 1100091) {
        }

        public float latestVersion { get; set; }

        public string downloadPath { get; set; }
    }
}
