// Stand-in for ChatGPTWrapper.ChatGPTConversation (the OpenAI chat component): it answers on the next frame from its directive and the question it is sent; no network.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace ChatGPTWrapper
{
    [System.Serializable]
    public class UnityStringEvent : UnityEvent<string> { }

    public class ChatGPTConversation : MonoBehaviour
    {
        [SerializeField] public string _apiKey = null;
        [SerializeField] private string _initialPrompt;

        public UnityStringEvent chatGPTResponse = new UnityStringEvent();
        public UnityStringEvent OnError = new UnityStringEvent();

        private string _directive;

        public void Initialize() => ResetChat(_initialPrompt);

        public void ResetChat(string initialPrompt) => _directive = initialPrompt ?? "";

        public void SendToChatGPT(string message) =>
            StartCoroutine(Answer(message ?? "", _directive ?? _initialPrompt, string.IsNullOrWhiteSpace(_apiKey)));

        // The reply comes a frame later, as a web request's would.
        IEnumerator Answer(string message, string directive, bool refused)
        {
            yield return null;
            if (refused)
                OnError.Invoke("HTTP/1.1 401 Unauthorized: no API key was given.");
            else
                chatGPTResponse.Invoke(Reply(directive, message));
        }

        // A message of the form "\"caption\". question" is answered about the quoted part.
        static string Reply(string directive, string message)
        {
            string question = message.Trim(), about = null;
            int close = question.StartsWith("\"") ? question.IndexOf('"', 1) : -1;
            if (close > 0)
            {
                about = question.Substring(1, close - 1).Trim();
                question = question.Substring(close + 1).TrimStart('.', ' ');
            }
            string reply = "You asked: " + question.TrimEnd('.', '?', '!', ' ') + ".";
            if (!string.IsNullOrEmpty(about)) reply += " About " + about + ": that is what the picture shows there.";
            if (!string.IsNullOrWhiteSpace(directive)) reply += " As directed: " + directive.Trim();
            return reply;
        }
    }
}
