namespace Messages
{
	public static class MessageUtils
	{
		// Ends each JSON frame on the socket.
		public static string Delimiter { get; set; } = "\n";

		public static T GetMessage<T>(this string json)
		{
			return SocketMessageParser.GetMessage<T>(json);
		}
	}
}
