/*
 * Adapts log calls to a WPF RichTextBox. The three string overloads wrap their text in a
 * StatusMessage and hand it to Log(StatusMessage), which appends one styled paragraph through the
 * box's dispatcher. A plain string logs as Status, and the bool overload maps true to Error and
 * false to Status.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using PrideZa.Core;

namespace PrideZa
{
    /// <summary>
    /// Writes each message as a paragraph of a RichTextBox, styled by its type with the
    /// "ErrorStyle", "SuccessStyle" or "StatusStyle" resource.
    /// </summary>
    public class RichTextBoxLogger : ILogProvider
    {
        private readonly RichTextBox _box;

        public RichTextBoxLogger(RichTextBox box)
        {
            _box = box;
        }

        public void Log(string message)
        {
            Log(new StatusMessage(message, StatusMessage.StatusMessageType.Status));
        }

        public void Log(string message, bool isError)
        {
            Log(new StatusMessage(message, isError ? StatusMessage.StatusMessageType.Error : StatusMessage.StatusMessageType.Status));
        }

        public void Log(string message, StatusMessage.StatusMessageType messageType)
        {
            Log(new StatusMessage(message, messageType));
        }

        public void Log(StatusMessage message)
        {
            // Device events arrive off the UI thread, so the box is written through its dispatcher.
            _box.Dispatcher.Invoke((Action)(() =>
            {
                string styleKey;
                // Error and Success get their own style keys; any other type, Status included,
                // falls back to StatusStyle.
                switch (message.MessageType)
                {
                    case StatusMessage.StatusMessageType.Error:
                        styleKey = "ErrorStyle";
                        break;
                    case StatusMessage.StatusMessageType.Success:
                        styleKey = "SuccessStyle";
                        break;
                    default:
                        styleKey = "StatusStyle";
                        break;
                }
                var paragraph = new Paragraph(new Run(message.Message));
                // TryFindResource returns null for a missing key rather than throwing, so an
                // absent style leaves the paragraph with the box's default look.
                paragraph.Style = _box.TryFindResource(styleKey) as Style;
                _box.Document.Blocks.Add(paragraph);
                // Scrolling after each append keeps the newest message in view.
                _box.ScrollToEnd();
            }));
        }
    }
}
