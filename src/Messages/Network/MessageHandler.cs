/*
 * Keeps the single TCP connection to the socket server. A background thread for each connection
 * connects, reads and splits the UTF-8 stream into frames. Each step is queued as an action that
 * Update runs on the main thread. connectionID tags every connection, so events from a closed or
 * replaced socket are dropped. A drop schedules a new connect after RECONNECT_DELAY seconds.
 * Nothing in this class connects at start, so the first connection comes from
 * DisconnectAndReconnect.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Messages
{
	public class MessageHandler : MonoBehaviour
	{
		private const float RECONNECT_DELAY = 2f;

		private static MessageHandler instance;

		private TcpClient client;
		private NetworkStream stream;
		/// <summary>
		/// Raised by every connect and every DisconnectSocket; only events carrying the current
		/// value are acted on.
		/// </summary>
		private int connectionID;
		/// <summary>
		/// A negative value means no reconnect is due.
		/// </summary>
		private float reconnectTime = -1f;
		private readonly ConcurrentQueue<Action> socketEvents = new ConcurrentQueue<Action>();

		public static MessageHandler Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameObject("MessageHandler").AddComponent<MessageHandler>();
				}
				return instance;
			}
		}

		public int IrresponsiveDisconnectionCount { get; set; }

		public bool IsConnected
		{
			// Set only when onConnect runs, so it stays false while a connect is pending.
			get { return stream != null; }
		}

		private void Awake()
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				DisconnectSocket();
				instance = null;
			}
		}

		// Socket events come from the read thread; they are handled here, on the main thread, in order.
		private void Update()
		{
			// Frames held for a scene change go first, so they stay ahead of frames queued since.
			SocketMessageParser.Instance.HandleWaitingMessages();

			Action socketEvent;
			// If an event throws, the rest of this Update is skipped, but events not yet dequeued
			// stay queued for the next frame.
			while (socketEvents.TryDequeue(out socketEvent))
			{
				socketEvent();
			}

			if (reconnectTime >= 0 && Time.realtimeSinceStartup >= reconnectTime)
			{
				reconnectTime = -1f;
				connect();
			}
		}

		public void SendMessage(BaseMessage message, bool tryAndResend = false, float timeout = 1f)
		{
			if (string.IsNullOrEmpty(message.sessionId) && !string.IsNullOrEmpty(GlobalData.Instance.SessionID))
			{
				message.sessionId = GlobalData.Instance.SessionID;
			}

			if (!write(message.toJSON()) && tryAndResend)
			{
				// Not connected: try again every 'timeout' seconds till the socket is back.
				StartCoroutine(resendMessage(message, timeout));
			}
		}

		private IEnumerator resendMessage(BaseMessage message, float timeout)
		{
			yield return new WaitForSecondsRealtime(timeout);
			// Goes back through SendMessage, so a sessionId is filled in if the first attempt had
			// none. DisconnectSocket's StopAllCoroutines ends the retries.
			SendMessage(message, true, timeout);
		}

		private bool write(string json)
		{
			if (stream == null)
			{
				return false;
			}
			// The delimiter closes the frame, the same way readSocket splits incoming data.
			byte[] data = Encoding.UTF8.GetBytes(json + MessageUtils.Delimiter);
			try
			{
				stream.Write(data, 0, data.Length);
				return true;
			}
			catch (IOException)
			{
				// The read thread reports the drop.
				return false;
			}
			catch (ObjectDisposedException)
			{
				return false;
			}
		}

		public void DisconnectAndReconnect()
		{
			DisconnectSocket();
			// DisconnectSocket raises connectionID first, so the old socket's drop event is
			// ignored and no extra reconnect is scheduled.
			connect();
		}

		// Closes the socket on purpose: no disconnect callbacks, no reconnection.
		public void DisconnectSocket()
		{
			connectionID++;
			reconnectTime = -1f;
			StopAllCoroutines();
			closeSocket();
		}

		private void closeSocket()
		{
			if (client != null)
			{
				client.Close();
				client = null;
			}
			stream = null;
		}

		private void connect()
		{
			// The read thread captures this id, which ties all its events to this connection.
			int id = ++connectionID;
			string server = GlobalData.Instance.GetConfigValue(NameConstants.SOCKET_SERVER);
			int port = int.Parse(GlobalData.Instance.GetConfigValue(NameConstants.SOCKET_PORT));
			TcpClient socket = new TcpClient();
			client = socket;
			Thread readThread = new Thread(() => readSocket(socket, server, port, id));
			readThread.IsBackground = true;
			readThread.Start();
		}

		private void readSocket(TcpClient socket, string server, int port, int id)
		{
			try
			{
				socket.Connect(server, port);
				NetworkStream socketStream = socket.GetStream();
				socketEvents.Enqueue(() => onConnect(id, socketStream));

				byte[] buffer = new byte[16384];
				// The Decoder keeps a multibyte character that is split across two reads, so it is
				// not garbled.
				char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
				Decoder decoder = Encoding.UTF8.GetDecoder();
				StringBuilder received = new StringBuilder();
				int count;
				while ((count = socketStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					received.Append(chars, 0, decoder.GetChars(buffer, 0, count, chars, 0));
					string data = received.ToString();
					string delimiter = MessageUtils.Delimiter;
					int start = 0;
					int end;
					// For example, with received text "a\nb\nc" the frames a and b are queued and
					// c waits for the next read.
					while ((end = data.IndexOf(delimiter, start, StringComparison.Ordinal)) >= 0)
					{
						string frame = data.Substring(start, end - start);
						start = end + delimiter.Length;
						if (frame.Trim().Length > 0)
						{
							socketEvents.Enqueue(() => onFrame(id, frame));
						}
					}
					// Removes only what was consumed and keeps the unfinished tail.
					received.Remove(0, start);
				}
			}
			catch (Exception)
			{
				// Refused, reset or closed: all end as a drop below.
			}
			// Queued on every exit, including a read of 0 bytes when the server closes the
			// connection.
			socketEvents.Enqueue(() => onDrop(id));
		}

		private void onConnect(int id, NetworkStream socketStream)
		{
			if (id != connectionID)
			{
				return;
			}
			stream = socketStream;
			DisconnectionView.Hide();
			LoginHandler.Instance.OnSocketConnect();
		}

		private void onFrame(int id, string frame)
		{
			if (id == connectionID)
			{
				SocketMessageParser.Instance.messageReceiver(frame);
			}
		}

		private void onDrop(int id)
		{
			if (id != connectionID)
			{
				return;
			}
			closeSocket();
			reconnectTime = Time.realtimeSinceStartup + RECONNECT_DELAY;
			LoginHandler.Instance.OnSocketDisconnect();
			if (BaseController.Instance != null)
			{
				BaseController.Instance.OnSocketDisconnect();
			}
			DisconnectionView.Show();
		}
	}
}
