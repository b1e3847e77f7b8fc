// Stand-in for YoutubePlayer: the video service (YoutubeDl.ServerUrl) is never called, so the page URL goes to the VideoPlayer as it is, and the title stays unknown.
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Video;

namespace YoutubePlayer
{
    public static class YoutubeDl
    {
        public static string ServerUrl { get; set; }
    }

    [RequireComponent(typeof(VideoPlayer))]
    public class YoutubePlayer : MonoBehaviour
    {
        public string youtubeUrl;

        public VideoPlayer VideoPlayer { get { return GetComponent<VideoPlayer>(); } }

        /// <summary>Gives the URL to the VideoPlayer and prepares it; on the engine frame after it is prepared, plays it and completes (never, if the player is destroyed first).</summary>
        public Task PlayVideoAsync()
        {
            VideoPlayer player = VideoPlayer;
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            player.source = VideoSource.Url;
            player.url = youtubeUrl;
            player.Prepare();
            Action check = null;
            check = () =>
            {
                if (player == null) { Engine.OnFrame -= check; return; }
                if (!player.isPrepared) return;
                Engine.OnFrame -= check;
                player.Play();
                done.TrySetResult(true);
            };
            Engine.OnFrame += check;
            return done.Task;
        }
    }

    public class VideoInfo
    {
        public string Title { get; set; } = "";
    }

    /// <summary>The video's details: without the video service only the URL is known.</summary>
    public class VideoMetadata : MonoBehaviour
    {
        string url;
        public VideoInfo Metadata { get; private set; } = new VideoInfo();
        public string VideoUrl
        {
            get { return url; }
            set { if (value != url) Metadata = new VideoInfo(); url = value; }
        }
    }
}
