// Stand-in for Unity's download handlers: keep the bytes received and make the asset from them.
using System.IO;

namespace UnityEngine.Networking
{
    public partial class DownloadHandler
    {
        internal byte[] data;
    }

    public partial class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D made;

        // Made on first use, on the thread that asks (the scripts' own).
        public Texture2D texture
        {
            get
            {
                if (made == null && data != null)
                {
                    made = new Texture2D(2, 2);
                    made.LoadImage(data);
                }
                return made;
            }
        }
    }

    public partial class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string uri;
        AudioClip made;

        internal DownloadHandlerAudioClip(string uri, AudioType audioType)
        {
            this.uri = uri;
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            DownloadHandlerAudioClip handler = (DownloadHandlerAudioClip)www.downloadHandler;
            if (handler.made == null && handler.data != null)
            {
                handler.made = new AudioClip();
                handler.made.name = Path.GetFileNameWithoutExtension(handler.uri);
            }
            return handler.made;
        }
    }
}
