using System.Collections.Generic;

namespace HivModellingTool.Utils
{
    /// <summary>
    /// Errors and messages found by a validation, each under its own key. Only errors make the
    /// details invalid; messages are for information.
    /// </summary>
    public class ValidationDetails
    {
        public ValidationDetails()
        {
            Errors = new Dictionary<string, string>();
            Messages = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Errors { get; private set; }

        public Dictionary<string, string> Messages { get; private set; }

        public bool IsValid
        {
            get { return Errors.Count == 0; }
        }

        public void Clear()
        {
            Errors.Clear();
            Messages.Clear();
        }

        /// <summary>
        /// A second entry under the same key replaces the first.
        /// </summary>
        public void AddError(string key, string message)
        {
            Errors[key] = message;
        }

        public void AddMessage(string key, string message)
        {
            Messages[key] = message;
        }
    }
}
