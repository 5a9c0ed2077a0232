/*
 * Static helpers for email-address text. Parse_Mailaddresses scans free text with the character
 * rules in char_ok_in_mailaddress and keeps the lowercase tokens that pass its local-part and
 * domain checks. Most of the other extractors build on it. Parse_Mailaddress, ExtractDomain and
 * is_a_domain apply the same checks to a single leading token. IsValidEmail uses a regular
 * expression instead. The two session-log helpers return the last line of a log.
 */
using System;
using System.Text.RegularExpressions;


namespace Seldenix
{
    public class Email_Utilities
    {
		// Prüft ob die Emailadresse wohlgeformt ist: 
		// return true wenn ok, false wenn fehlerhaft
        public static bool IsValidEmail(string email)
        {
            string MatchEmailPattern =
                @"^[a-zA-Z0-9]([\w\.-]*[a-zA-Z0-9])?@[a-zA-Z0-9]([\w\.-]*[a-zA-Z0-9])?\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$";

            Regex Rx = new Regex(MatchEmailPattern, RegexOptions.IgnorePatternWhitespace);
            bool ret = false;
            // Null or empty input returns false without running the regex.
            if (string.IsNullOrEmpty(email))
                ret = false;
            else
                ret = Rx.IsMatch(email);
            return ret;
        }


        /// <summary>
        /// Returns the first address found, or "" if there is none. The result is already lowercase
        /// from Parse_Mailaddresses.
        /// </summary>
        public static string ExtractAddressfromEmailString(string instr)
        {
            System.Collections.ArrayList adrs_in_str = Parse_Mailaddresses(instr);
            if (adrs_in_str.Count == 0)
            {
                return "";
            }
            return ((string)adrs_in_str[0]).ToLower();
        }

        /// <summary>
        /// Joins the entries with a trailing space after each one. An empty list gives "", and a
        /// non-string entry throws InvalidCastException in the foreach.
        /// </summary>
        public static string ExtractMultipleAddressesfromList(System.Collections.ArrayList adrs)
        {
            string outstr = "";
            foreach (string s in adrs)
            {
                outstr = outstr + s + " ";
            }
            return outstr;
        }
        public static System.Collections.ArrayList Make_Emails_Unique_in_a_list(System.Collections.ArrayList adrs_in)
        {
            System.Collections.ArrayList adrs_out = new System.Collections.ArrayList();
            foreach (string then_lower_case in adrs_in)
            {
                string lower_case = then_lower_case.ToLower();
                bool was_added = false;
                foreach (string s2 in adrs_out)
                {
                    if (lower_case == s2)
                    {
                        was_added = true;
                        break;
                    }
                }
                if (!was_added)
                {
                    adrs_out.Add(lower_case);
                }
            }
            return adrs_out;
        }
        /// <summary>
        /// Returns all addresses found, each followed by a space, or "" if there are none.
        /// </summary>
        public static string ExtractMultipleAddressesfromEmailString(string instr)
        {
            System.Collections.ArrayList adrs_in_str = Parse_Mailaddresses(instr);
            string outstr = "";
            foreach (string s in adrs_in_str)
            {
                outstr = outstr + s + " ";
            }
            return outstr;
        }

        public static bool char_ok_in_mailaddress(char achar)
        {
            return char_ok_in_mailaddress(achar, false);
        }

        /// <summary>
        /// Only printable ASCII from 0x21 to 0x7E is allowed, minus the listed specials. With
        /// firstchar set, further punctuation is rejected. '.', '-', '_' and '@' pass in both
        /// modes.
        /// </summary>
        public static bool char_ok_in_mailaddress(char achar, bool firstchar)
        {
            if (achar <= 0x20) return false;
            if (achar > 0x7E) return false;
            switch (achar)
            {
                case '"':
                case '(':
                case ')':
                case ',':
                case ':':
                case ';':
                case '<':
                case '>':
                case '?':
                case '[':
                case '\\':
                case ']':
                case '|':
                    return false;
                default:
                    if (firstchar)
                    {
                        switch (achar)
                        {
                            case '!':
                            case '#':
                            case '$':
                            case '%':
                            case '&':
                            case '\'':
                            case '*':
                            case '+':
                            case '/':
                            case '=':
                            case '?':
                            case '~':
                                return false;
                        }
                    }
                    break;
            }
            return true;
        }



        public static string ExtractDisplaynamefromEmailString(string instr)
        {
            if (instr.IndexOf("\"") < 0)
                return "";
            string worknamestr = instr.Substring(instr.IndexOf("\"") + 1);
            if (worknamestr.IndexOf("\"") < 0)
            {
                return "";
            }
            return worknamestr.Substring(0, worknamestr.IndexOf("\""));
        }

        public static System.Collections.ArrayList Parse_Mailaddresses(string instr)
        {
            string tempaddress = "";
            string workstr = instr;
            workstr = workstr.ToLower();
            System.Collections.ArrayList outvalues = new System.Collections.ArrayList();
            while (workstr.Length > 0)
            {
                tempaddress = "";
                while ((workstr.Length > 0) && (char_ok_in_mailaddress(workstr[0], true) == false))
                {
                    workstr = workstr.Substring(1);
                }
                while ((workstr.Length > 0 && char_ok_in_mailaddress(workstr[0]) == true))
                {
                    tempaddress = tempaddress + workstr[0];
                    workstr = workstr.Substring(1);
                }
                while (tempaddress.Length > 0 && char_ok_in_mailaddress(tempaddress.Substring(tempaddress.Length - 1)[0], true) == false)
                {
                    tempaddress = tempaddress.Substring(0, tempaddress.Length - 1);
                }
                tempaddress = tempaddress.ToLower();
                // '@' must have text before and after it. The domain must contain no other '@',
                // contain a '.' after its first character, and not start or end with '_', '-' or
                // '.'. The local part must not start with '-' or '.' and must not end with '_',
                // '-' or '.'.
                if ((tempaddress.IndexOf("@", 0) > 0)
                    && (tempaddress.IndexOf("@", 0) < tempaddress.Length - 1))
                {
                    string domainpart = tempaddress.Substring(tempaddress.IndexOf("@", 0) + 1);
                    if ((domainpart.IndexOf("@", 0) < 0)
                        && (domainpart.IndexOf(".", 0) > 0)
                        && (domainpart.Substring(0, 1) != "_")
                        && (domainpart.Substring(domainpart.Length - 1) != "_")
                        && (domainpart.Substring(0, 1) != "-")
                        && (domainpart.Substring(domainpart.Length - 1) != "-")
                        && (domainpart.Substring(0, 1) != ".")
                        && (domainpart.Substring(domainpart.Length - 1) != ".")
                        )
                    {
                        string localpart = tempaddress.Substring(0, tempaddress.IndexOf("@", 0));
                        if (
                            (localpart.Length >= 1)
                            && (localpart.Substring(localpart.Length - 1) != "_")
                            && (localpart.Substring(0, 1) != "-")
                            && (localpart.Substring(localpart.Length - 1) != "-")
                            && (localpart.Substring(0, 1) != ".")
                            && (localpart.Substring(localpart.Length - 1) != ".")
                            )
                        {
                            outvalues.Add(tempaddress);
                        }
                    }
                }
            }
            return outvalues;
        }

        public static bool Parse_Mailaddress(string instr, out string fulladdress, out string localpart, out string domainpart)
        {
            string tempaddress;
            string workstr = instr;
            workstr = workstr.ToLower();
            fulladdress = "";
            localpart = "";
            domainpart = "";
            tempaddress = "";
            while ((workstr.Length > 0) && (char_ok_in_mailaddress(workstr[0], true) == false))
            {
                workstr = workstr.Substring(1);
            }
            while ((workstr.Length > 0 && char_ok_in_mailaddress(workstr[0]) == true))
            {
                tempaddress = tempaddress + workstr[0];
                workstr = workstr.Substring(1);
            }
            while (tempaddress.Length > 0 && char_ok_in_mailaddress(tempaddress.Substring(tempaddress.Length - 1)[0], true) == false)
            {
                tempaddress = tempaddress.Substring(0, tempaddress.Length - 1);
            }
            tempaddress = tempaddress.ToLower();
            if ((tempaddress.IndexOf("@", 0) > 0) == false) return false;
            if ((tempaddress.IndexOf("@", 0) < tempaddress.Length - 1) == false) return false;
            string workdomain = tempaddress.Substring(tempaddress.IndexOf("@", 0) + 1);
            if ((workdomain.IndexOf("@", 0) >= 0) == true) return false;
            if ((workdomain.IndexOf(".", 0) > 0) == false) return false;
            if ((workdomain.Substring(0, 1) == "_") == true) return false;
            if ((workdomain.Substring(workdomain.Length - 1) == "_") == true) return false;
            if ((workdomain.Substring(0, 1) == "-") == true) return false;
            if ((workdomain.Substring(workdomain.Length - 1) == "-") == true) return false;
            if ((workdomain.Substring(0, 1) == ".") == true) return false;
            if ((workdomain.Substring(workdomain.Length - 1) == ".") == true) return false;
            string worklocal = tempaddress.Substring(0, tempaddress.IndexOf("@", 0));
            if ((worklocal.Length < 1) == true) return false;
            if ((worklocal.Substring(worklocal.Length - 1) == "_") == true) return false;
            if ((worklocal.Substring(0, 1) == "-") == true) return false;
            if ((worklocal.Substring(worklocal.Length - 1) == "-") == true) return false;
            if ((worklocal.Substring(0, 1) == ".") == true) return false;
            if ((worklocal.Substring(worklocal.Length - 1) == ".") == true) return false;
            fulladdress = tempaddress;
            localpart = worklocal;
            domainpart = workdomain;
            return true;
        }

        public static string ExtractDomain(string in_address)
        {
            string not_interesting;
            string not_interesting2;
            string the_domain;
            if (!Seldenix.Email_Utilities.Parse_Mailaddress(in_address, out not_interesting, out not_interesting2, out the_domain))
            {
                return "";
            }
            return the_domain;
        }

        /// <summary>
        /// Takes the leading run of allowed characters and applies the domain checks to it.
        /// "mail.example.de:25" stops at ':' and returns true. Empty input returns false at the '.'
        /// check, before any Substring call.
        /// </summary>
        public static bool is_a_domain(string istr)
        {
            string workstr = "";
            while ((istr.Length > 0) && (char_ok_in_mailaddress(istr[0]) == true))
            {
                workstr = workstr + istr[0];
                istr = istr.Substring(1);
            }
            if ((workstr.IndexOf("@", 0) >= 0) == true) return false;
            if ((workstr.IndexOf(".", 0) > 0) == false) return false;
            if ((workstr.Substring(0, 1) == "_") == true) return false;
            if ((workstr.Substring(workstr.Length - 1) == "_") == true) return false;
            if ((workstr.Substring(0, 1) == "-") == true) return false;
            if ((workstr.Substring(workstr.Length - 1) == "-") == true) return false;
            if ((workstr.Substring(0, 1) == ".") == true) return false;
            if ((workstr.Substring(workstr.Length - 1) == ".") == true) return false;
            return true;
        }
        /// <summary>
        /// Returns the last line of the trimmed log. "220 ready\r\n250 OK" gives "250 OK". If the
        /// trimmed log has two characters or fewer, LastSmtpStatus is returned instead.
        /// </summary>
        public static string Chilkat_extract_Serverresponse_from_SMTP_Sessionlog(string Sessionlog, string LastSmtpStatus)
        {
            string outstr = Sessionlog;
            outstr = outstr.Trim();
            if (outstr.Length > 2)
            {
                if (outstr.Substring(outstr.Length - 2, 2) == "\r\n")
                {
                    outstr = outstr.Substring(0, outstr.Length - 2);
                }
                // Removes characters one at a time from the front until no "\r\n" remains, which
                // leaves "\n" followed by the last line. The next step drops that "\n".
                while ((outstr.IndexOf("\r\n") >= 0) && (outstr.Length > 1))
                {
                    outstr = outstr.Substring(1);
                }
                if ((outstr.Length > 1) && (outstr.Substring(0, 1) == "\n"))
                {
                    outstr = outstr.Substring(1);
                }
            }
            else
            {
                outstr = LastSmtpStatus;
            }
            return outstr;
        }

        /// <summary>
        /// Works like the SMTP variant, but a short log is returned as trimmed. A leading '&lt;' on
        /// the last line is also removed.
        /// </summary>
        public static string Chilkat_extract_Serverresponse_from_POP3_Sessionlog(string Sessionlog)
        {
            string outstr = Sessionlog;
            outstr = outstr.Trim();
            if (outstr.Length > 2)
            {
                if (outstr.Substring(outstr.Length - 2, 2) == "\r\n")
                {
                    outstr = outstr.Substring(0, outstr.Length - 2);
                }
                while ((outstr.IndexOf("\r\n") >= 0) && (outstr.Length > 1))
                {
                    outstr = outstr.Substring(1);
                }
                if ((outstr.Length > 1) && (outstr.Substring(0, 1) == "\n"))
                {
                    outstr = outstr.Substring(1);
                }
                if (outstr.IndexOf("<") == 0)
                {
                    outstr = outstr.Substring(1);
                }
            }

            return outstr;
        }

    }
}
