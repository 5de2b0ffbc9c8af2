/*
 * Holds network addresses and Telnet and FTP service settings, and moves them between memory and
 * two formats: an XML settings document and a plain slash-separated command file. The constructor
 * fills every property with defaults. Load reads an XML file whose root must be iSMP3, and Save
 * writes the same element names under an element the caller supplies. OpenPlain parses a command
 * file and Publish writes one in the same keywords, so each format round-trips. OpenPlain edits
 * the existing TelnetInfo and FTPInfo objects in place, so it relies on them already existing.
 */
using System;
using System.Xml;
using iSMP3Configurator.Model;
using System.Diagnostics;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.Messaging;

namespace iSMP3Configurator.Model
{
    public class SystemSettings
    {
        public String IPAddress { get; set; }
        public String SubnetMask { get; set; }
        public String Gateway { get; set; }
        public String DNS { get; set; }

        public TelnetSetting TelnetInfo { get; set; }
        public FTPSetting FTPInfo { get; set; }

        public SystemSettings()
        {
            New();
        }

        /// <summary>
        /// These defaults apply until a load succeeds: Telnet on port 23 with timeout 3600 and
        /// auto-start on, and FTP with auto-start on. LoadSettings instead falls back to auto-start
        /// off when an AutoStart element is missing.
        /// </summary>
        private void New()
        {
            IPAddress = "192.168.100.230";
            SubnetMask = "255.255.255.0";
            Gateway = "192.168.100.254";
            DNS = "192.168.100.1";

            TelnetInfo = new TelnetSetting(23, "iS", 3600, true);
            FTPInfo = new FTPSetting("iS", "iS", true);
        }

        /// <summary>
        /// Returns false when the file can't be opened or parsed as XML, or when a value fails
        /// conversion with a FormatException from XmlConvert. A conversion failure can leave
        /// properties that were already assigned in place; for example, the four network strings
        /// are set before a bad Telnet Port is read.
        /// </summary>
        public Boolean Load(String fileName)
        {
            XmlDocument new_document = new XmlDocument();
            try
            {
                new_document.Load(fileName);
            }
            catch (IOException e)
            {
                Debug.WriteLine(e.Data);
                return false;
            }
            catch (XmlException e)
            {
                Debug.WriteLine(e.Data);
                return false;
            }
            catch (ArgumentException e)
            {
                Debug.WriteLine(e.Data);
                return false;
            }
            try
            {
                return LoadSettings(new_document);
            }
            catch (FormatException e)
            {
                Debug.WriteLine(e.Data);
                return false;
            }
        }

        /// <summary>
        /// Rejects a document without a top-level iSMP3 element. It then reads each value and
        /// substitutes a default when the element is absent: empty strings for network fields, port
        /// 23, timeout 3600, username and password iS, and auto-start false.
        /// </summary>
        private Boolean LoadSettings(XmlDocument settingsXML)
        {
            if (settingsXML["iSMP3"] == null)
                return false;

            XmlElement e = settingsXML.DocumentElement.GetXmlBranch("SystemSettings", false);
            
            XmlElement tempElement = e["IPAddress"];
            if (tempElement != null)
                IPAddress = tempElement.InnerText;
            else
                IPAddress = string.Empty;

            // The element is spelled SubNetMask, matching what Save writes, and the indexer is
            // case-sensitive, so a SubnetMask element would not be found and the field would
            // become empty.
            tempElement = e["SubNetMask"];
            if (tempElement != null)
                SubnetMask = tempElement.InnerText;
            else
                SubnetMask = string.Empty;

            tempElement = e["Gateway"];
            if (tempElement != null)
                Gateway = tempElement.InnerText;
            else
                Gateway = string.Empty;

            tempElement = e["DNS"];
            if (tempElement != null)
                DNS = tempElement.InnerText;
            else
                DNS = string.Empty;

            String username = string.Empty;
            String password = string.Empty;

            int port = 23;
            int timeout = 360;
            Boolean autoStart = false;

            e = settingsXML.DocumentElement["SystemSettings"].GetXmlBranch("Telnet", false);

            tempElement = e["AutoStart"];
            if (tempElement != null)
                autoStart = XmlConvert.ToBoolean(tempElement.InnerText.ToLower());
            else
                autoStart = false;

            tempElement = e["Port"];
            if (tempElement != null)
                port = XmlConvert.ToInt32(tempElement.InnerText);
            else
                port = 23;

            tempElement = e["Timeout"];
            if (tempElement != null)
                timeout = XmlConvert.ToInt32(tempElement.InnerText);
            else
                timeout = 3600;

            tempElement = e["Password"];
            if (tempElement != null)
                password = tempElement.InnerText;
            else
                password = "iS";

            // Replaces the TelnetSetting object rather than updating it, so any reference taken
            // earlier keeps the old values.
            TelnetInfo = new TelnetSetting(port, password, timeout, autoStart);

            e = settingsXML.DocumentElement["SystemSettings"].GetXmlBranch("FTP", false);

            tempElement = e["AutoStart"];
            if (tempElement != null)
                autoStart = XmlConvert.ToBoolean(tempElement.InnerText.ToLower());
            else
                autoStart = false;

            tempElement = e["Username"];
            if (tempElement != null)
                username = tempElement.InnerText;
            else
                username = "iS";

            tempElement = e["Password"];
            if (tempElement != null)
                password = tempElement.InnerText;
            else
                password = "iS";

            FTPInfo = new FTPSetting(username, password, autoStart);

            return true;
        }

        /// <summary>
        /// Rebuilds the given element from scratch: RemoveAll drops its existing children and
        /// attributes. New nodes are created through the owning document so they can be appended to
        /// it. Nothing reaches disk here; the caller must save the document.
        /// </summary>
        public void Save(XmlElement SystemInfo)
        {
            XmlDocument temp = SystemInfo.OwnerDocument;
            SystemInfo.RemoveAll();

            XmlElement e = null;
            SystemInfo.AppendChild(e = temp.CreateElement("IPAddress"));
            e.InnerText = IPAddress;

            SystemInfo.AppendChild(e = temp.CreateElement("SubNetMask"));
            e.InnerText = SubnetMask;

            SystemInfo.AppendChild(e = temp.CreateElement("Gateway"));
            e.InnerText = Gateway;

            SystemInfo.AppendChild(e = temp.CreateElement("DNS"));
            e.InnerText = DNS;

            SystemInfo.AppendChild(e = temp.CreateElement("Telnet"));

            XmlElement br = null;
            e.AppendChild(br = temp.CreateElement("AutoStart"));
            // Booleans are written lowercased as true or false, the form LoadSettings reads back.
            br.InnerText = TelnetInfo.AutoStart.ToString().ToLower();

            e.AppendChild(br = temp.CreateElement("Port"));
            br.InnerText = TelnetInfo.Port.ToString();

            e.AppendChild(br = temp.CreateElement("Password"));
            br.InnerText = TelnetInfo.Password;

            e.AppendChild(br = temp.CreateElement("Timeout"));
            br.InnerText = TelnetInfo.Timeout.ToString();

            SystemInfo.AppendChild(e = temp.CreateElement("FTP"));

            e.AppendChild(br = temp.CreateElement("AutoStart"));
            br.InnerText = FTPInfo.AutoStart.ToString().ToLower();

            e.AppendChild(br = temp.CreateElement("Username"));
            br.InnerText = FTPInfo.Username;

            e.AppendChild(br = temp.CreateElement("Password"));
            br.InnerText = FTPInfo.Password;
        }

        /// <summary>
        /// Expects a System.cfg file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>false if the file could not be read</returns>
        public Boolean OpenPlain(String filename)
        {
            // Each comment-stripped line is checked in turn. A line containing StartTelnet,
            // StopTelnet, StartFTP or StopFTP anywhere toggles auto-start, and the first match in
            // that order wins. Any other line is split on slashes and dispatched on its first
            // piece, and unknown keywords are ignored. Settings the file doesn't mention keep
            // their current values.
            try
            {
                var lines = System.IO.File.ReadAllLines(filename);
                foreach (var line in lines)
                {
                    String Line = iSHelper.StripComments(line);

                    if (Line.Contains("StartTelnet"))
                    {
                        TelnetInfo.AutoStart = true;
                    }
                    else if (Line.Contains("StopTelnet"))
                    {
                        TelnetInfo.AutoStart = false;
                    }
                    else if (Line.Contains("StartFTP"))
                    {
                        FTPInfo.AutoStart = true;
                    }
                    else if (Line.Contains("StopFTP"))
                    {
                        FTPInfo.AutoStart = false;
                    }
                    else
                    {
                        // Slashes delimit the values, so no value can contain one:
                        // SetFTPParams/user/pa/ss yields password pa, and the rest is dropped.
                        String[] temp = Line.Split('/');
                        switch (temp[0])
                        {
                            case "SetIP":
                                IPAddress = temp[1];
                                break;

                            case "SetSubnetMask":
                                SubnetMask = temp[1];
                                break;

                            case "SetGateway":
                                Gateway = temp[1];
                                break;

                            case "SetDNS":
                                DNS = temp[1];
                                break;

                            case "SetTelnetParams":
                                // Needs the keyword plus three values; for example,
                                // SetTelnetParams/23/iS/3600 gives port 23, password iS and
                                // timeout 3600. A shorter line is skipped unchanged. A non-numeric
                                // timeout throws only after the port and password are already set.
                                if (temp.Length < 4)
                                    break;

                                TelnetInfo.Port = int.Parse(temp[1]);
                                TelnetInfo.Password = temp[2];
                                TelnetInfo.Timeout = int.Parse(temp[3]);
                                break;

                            case "SetFTPParams":
                                // Needs the keyword, a username and a password, and any extra
                                // pieces are ignored.
                                if (temp.Length < 3)
                                    break;

                                FTPInfo.Username = temp[1];
                                FTPInfo.Password = temp[2];
                                break;
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException UAEx)
            {
                // Each handled failure is printed and returns false, and settings from lines
                // processed before it stay applied.
                System.Console.WriteLine(UAEx.Message);
                return false;
            }
            catch (PathTooLongException PathEx)
            {
                System.Console.WriteLine(PathEx.Message);
                return false;
            }
            catch (IOException IOEx)
            {
                System.Console.WriteLine(IOEx.Message);
                return false;
            }
            catch (FormatException FormatEx)
            {
                System.Console.WriteLine(FormatEx.Message);
                return false;
            }
            return true;
        }

        /*
         * Saves the SystemSettings as a System.cfg file in the specified location
         */
        public void Publish(String filename)
        {
            // check if file exists
            if (System.IO.File.Exists(filename))
                System.IO.File.Delete(filename);

            // create a writer to the file
            using (System.IO.StreamWriter txtWriter = System.IO.File.CreateText(filename))
            {
                // Writes lines in the forms OpenPlain parses, for example
                // SetTelnetParams/23/iS/3600 from the defaults, with the // lines as headers. The
                // auto-start flags become StartTelnet or StopTelnet and StartFTP or StopFTP.
                txtWriter.WriteLine("// Network configuration");
                txtWriter.WriteLine("SetIP/" + this.IPAddress);
                txtWriter.WriteLine("SetSubnetMask/" + this.SubnetMask);
                txtWriter.WriteLine("SetGateway/" + this.Gateway);
                txtWriter.WriteLine("SetDNS/" + this.DNS);

                txtWriter.WriteLine("// Service configuration");
                txtWriter.WriteLine("SetTelnetParams/" + this.TelnetInfo.Port + "/" + this.TelnetInfo.Password + "/" + this.TelnetInfo.Timeout);
                txtWriter.WriteLine("SetFTPParams/" + this.FTPInfo.Username + "/" + this.FTPInfo.Password);

                txtWriter.WriteLine("// Control Service ");
                String str = this.TelnetInfo.AutoStart ? "StartTelnet" : "StopTelnet";
                txtWriter.WriteLine(str);
                str = this.FTPInfo.AutoStart ? "StartFTP" : "StopFTP";
                txtWriter.WriteLine(str);
            }
        }
    }
}
