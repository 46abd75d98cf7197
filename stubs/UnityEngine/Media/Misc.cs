// Stand-in for the Unity engine: UnityEngine.WindZone, Font, TextAnchor, WWW, UnityEngine.Video.VideoPlayer
// and UnityEngine.Analytics.DataPrivacy.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WindZone : Component
    {
        public float windMain { get; set; } = 1f;
    }

    public sealed class Font : Object
    {
        private Font() { }

        // No font files are read; the font is known by its name.
        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            Font font = new Font();
            font.name = fontname;
            return font;
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    // Downloads a URL (http, https or file) in the background. Yielding it from a coroutine waits until it is done.
    public class WWW : IEnumerator, IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient();

        private readonly Task<byte[]> m_Task;
        private Texture2D m_Texture;

        public WWW(string url)
        {
            this.url = url;
            m_Task = Fetch(url);
        }

        public string url { get; private set; }

        public bool isDone { get { return m_Task.IsCompleted; } }

        // null while running or on success.
        public string error
        {
            get
            {
                if (!m_Task.IsCompleted || !m_Task.IsFaulted) return null;
                return m_Task.Exception.GetBaseException().Message;
            }
        }

        public byte[] bytes { get { return m_Task.IsCompleted && !m_Task.IsFaulted ? m_Task.Result : new byte[0]; } }

        // The downloaded image; one that can't be read gives an 8x8 blank texture.
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(8, 8);
                    m_Texture.LoadImage(bytes);
                }
                return m_Texture;
            }
        }

        private static Task<byte[]> Fetch(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile) return Task.Run(() => File.ReadAllBytes(uri.LocalPath));
            return Task.Run(async () =>
            {
                using (HttpResponseMessage response = await s_Client.GetAsync(url).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
                    return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }
            });
        }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !isDone; }
        void IEnumerator.Reset() { }

        public void Dispose() { }
    }
}

namespace UnityEngine.Video
{
    // Keeps where the video comes from and where it goes; nothing is decoded.
    public sealed class VideoPlayer : Behaviour
    {
        public string url { get; set; }
        public RenderTexture targetTexture { get; set; }
    }
}

namespace UnityEngine.Analytics
{
    public static class DataPrivacy
    {
        // The stand-in has no analytics service to ask, so the failure callback always gets the reason.
        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null)
        {
            if (failure != null) failure("The data privacy service is not available.");
        }
    }
}
