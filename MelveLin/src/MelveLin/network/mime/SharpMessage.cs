/*
 * Parses a MIME message with MimeKit from a string or a stream and wraps it in simple accessors
 * that return empty strings instead of null. Attachments are decoded once at load into memory
 * streams, so later reads never touch the source stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace MelveLin.network.mime
{
    /// <summary>
    /// Разобранное MIME-сообщение (через MimeKit): тема, отправитель, текст, заголовки и вложения
    /// </summary>
    public class SharpMessage
    {
        MimeMessage message;
        /// <summary>
        /// Filled once by load; the property returns this same list.
        /// </summary>
        List<SharpAttachment> attachments = new List<SharpAttachment>();

        /// <summary>
        /// Разбор письма либо только его заголовков, переданных строкой
        /// </summary>
        public SharpMessage(string raw)
        {
            // The string is turned back into bytes with SharpMimeHeader.EncodingDefault, the same
            // encoding the parser is given for raw header text; null becomes an empty input.
            using (MemoryStream ms = new MemoryStream(SharpMimeHeader.EncodingDefault.GetBytes(raw ?? "")))
            {
                load(ms);
            }
        }

        public SharpMessage(Stream stream)
        {
            load(stream);
        }

        void load(Stream stream)
        {
            // The defaults are cloned so that setting the charset does not change the shared
            // ParserOptions.Default.
            ParserOptions options = ParserOptions.Default.Clone();
            options.CharsetEncoding = SharpMimeHeader.EncodingDefault;
            // The stream is read from its current position, and the caller keeps ownership of it.
            message = MimeMessage.Load(options, stream);
            foreach (MimeEntity entity in message.Attachments)
            {
                // Attachments that are not a MimePart are treated as attached messages, and their
                // name comes only from Content-Disposition.
                MimePart part = entity as MimePart;
                MemoryStream content = new MemoryStream();
                string name;
                if (part != null)
                {
                    name = part.FileName;
                    // DecodeTo undoes the transfer encoding, such as Base64, so the stream holds
                    // the file's bytes; a part without content gives an empty stream.
                    if (part.Content != null) part.Content.DecodeTo(content);
                }
                else
                {
                    MessagePart mp = (MessagePart)entity;
                    name = mp.ContentDisposition != null ? mp.ContentDisposition.FileName : null;
                    // An attached message is written out in full, headers included.
                    mp.Message.WriteTo(content);
                }
                // Rewound so readers start at the first byte.
                content.Position = 0;
                attachments.Add(new SharpAttachment(name, content));
            }
        }

        public string Subject
        {
            get { return message.Subject ?? ""; }
        }

        /// <summary>
        /// Адрес отправителя (без имени)
        /// </summary>
        public string FromAddress
        {
            get
            {
                // Takes the first mailbox in From, skipping groups; gives an empty string when
                // From has none.
                MailboxAddress from = message.From.Mailboxes.FirstOrDefault();
                return from == null ? "" : from.Address;
            }
        }

        /// <summary>
        /// Текст письма (простой текст, иначе html); пустая строка - текста нет
        /// </summary>
        public string Body
        {
            get { return message.TextBody ?? message.HtmlBody ?? ""; }
        }

        public string MessageID
        {
            get { return message.MessageId ?? ""; }
        }

        /// <summary>
        /// Раскодированное значение заголовка; null - заголовка нет
        /// </summary>
        public string GetHeaderField(string name)
        {
            return message.Headers[name];
        }

        public List<SharpAttachment> Attachments
        {
            get { return attachments; }
        }
    }
}
