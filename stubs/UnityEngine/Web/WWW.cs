// Stand-in for UnityEngine.WWW: a GET through the UnityWebRequest stand-in, waited on by a coroutine.
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;
        readonly UnityWebRequestAsyncOperation operation;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            operation = request.SendWebRequest();
        }

        /// <summary>Nothing is drawn here, so an image answer becomes a blank texture of the PNG's
        /// size; any other answer, like the engine's unreadable image, is 8x8.</summary>
        public Texture2D texture
        {
            get
            {
                byte[] data = request.downloadHandler.data;
                bool png = data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
                return png ? new Texture2D(BigEndian(data, 16), BigEndian(data, 20)) : new Texture2D(8, 8);
            }
        }

        static int BigEndian(byte[] data, int at)
        {
            return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
        }

        // A coroutine that yields this waits while the request runs.
        public override bool keepWaiting { get { return !operation.isDone; } }
    }
}
