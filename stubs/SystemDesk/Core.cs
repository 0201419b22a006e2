// Stand-in for the host program (torneTec.SystemDesk): its message framework. A submitted message goes to
// one ordered list, the stand-in's message browser.
namespace torneTec.SystemDesk.Core
{
    using System.Collections.Generic;
    using torneTec.SystemDesk.Core.Messages;

    /// <summary>
    /// A message with its module, numbers, code, dialog format, parameters and child messages.
    /// </summary>
    public abstract class RawMessage
    {
        private readonly List<string> parameters = new List<string>();

        private readonly List<RawMessage> children = new List<RawMessage>();

        /// <summary>
        /// Gets or sets the module name.
        /// </summary>
        protected internal string ModuleName { get; set; }

        /// <summary>
        /// Gets or sets the main module number.
        /// </summary>
        protected internal int MainModuleNumber { get; set; }

        /// <summary>
        /// Gets or sets the sub module number.
        /// </summary>
        protected internal int SubModuleNumber { get; set; }

        /// <summary>
        /// Gets or sets the message code.
        /// </summary>
        protected internal int MessageCode { get; set; }

        /// <summary>
        /// Gets or sets how the message is shown.
        /// </summary>
        protected internal DialogFormat DialogFormat { get; set; }

        /// <summary>
        /// Gets the positional parameters &lt;0&gt;, &lt;1&gt;, ...
        /// </summary>
        internal IList<string> Parameters
        {
            get { return this.parameters; }
        }

        /// <summary>
        /// Attaches a child message.
        /// </summary>
        /// <param name="child">The child message.</param>
        public void AddChild(RawMessage child)
        {
            this.children.Add(child);
        }

        /// <summary>
        /// Hands the message to the host's message list.
        /// </summary>
        public void Submit()
        {
            MessageForwarder.Messages.Add(this);
        }

        /// <summary>
        /// Appends the next positional parameter.
        /// </summary>
        /// <param name="value">The parameter text.</param>
        protected void AddParameter(string value)
        {
            this.parameters.Add(value);
        }
    }

    /// <summary>
    /// The host's message list.
    /// </summary>
    public static class MessageForwarder
    {
        /// <summary>
        /// The submitted messages, in order.
        /// </summary>
        public static readonly List<RawMessage> Messages = new List<RawMessage>();

        /// <summary>
        /// Gets the text of a message: "&lt;ModuleName&gt; &lt;main&gt;/&lt;sub&gt;/&lt;code&gt;: &lt;p0&gt;, &lt;p1&gt;, ...".
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>The text.</returns>
        public static string GetMessageText(RawMessage message)
        {
            return message.ModuleName + " " + message.MainModuleNumber + "/" + message.SubModuleNumber + "/" + message.MessageCode
                + ": " + string.Join(", ", message.Parameters);
        }
    }
}

namespace torneTec.SystemDesk.Core.Messages
{
    using torneTec.SystemDesk.Core;

    /// <summary>
    /// How a message is shown.
    /// </summary>
    public enum DialogFormat
    {
        /// <summary>A plain message box.</summary>
        MessageBoxSimple,

        /// <summary>A message box with Yes, No and Cancel.</summary>
        MessageBoxYesNoCancel
    }

    /// <summary>
    /// A warning.
    /// </summary>
    public abstract class WarningMessage : RawMessage
    {
    }

    /// <summary>
    /// An error.
    /// </summary>
    public abstract class ErrorMessage : RawMessage
    {
    }

    /// <summary>
    /// A question.
    /// </summary>
    public abstract class QuestionMessage : RawMessage
    {
    }

    /// <summary>
    /// An information.
    /// </summary>
    public abstract class InfoMessage : RawMessage
    {
    }
}

namespace torneTec.SystemDesk.Core.MessageHelper
{
    using System.Collections.Generic;
    using torneTec.SystemDesk.Core;

    /// <summary>
    /// The messages submitted during one import.
    /// </summary>
    public class SubmittedMessageAdapter
    {
        /// <summary>
        /// Initializes the adapter over the import's message list.
        /// </summary>
        /// <param name="messages">The import's messages.</param>
        public SubmittedMessageAdapter(IList<RawMessage> messages)
        {
            this.Messages = messages;
        }

        /// <summary>
        /// Gets the import's messages.
        /// </summary>
        public IList<RawMessage> Messages { get; private set; }
    }
}
