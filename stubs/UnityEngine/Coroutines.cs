// Stand-in for Unity's coroutine handles and yield instructions, and for WWW (a real HTTP GET).
using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal object m_Current;
        internal int m_WaitFrame;
        internal float m_Until;
        internal bool m_Finished;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        internal void Complete() { isDone = true; }
    }

    /// <summary>Fetches a URL with a real HTTP GET; done when the answer or an error has come.</summary>
    public sealed class WWW
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<string> m_Task;

        public WWW(string url) { m_Task = s_Client.GetStringAsync(url); }

        public bool isDone { get { return m_Task.IsCompleted; } }

        public string error
        {
            get { return m_Task.IsFaulted || m_Task.IsCanceled ? (m_Task.Exception?.InnerException?.Message ?? "cancelled") : null; }
        }

        public string text { get { return m_Task.IsCompletedSuccessfully ? m_Task.Result : ""; } }

        /// <summary>Releases the request; the shared client keeps nothing for it.</summary>
        public void Dispose() { }
    }
}
