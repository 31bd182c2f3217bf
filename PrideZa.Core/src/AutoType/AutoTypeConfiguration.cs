using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace PrideZa.Core.AutoType
{
    /// <summary>
    /// The auto-type commands of an account, stored as the text their ToString gives.
    /// </summary>
    public class AutoTypeConfiguration
    {
        private static readonly Regex KeyCommands = new Regex(@"^(?:\{Keys:(.*?)\}\n)+$", RegexOptions.Singleline);

        public List<AutoTypeCommand> Commands { get; set; }

        public AutoTypeConfiguration()
        {
            Commands = new List<AutoTypeCommand>();
        }

        /// <summary>
        /// Reads the stored form back; text in another form becomes one key command.
        /// </summary>
        public AutoTypeConfiguration(string config) : this()
        {
            if (string.IsNullOrEmpty(config))
            {
                return;
            }
            Match match = KeyCommands.Match(config);
            if (!match.Success)
            {
                Commands.Add(new KeyCommand() { Keys = config });
                return;
            }
            foreach (Capture keys in match.Groups[1].Captures)
            {
                Commands.Add(new KeyCommand() { Keys = keys.Value });
            }
        }

        public override string ToString()
        {
            var config = new StringBuilder();
            foreach (AutoTypeCommand command in Commands)
            {
                config.Append(command);
            }
            return config.ToString();
        }
    }
}
