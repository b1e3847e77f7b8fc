// Stand-in for Byn.Awrtc (WebRTC video calls): a media network that listens once its signalling server accepts a connection but never reaches a peer; every outgoing connection reports ConnectionFailed.
using System;
using System.Collections.Generic;

namespace Byn.Awrtc
{
    public struct ConnectionId : IEquatable<ConnectionId>
    {
        public static readonly ConnectionId INVALID = new ConnectionId(-1);
        public short id;
        public ConnectionId(short id) { this.id = id; }
        public bool Equals(ConnectionId other) { return id == other.id; }
        public override bool Equals(object obj) { return obj is ConnectionId c && c.id == id; }
        public override int GetHashCode() { return id; }
        public static bool operator ==(ConnectionId a, ConnectionId b) { return a.id == b.id; }
        public static bool operator !=(ConnectionId a, ConnectionId b) { return a.id != b.id; }
        public override string ToString() { return id.ToString(); }
    }

    public enum NetEventType { ReliableMessageReceived, ServerInitialized, ServerInitFailed, ServerClosed, NewConnection, ConnectionFailed, Disconnected }

    public class MessageDataBuffer
    {
        public byte[] Buffer { get; }
        public int ContentLength { get; }
    }

    public struct NetworkEvent
    {
        public NetEventType Type { get; }
        public ConnectionId ConnectionId { get; }
        public MessageDataBuffer MessageData { get; }
        /// <summary>The text carried by the event: the address for server events.</summary>
        public string Info { get; }
        public NetworkEvent(NetEventType type, ConnectionId id, MessageDataBuffer data, string info) { Type = type; ConnectionId = id; MessageData = data; Info = info; }
    }

    public class IceServer
    {
        /// <summary>
        /// This stub's IceServer discards the URL, user name and credential it is given. The
        /// library's IceServer keeps them so connections can use that server.
        /// </summary>
        public IceServer(string url, string username, string credential) { }
    }

    public class NetworkConfig
    {
        public List<IceServer> IceServers { get; } = new List<IceServer>();
        public string SignalingUrl { get; set; }
        public bool IsConference { get; set; }
        /// <summary>Milliseconds before a connection attempt counts as failed.</summary>
        public int PeerConnectionTimeout { get; set; } = 10000;
    }

    public enum FramePixelFormat { ABGR }

    public class MediaConfig
    {
        public bool Audio { get; set; } = true;
        public bool Video { get; set; } = true;
        public string VideoDeviceName { get; set; }
        public FramePixelFormat Format { get; set; } = FramePixelFormat.ABGR;
        public int MinWidth { get; set; }
        public int MinHeight { get; set; }
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
        public int IdealWidth { get; set; }
        public int IdealHeight { get; set; }
        public int IdealFrameRate { get; set; }
    }

    public enum MediaConfigurationState { NoConfiguration, InProgress, Success, Failed }

    /// <summary>A video frame: RGBA bytes, row by row.</summary>
    public interface IFrame : IDisposable
    {
        byte[] Buffer { get; }
        int Width { get; }
        int Height { get; }
        int Rotation { get; }
        FramePixelFormat Format { get; }
    }

    public interface IMediaNetwork : IDisposable
    {
        void Configure(MediaConfig config);
        MediaConfigurationState GetConfigurationState();
        string GetConfigurationError();
        void StartServer(string address);
        ConnectionId Connect(string address);
        bool SendData(ConnectionId id, byte[] data, int offset, int length, bool reliable);
        void Update();
        void Flush();
        bool Dequeue(out NetworkEvent evt);
        IFrame TryGetFrame(ConnectionId id);
        void SetVolume(double volume, ConnectionId id);
        void SetMute(bool mute);
        bool IsMute();
    }
}

namespace Byn.Awrtc.Base
{
    /// <summary>The network configuration the app fills: signalling address, ICE servers, conference mode.</summary>
    public class CommonNetworkConfig : NetworkConfig { }
}

namespace Byn.Awrtc.Native
{
    public class NativeAudioOptions
    {
        public bool echo_cancellation { get; set; }
    }

    public class NativeMediaConfig : MediaConfig
    {
        public NativeAudioOptions AudioOptions { get; } = new NativeAudioOptions();
    }
}
