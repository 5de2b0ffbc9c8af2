/*
 * Reads command definitions from an XML file next to the executable and turns each one into a
 * Command with a name, help texts keyed by language and a list of typed parameters. AllCommands
 * yields the commands lazily, so the file is read again each time the sequence is enumerated. Load
 * failures are only written to debug output, and the sequence then ends empty. ToString renders a
 * command as its name followed by its parameter types.
 */
using iSMP3Configurator.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;

namespace iSMP3Configurator.Model
{
    public class Command
    {
        #region attributes
        public string Name { get; private set; }
        public Dictionary<string, string> Help { get; set; }
        public List<CmdParameter> Parameter { get; set; }
        #endregion

        public Command(string name, Dictionary<string, string> help, List<CmdParameter> param)
        {
            this.Name = name;
            this.Help = help;
            this.Parameter = param;
        }

        #region static methods
        public static IEnumerable<Command> AllCommands()
        {
            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                xmlDoc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AllCommands.xml"));
            }
            catch (IOException ex)
            {
                Debug.WriteLine(ex.Data);
            }
            catch (XmlException ex)
            {
                Debug.WriteLine(ex.Data);
            }
            catch (ArgumentException ex)
            {
                Debug.WriteLine(ex.Data);
            }
            // A failed load leaves the document empty, so this check also ends enumeration without
            // results when the file is missing or malformed, not only when the root element has a
            // different name.
            if (xmlDoc["iSMP3Commands"] == null)
            {
                yield break;
            }

            XmlElement actCommands = xmlDoc.DocumentElement.GetXmlBranch("Commands", false);
            foreach (XmlElement x in actCommands)
            {
                string name = x.Attributes["Name"].Value;
                List<CmdParameter> Param = new List<CmdParameter>();
                Dictionary<string, string> Hlp = new Dictionary<string, string>();
                // The same "Parameter" branch holds both the "Help" elements and the "Type"
                // elements of one command. Children with any other name are ignored.
                XmlElement actPar = x.GetXmlBranch("Parameter", false);
                foreach (XmlElement p in actPar)
                {
                    if (p.Name == "Help")
                    {
                        // Dictionary.Add throws on a repeated lang attribute, which stops
                        // enumeration partway.
                        Hlp.Add(p.Attributes["lang"].Value, p.InnerText);
                    }
                    if (p.Name == "Type")
                    {
                        string hlpParm = "";
                        int min = 0, max = 0;
                        string def = "";
                        if (p.HasAttribute("Help") && !String.IsNullOrEmpty(p.Attributes["Help"].Value)) hlpParm = p.Attributes["Help"].Value;
                        // A missing or empty Min or Max keeps 0. A value that is not an XML
                        // integer makes XmlConvert throw FormatException.
                        if (p.HasAttribute("Min") && !String.IsNullOrEmpty(p.Attributes["Min"].Value)) min = XmlConvert.ToInt32(p.Attributes["Min"].Value);
                        if (p.HasAttribute("Max") && !String.IsNullOrEmpty(p.Attributes["Max"].Value)) max = XmlConvert.ToInt32(p.Attributes["Max"].Value);
                        if (p.HasAttribute("Default")) def = p.Attributes["Default"].Value;
                        // The parse ignores case, so "none" and "NONE" give the same value. The
                        // Default attribute is used as both the initial value and the default. A
                        // Type element with no text adds no parameter.
                        if (!String.IsNullOrEmpty(p.InnerText)) Param.Add(new CmdParameter((iSVarTyp)Enum.Parse(typeof(iSVarTyp), p.InnerText, true), def, hlpParm, min, max, def));
                    }
                }
                yield return new Command(name, Hlp, Param);
            }
        }
        #endregion
        #region Override methods
        /// <summary>
        /// Builds up a string with command name and parameters as [type]
        /// </summary>
        public override string ToString()
        {
            string p = "";
            foreach (CmdParameter item in Parameter)
            {
                // NONE parameters are left out. For example, name "X" with parameters of types
                // NONE and T gives "X/[T]".
                if (item.CmdType != iSVarTyp.NONE) p = p + "/[" + item.CmdType.ToString() + "]";
            }

            return Name + p;
        }
        #endregion
    }

    public class CmdParameter
    {
        public iSVarTyp CmdType { get; set; }
        public string CmdValue { get; set; }
        public string HelpMsg { get; set; }
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public string Default { get; set; }

        public CmdParameter(iSVarTyp type, string value)
        {
            this.CmdType = type;
            this.CmdValue = value;
        }

        public CmdParameter(iSVarTyp type, string value, string help, int min, int max, string def)
        {
            this.CmdType = type;
            this.CmdValue = value;
            this.HelpMsg = help;
            this.Minimum = min;
            this.Maximum = max;
            this.Default = def;
        }
    }

}
