// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through HttpClient against the URL it is given.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly string _url;

        UnityWebRequest(string url) { _url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            operation.Track(Send());
            return operation;
        }

        async Task Send()
        {
            try
            {
                // The response and any failure are discarded, so callers cannot see a result or an
                // error as UnityWebRequest would report them.
                using var response = await _client.GetAsync(_url).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }
    }
}
