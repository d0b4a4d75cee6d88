/*
 * Turns plain text into source-code string literals and finds the Windows account that IIS runs
 * the default application pool under. DelimitText quotes one line, DelimitLongLines applies it per
 * line and joins the results with string concatenation, and IISUser reads the server's pool
 * configuration through ServerManager.
 */
using Microsoft.Web.Administration;
using System;
using System.Linq;

namespace LanviRa.Utils
{
    public static class Tools
    {
        public static string DelimitLongLines(string longLine)
        {
            // Each newline character splits on its own, so with CR LF "a\r\nb" gives "a", "" and
            // "b"; the empty piece becomes "\"\"" and is dropped, giving "\"a\" +" then "\"b\"" on
            // the next line. Blank lines vanish the same way.
            return string.Join(" +" + Environment.NewLine, longLine.Split(Environment.NewLine.ToCharArray()).Select(x => DelimitText(x)).Where(y => y != "\"\""));
        }
        public static string DelimitText(string text)
        {
            string line = "";
            // Each double quote becomes a concatenated character literal, so say "hi" splits into
            // "say ", "hi" and "", and the loop builds "say " + '"' + "hi" + '"' + "".
            string[] splitText = text.Split('"');
            for (int i = 0; i <= splitText.Length - 1; i += 1)
            {
                line += splitText[i];
                // The break stops a joiner from being added after the last piece, so n quotes give
                // exactly n joiners.
                if (i == splitText.Length - 1) { break; }
                //        >         include single quote inside double quote string
                line += "\" + '\"' + \"";
            }
            return "\"" + line + "\"";
        }
        public static string IISUser()
        {
            string IISUserName = null;
            try
            {
                ApplicationPool poolConfiguration = null;
                foreach (ApplicationPool appPool in new ServerManager().ApplicationPools)
                {
                    if (appPool.Name == "DefaultAppPool")
                    {
                        poolConfiguration = appPool;
                        break;
                    }
                }

                if (poolConfiguration != null)
                {
                    switch (poolConfiguration.ProcessModel.IdentityType)
                    {
                        case ProcessModelIdentityType.NetworkService:
                            {
                                IISUserName = "NT AUTHORITY\\NETWORK SERVICE";
                                break;
                            }
                        case ProcessModelIdentityType.LocalService:
                            {
                                IISUserName = "NT AUTHORITY\\LOCAL SERVICE";
                                break;
                            }
                        case ProcessModelIdentityType.LocalSystem:
                            {
                                IISUserName = "NT AUTHORITY\\SYSTEM";
                                break;
                            }
                        case ProcessModelIdentityType.SpecificUser:
                            {
                                // The account name comes from the userName attribute of the
                                // processModel element, and null-conditional access gives null if
                                // that attribute is absent.
                                IISUserName = (string)poolConfiguration.ChildElements["processModel"]?.Attributes["userName"]?.Value;
                                break;
                            }
                        case ProcessModelIdentityType.ApplicationPoolIdentity:
                            {
                                IISUserName = "IIS AppPool\\" + poolConfiguration.Name;
                                break;
                            }
                    }
                }
            }
            catch
            { }
            // The result is null when the pool is missing, its identity type matches no case, or
            // any exception is swallowed above.
            return IISUserName;
        }
    }
}
