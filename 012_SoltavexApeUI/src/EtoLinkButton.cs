using Eto.Forms;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// A link button showing a text that opens its URL in the default browser when clicked.
    /// </summary>
    public class EtoLinkButton : LinkButton
    {
        public string Url { get; }

        public EtoLinkButton(string text, string url)
        {
            Text = text;
            Url = url;
            Click += (s, e) => Application.Instance.Open(Url);
        }
    }
}
