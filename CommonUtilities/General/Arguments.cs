using System.Collections.Generic;

namespace CommonUtilities.General
{
    /// <summary>
    /// Command line parameters given as --name value or -name value. A parameter given without a
    /// value reads as an empty string; an absent one reads as null.
    /// </summary>
    public class Arguments
    {
        private Dictionary<string, string> _parameters = new Dictionary<string, string>();

        public Arguments(string[] args)
        {
            string name = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("-") && arg.Length > 1)
                {
                    name = arg.TrimStart('-');
                    _parameters[name] = "";
                }
                else if (name != null)
                {
                    // The value belongs to the parameter just before it.
                    _parameters[name] = arg;
                    name = null;
                }
            }
        }

        public string this[string name]
        {
            get
            {
                string value;
                return _parameters.TryGetValue(name, out value) ? value : null;
            }
        }
    }
}
