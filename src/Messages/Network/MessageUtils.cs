namespace Messages
{
	public class MessageUtils
	{
		// Ends each JSON frame on the socket.
		public static string Delimiter { get; set; } = "\n";
	}
}
