// Stand-in for Unity's UI package (UnityEngine.UI) and its events (UnityEngine.Events): the parts a
// person sees and taps, kept as plain state. Nothing is drawn; the example's `print` shows them.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Text : Behaviour
    {
        public string text = "";
    }
}
