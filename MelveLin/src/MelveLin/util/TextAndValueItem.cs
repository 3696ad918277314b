namespace MelveLin.util
{
    /// <summary>
    /// List item that shows text and carries a string value (a code or an id); ToString returns
    /// text so controls display it.
    /// </summary>
    public class TextAndValueItem
    {
        public string text;
        public string value;

        public TextAndValueItem() { }
        public TextAndValueItem(string text, string value)
        {
            this.text = text;
            this.value = value;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
