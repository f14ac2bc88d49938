/*
 * Mirrors the shared log message store into a list, adding one text object per message. Awake
 * first renders the messages already stored, then listens for new ones. _index records how many
 * have been rendered, so each call appends only the messages after that point. OnDestroy removes
 * the listener and ignores any exception that reaching the singleton throws during shutdown.
 */
using Galvetix.Welnotra.App;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class DebugWindow : MonoBehaviour
    {
        [SerializeField]
        private RectTransform list;

        /// <summary>
        /// Count of messages already turned into list items. It starts at zero, so the first call
        /// renders the whole backlog.
        /// </summary>
        private int _index;

        private void Awake()
        {
            LogMessageReceived(PersistentGameObjectSingleton<AllLogMessages>.Instance);
            PersistentGameObjectSingleton<AllLogMessages>.Instance.messageReceived.AddListener(LogMessageReceived);
        }

        private void OnDestroy()
        {
            try
            {
                PersistentGameObjectSingleton<AllLogMessages>.Instance.messageReceived.RemoveListener(LogMessageReceived);
            }
            catch
            {
                // Ignored.
            }
        }

        /// <summary>
        /// With _index at 3 and five stored messages, only messages 3 and 4 are added and _index
        /// becomes 5. A type outside the switch keeps the label Unknown in white.
        /// </summary>
        private void LogMessageReceived(AllLogMessages allLogMessages)
        {
            for (var i = _index; i < allLogMessages.Messages.Count; i++)
            {
                var msg = allLogMessages.Messages[i];
                var type = "Unknown";
                var color = Color.white;
                switch (msg.Type)
                {
                    case LogType.Error:
                        type = "Error";
                        color = Color.red;
                        break;
                    case LogType.Assert:
                        type = "Assert";
                        color = Color.red;
                        break;
                    case LogType.Warning:
                        type = "Warning";
                        color = Color.yellow;
                        break;
                    case LogType.Log:
                        type = "Log";
                        color = Color.white;
                        break;
                    case LogType.Exception:
                        type = "Exception";
                        color = Color.red;
                        break;
                }

                // Each item's content size fitter uses preferred size, so its rect grows to fit
                // the text. The pivot at (0, 1) anchors the item from its top-left corner.
                var go = new GameObject("Log", typeof(TextMeshProUGUI), typeof(ContentSizeFitter));
                go.transform.SetParent(list);
                go.transform.localScale = Vector3.one;
                go.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
                go.transform.localPosition = Vector3.zero;
                var fitter = go.GetComponent<ContentSizeFitter>();
                fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                var text = go.GetComponent<TMP_Text>();
                text.fontSize = 20;
                text.color = color;
                // Plain Log messages leave out the stack trace while every other type includes it,
                // and the trailing blank lines space the items apart.
                text.text = $"({Application.version}) {type}: {msg.Condition}\n{(msg.Type == LogType.Log ? "" : msg.Stacktrace)}\n\n";
            }
            
            _index = allLogMessages.Messages.Count;
            // Marks the list for a layout rebuild so the new items get positioned.
            LayoutRebuilder.MarkLayoutForRebuild(list);
        }
    }
}
