/*
 * Sends a float version, an int login channel and a 64-bit flag. The numbers read 0 when unset.
 */
namespace Messages
{
    public class ChessEngineRequest : BaseMessage {

        public ChessEngineRequest()
                : base(-1, 1, "", 1100090) {
        }

        public float version { get; set; }

        public int loginChannel { get; set; }

        public bool is64Bit { get; set; }
    }
}
