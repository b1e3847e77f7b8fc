using UnityEngine;

namespace Messages
{
	public class HeartbeatHandler : MonoBehaviour
	{
		private const float HEARTBEAT_INTERVAL = 5f;
		private const int MAX_MISSED_HEARTBEATS = 3;

		private static HeartbeatHandler instance;

		private Heartbeat heartbeat;
		private bool answered;
		private int missedHeartbeats;
		private float nextHeartbeatTime;

		public static HeartbeatHandler Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameObject("HeartbeatHandler").AddComponent<HeartbeatHandler>();
				}
				return instance;
			}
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
				instance = null;
			}
		}

		// The heartbeat of the logged-in player, sent every HEARTBEAT_INTERVAL seconds while the socket is up.
		public void SetHeartbeat(string heartbeatJson)
		{
			heartbeat = SocketMessageParser.GetMessage<Heartbeat>(heartbeatJson);
			answered = true;
			missedHeartbeats = 0;
			nextHeartbeatTime = Time.realtimeSinceStartup + HEARTBEAT_INTERVAL;
		}

		// The server answers each heartbeat.
		public void OnHeartbeat()
		{
			answered = true;
		}

		private void Update()
		{
			if (heartbeat == null || Time.realtimeSinceStartup < nextHeartbeatTime)
			{
				return;
			}
			if (!MessageHandler.Instance.IsConnected)
			{
				// The next login sets a new heartbeat.
				heartbeat = null;
				return;
			}

			nextHeartbeatTime = Time.realtimeSinceStartup + HEARTBEAT_INTERVAL;
			missedHeartbeats = answered ? 0 : missedHeartbeats + 1;
			if (missedHeartbeats >= MAX_MISSED_HEARTBEATS)
			{
				// The server stays silent: drop this socket and log in again on a new one.
				heartbeat = null;
				MessageHandler.Instance.IrresponsiveDisconnectionCount++;
				MessageHandler.Instance.DisconnectAndReconnect();
				return;
			}
			answered = false;
			MessageHandler.Instance.SendMessage(heartbeat);
		}
	}
}
