// Stand-in for Unity's coroutine yield types (see README): YieldInstruction, Coroutine, WaitForSeconds, WWW...
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of nested enumerators stepped by the host on frame steps.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal int resumeFrame;
        internal bool done;
        internal Exception error;
        internal bool keepError;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset()
        {
        }
    }

    /// <summary>A real HTTP GET (HttpClient, so HTTP_PROXY is honoured); completion is seen on frame steps.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<(byte[], string)> request;
        readonly int frame = Time.frameCount;

        public WWW(string url)
        {
            this.url = url;
            request = Fetch(url);
        }

        static async Task<(byte[], string)> Fetch(string url)
        {
            try
            {
                using HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                return (body, error);
            }
            catch (Exception e)
            {
                return (new byte[0], e.GetBaseException().Message);
            }
        }

        public string url { get; }
        public bool isDone => request.IsCompleted;
        public string error => isDone ? request.Result.Item2 : null;
        public byte[] bytes => isDone ? request.Result.Item1 : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        /// <summary>A coroutine waiting on it resumes on the next frame: the request is awaited then, so the outcome does not hang on wall-clock speed.</summary>
        public override bool keepWaiting
        {
            get
            {
                if (Time.frameCount <= frame)
                {
                    return true;
                }
                request.Wait();
                return false;
            }
        }

        public void Dispose()
        {
        }
    }
}
