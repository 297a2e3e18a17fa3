// Stand-in for the Unity engine's WWW: really fetches its URL (http, https and file), off the
// main thread, and decodes a downloaded picture into a Texture2D.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();
        readonly Task<byte[]> m_Task;
        Texture2D m_Texture;

        /// <summary>
        /// Nothing in the stub reads this field.
        /// </summary>
        public ThreadPriority threadPriority = ThreadPriority.Normal;

        public WWW(string url)
        {
            Uri uri = new Uri(url);
            m_Task = uri.IsFile ? Task.Run(() => File.ReadAllBytes(uri.LocalPath)) : s_Client.GetByteArrayAsync(uri);
        }

        public bool isDone { get { return m_Task.IsCompleted; } }

        /// <summary>Null on success.</summary>
        public string error
        {
            get
            {
                if (!isDone) return null;
                return m_Task.IsFaulted ? m_Task.Exception.InnerException.Message : null;
            }
        }

        byte[] bytes { get { return isDone && error == null ? m_Task.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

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

        /// <summary>
        /// Empty in this stub, whereas Unity's Dispose aborts a download still in progress.
        /// </summary>
        public void Dispose() { }
    }
}
