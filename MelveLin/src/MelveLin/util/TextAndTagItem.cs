/*
 * Pairs display text with an arbitrary tag object; ToString returns the text for controls that
 * display items.
 */
namespace MelveLin.util
{
    public class TextAndTagItem
    {
        public string text;
        public object tag;

        public TextAndTagItem() { }
        public TextAndTagItem(string text, object tag)
        {
            this.text = text;
            this.tag = tag;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
