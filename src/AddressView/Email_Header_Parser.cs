/*
 * Reads an email's raw text line by line and keeps what it finds in public fields: recipient-type
 * header values in TO_Headers, the sender address in FROM_Headers, and the subject, message id,
 * mailer and attachment names. Callers feed text through Parse_Line or Parse_Multiline, and the
 * parser keeps its state between calls. That state records whether the message's own header is
 * still open, whether a MIME part header is open, and the last header keyword, which continuation
 * lines are credited to. Received values are buffered and reduced by parse_received_for to their
 * "for" addresses when the next tag starts or the header ends. Address recognition is delegated to
 * Seldenix.Email_Utilities.
 */
using System;

namespace AddressView
{
    /// <summary>
    /// quick parser for Emails Email-Headers.
    /// ...does not do too much parsing, just looks for the "known" RFC headers, parses them mechanically - without semantic 
    /// checking (e.g. Date=Someone sent an EMail with a DATE header different from the Sendoff date ...) 
    /// </summary>
    class Email_Header_Parser
    {

        /// <summary>
        /// Per-line flags. All five are reset to false at the start of every line Parse_Line
        /// processes and are set only by that line, so they describe the most recent line and must
        /// be read after each call.
        /// </summary>
        public bool Current_Line_contains_Read_Receipt_Request;
        public bool Current_Line_contains_Sensitivity;
        public bool Current_Line_contains_FROM_Header;
        public bool Current_Line_contains_too_many_references;
        public bool Current_Line_contains_filename;

        /// <summary>
        /// Starts true, so the first line read counts as header. It becomes false when an empty
        /// line, or the whitespace-line rule, ends the header, and nothing in this class sets it
        /// back to true.
        /// </summary>
        public bool header;
        /// <summary>
        /// Starts true together with header, so the main header is also scanned for Content-Type
        /// boundaries and names. It is set to true again whenever a later line contains a collected
        /// boundary.
        /// </summary>
        public bool mimeheader;
        /// <summary>
        /// Set once a Content-Type line in the main header mentions "multipart", and never cleared.
        /// </summary>
        public bool is_multipart_mime_message;

        /// <summary>
        /// Set when the main header ends after multipart was seen, and cleared when a later line
        /// contains a collected boundary. Still true at the end therefore means that no boundary
        /// line followed the header.
        /// </summary>
        public bool mime_warning;

        /// <summary>
        /// True after a header line consisting only of spaces or tabs. It is cleared by the next
        /// accepted tag or by the end of the header.
        /// </summary>
        public bool maybe_end_of_header_found;
        /// <summary>
        /// Lowercase boundary strings taken from every Content-Type line, in the main header or in
        /// part headers. Entries are only added, and each one is matched as a substring of later
        /// lowercased lines.
        /// </summary>
        public System.Collections.ArrayList mime_boundaries;
        /// <summary>
        /// Uppercased tag of the last accepted header line. Lines that start no new tag are treated
        /// as values of this keyword.
        /// </summary>
        public string current_keyword;
        public string mime_current_keyword;
        /// <summary>
        /// Buffer that collects a Received value across its continuation lines until it is reduced
        /// to the "for" addresses.
        /// </summary>
        public string cur_Received_for_Header;

        public string Message_ID;
        public string X_Mailer;
        /// <summary>
        /// Every accepted tag appends " \ ". All values appended here have their backslashes turned
        /// into '/', so a backslash in this text only marks the start of a header.
        /// </summary>
        public string TO_Headers;
        /// <summary>
        /// Raw TO values, collected whatever the state of switch 21.
        /// </summary>
        public string TO_Header_only;
        public string FROM_Headers;
        /// <summary>
        /// FROM_Headers_full gets every FROM value as written. FROM_Headers holds a single parsed
        /// address.
        /// </summary>
        public string FROM_Headers_full;
        public string Subject;
        /// <summary>
        /// Lowercased attachment names, separated by spaces.
        /// </summary>
        public string Attachement_Names;

        public Email_Header_Parser()
        {
            header = true;
            maybe_end_of_header_found = false;
            mimeheader = true;
            current_keyword = "";
            mime_current_keyword = "";
            mime_boundaries = new System.Collections.ArrayList();
            is_multipart_mime_message = false;
            mime_warning = false;
            TO_Headers = "";
            TO_Header_only = "";
            cur_Received_for_Header = "";
            Message_ID = "";
            X_Mailer = "";
            FROM_Headers = "";
            FROM_Headers_full = "";
            Subject = "";
            Attachement_Names = "";
            // Enable_Header is built by its field initializer, which runs before this constructor
            // body, so the array exists here. Indices 1 to 38 each switch one or more headers that
            // feed TO_Headers.
            for (int i = 0; i < 100; i++) Enable_Header[i] = true;
        }
        public bool[] Enable_Header = new bool[100];
        /// <summary>
        /// Splits on '\n', drops each piece's '\r' and hands it to Parse_Line with "\r\n".
        /// </summary>
        public void Parse_Multiline(string multilines)
        {
            // Each piece gets exactly one "\r\n", so Parse_Line also handles the last piece, which
            // had no newline in the input. For example, "a\r\nb" becomes the calls "a\r\n" and
            // "b\r\n".
            string[] res = multilines.Split('\n');
            foreach (string s in res)
            {
                Parse_Line(s.Replace("\r", "") + "\r\n");
            }
        }
        /// <summary>
        /// Handles each segment of textline that ends in "\n". Text after the last "\n" is not
        /// processed. For each segment, the end-of-header checks run before the tag parsing, so the
        /// line that ends the header is not read as a header value. A Received value still buffered
        /// is flushed, then the main header and the MIME part header are parsed, and finally the
        /// line is searched for boundaries.
        /// </summary>
        public void Parse_Line(string textline)
        {
            string multiline=textline;
            while (multiline.IndexOf("\n") > -1)
            {
                string textline1 = multiline.Substring(0, multiline.IndexOf("\n"));
                Current_Line_contains_Read_Receipt_Request = false;
                Current_Line_contains_Sensitivity = false;
                Current_Line_contains_FROM_Header = false;
                Current_Line_contains_too_many_references = false;
                Current_Line_contains_filename = false;
                // After the segment is cut off, multiline starts with the "\n", which is dropped
                // on the next line. The "\r\n" added to textline1 is stripped again below, so
                // workstr1 holds the line without line-ending characters.
                multiline = multiline.Substring(textline1.Length);
                if(multiline.Length > 0 && multiline[0]=='\n')
                {
                    multiline = multiline.Substring(1);
                    textline1 = textline1 + '\r';
                    textline1 = textline1 + '\n';
                }
                string workstr1 = textline1;
                workstr1 = workstr1.Replace("\r", "");
                workstr1 = workstr1.Replace("\n", "");
                // An empty line ends the header of the message or of a MIME part.
                if (workstr1 == "")
                {
                    if (header && is_multipart_mime_message)
                    {
                        // when MIME messages do not start with 
                        // mime_boundary -> Warning
                        mime_warning = true;
                    }
                    // mimeheader is also cleared here, so a blank line ends a MIME part header as
                    // well.
                    header = false;
                    mimeheader = false;
                    maybe_end_of_header_found = false;
                }
                // TrimEnd turns a line of only spaces or tabs into "". Inside the header such a
                // line only marks a possible end. The header is closed later, when the next
                // non-empty line has no colon.
                workstr1 = workstr1.TrimEnd();
                if ((header == true) && (workstr1 == ""))
                {
                    maybe_end_of_header_found = true;
                }
                // Ends the header when a line of only spaces or tabs is followed by a line with
                // no ':'. Followed by "Name: value", it keeps the header open.
                if ((header == true) && (maybe_end_of_header_found == true) && (workstr1 != "") && (workstr1.IndexOf(":") < 0))
                {
                    if (header && is_multipart_mime_message)
                    {
                        // when MIME messages do not start with 
                        // mime_boundary -> Warning
                        mime_warning = true;
                    }
                    header = false;
                    maybe_end_of_header_found = false;
                    mimeheader = false;
                }
                // A Received header that comes last is flushed when the header ends.
                if ((header == false) && (cur_Received_for_Header != ""))
                {
                    // Only the "for" addresses of the buffered Received value reach TO_Headers.
                    TO_Headers = TO_Headers + no_backslashes(parse_received_for(cur_Received_for_Header));
                    cur_Received_for_Header = "";
                }

                // This lowercase copy is used for the searches for "multipart", "references:",
                // "boundary=" and "name=", so those searches ignore case. Values are taken from
                // workstr1 and keep their case.
                string workstr = workstr1;
                workstr = workstr.ToLower();

                if (header == true)
                {
                    string curtag = "";
                    string curval = "";
                    // A tag needs a colon at position 1 or later, and the line must not start with
                    // a space or tab. "Subject: Hi" gives the tag SUBJECT and the value " Hi". "
                    // x: y" is a continuation line.
                    if ((workstr1.IndexOf(":") > 0) && (workstr1.Substring(0, 1) != " ") && (workstr1.Substring(0, 1) != "\t"))
                    {
                        curtag = workstr1.Substring(0, workstr1.IndexOf(":"));
                        curtag = curtag.ToUpper();
                        curval = workstr1.Substring(workstr1.IndexOf(":") + 1);
                        // The tag must be non-empty, start with A to Z after upper-casing, and
                        // contain none of the listed characters. "Mr. Smith: hello" fails because
                        // of '.' and ' ', so the whole line becomes a value of the previous
                        // keyword.
                        if ((curtag.IndexOfAny(new char[] { '"', ';', ' ', '.', ',' }) < 0)
                        && (curtag.Length > 0) && ((curtag[0] >= 'A') && (curtag[0] <= 'Z')))
                        {
                            // Received values are collected across continuation lines. The "for"
                            // recipients are pulled out when the next header tag starts, or when
                            // the header ends.
                            if (current_keyword == "RECEIVED")
                            {
                                // The previous Received value is flushed before current_keyword
                                // changes, because its continuation lines have ended.
                                TO_Headers = TO_Headers + no_backslashes(parse_received_for(cur_Received_for_Header));
                            }
                            current_keyword = curtag;
                            maybe_end_of_header_found = false;
                            cur_Received_for_Header = "";

                            // The separator is added for every accepted tag, including tags whose
                            // values are not collected.
                            TO_Headers = TO_Headers + " \\ ";
                        }
                        else
                        {
                            // The whole line, including its own prefix up to the colon, becomes
                            // the value.
                            curval = workstr1;
                        }
                    }
                    else
                    {
                        //  continuation lines are attached to the last header element...
                        curval = workstr1;
                    }


                    // Only the lowercase sequence "=5f" (hex 5F is the underscore) becomes '_'.
                    // The replacement is case-sensitive.
                    curval = curval.Replace("=5f", "_");

                    curval = curval.Trim();
                    // Values of MESSAGE-ID and THREAD-INDEX both go into Message_ID, separated by
                    // spaces.
                    if (current_keyword == "MESSAGE-ID")
                    {
                        Message_ID = Message_ID + curval + " ";
                    }
                    if (current_keyword == "THREAD-INDEX")
                    {
                        Message_ID = Message_ID + curval + " ";
                    }

                    if (current_keyword == "X-MAILER")
                    {
                        X_Mailer = X_Mailer + curval + " ";
                    }
                    if (current_keyword == "SUBJECT")
                    {
                        Subject = Subject + curval + " ";
                    }

                    if (current_keyword == "FROM")
                    {
                        FROM_Headers_full = FROM_Headers_full + " " + curval;
                    }
                    if (current_keyword == "FROM")
                    {
                        curval = curval.Replace('\\', '/');
                        System.Collections.ArrayList adrs_in_from = Seldenix.Email_Utilities.Parse_Mailaddresses(curval);
                        if (adrs_in_from.Count > 0)
                        {
                            // Every FROM line that contains an address overwrites this field, so
                            // the last such line wins.
                            FROM_Headers = (string)adrs_in_from[0];
                        }
                        // Set for every line under FROM, including continuation lines and lines
                        // without an address.
                        Current_Line_contains_FROM_Header = true;
                    }
                    // These headers fill FROM_Headers only while it is blank. A FROM line that
                    // comes later still overwrites the value.
                    if ((current_keyword == "REPLY-TO")
                    || (current_keyword == "SENDER")
                    || (current_keyword == "ENVELOPE-FROM")
                    || (current_keyword == "RETURN-PATH")
                    )
                    {
                        System.Collections.ArrayList adrs_in_sender_header = Seldenix.Email_Utilities.Parse_Mailaddresses(curval);
                        if (adrs_in_sender_header.Count > 0)
                        {
                            string adr = (string)adrs_in_sender_header[0];
                            if (FROM_Headers.Trim() == "")
                            {
                                FROM_Headers = adr;
                            }
                        }
                    }

                    // The Received value is buffered only while switch 1 is on. Otherwise the
                    // buffer stays "" and the flushes add nothing.
                    if ((current_keyword == "RECEIVED") && (Enable_Header[1] == true))
                        cur_Received_for_Header = cur_Received_for_Header + curval + " ";
                    // Each of the following headers is appended under its own switch number. Some
                    // numbers are shared, such as 22 for both CC and BCC.
                    if ((current_keyword == "DELIVERED-TO") && (Enable_Header[2] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "RESENT-TO") && (Enable_Header[3] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-RESENT-TO") && (Enable_Header[4] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "RCPT-TO") && (Enable_Header[5] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-RCPT-TO") && (Enable_Header[6] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "RESENT-CC") && (Enable_Header[7] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "RESENT-BCC") && (Enable_Header[8] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-ORIGINALLY-TO") && (Enable_Header[9] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-MDAEMON-DELIVER-TO") && (Enable_Header[10] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "ORIGINAL-RECIPIENT") && (Enable_Header[11] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-WEBDE-FORWARD") && (Enable_Header[12] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "ENVELOPE-TO") && (Enable_Header[13] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-ENVELOPE-TO") && (Enable_Header[14] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    // X-AF-ENVELOPE-TO and X-DEDE-ENVELOPE-TO share switch 14 with X-ENVELOPE-TO.
                    // Switch 32 further down adds X-AF-ENVELOPE-TO only while switch 14 is off, so
                    // its value is appended once.
                    if ((current_keyword == "X-AF-ENVELOPE-TO") && (Enable_Header[14] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-DEDE-ENVELOPE-TO") && (Enable_Header[14] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-ORIGINAL-TO") && (Enable_Header[15] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-REAL-TO") && (Enable_Header[16] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-RECIPIENT") && (Enable_Header[17] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-TO") && (Enable_Header[18] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-LYRIS") && (Enable_Header[19] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-APPARENTLY-TO") && (Enable_Header[20] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "TO") && (Enable_Header[21] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if (current_keyword == "TO")
                        TO_Header_only = TO_Header_only + curval + " ";
                    if ((current_keyword == "CC") && (Enable_Header[22] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "BCC") && (Enable_Header[22] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-XS4ALL-TO") && (Enable_Header[23] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-DELIVERED-TO") && (Enable_Header[24] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-MAILHUB-APPARENTLY-TO") && (Enable_Header[25] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-RCPT-ORIGINAL") && (Enable_Header[26] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-MAILSCANNER-TO") && (Enable_Header[27] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-KTO") && (Enable_Header[28] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-POP3BOX-NAME") && (Enable_Header[29] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-TLSNET-MAILPANEL-TO") && (Enable_Header[30] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-TSUMCOR-FOR") && (Enable_Header[31] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-AF-ENVELOPE-TO") && (Enable_Header[32] == true) && (Enable_Header[14] == false))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-FORWARDED-TO") && (Enable_Header[33] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-RZG-FWD-BY") && (Enable_Header[34] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-FORWARDED-ORIGINAL-RECIPIENT") && (Enable_Header[35] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-IMP-TO") && (Enable_Header[36] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-GREYLIST") && (Enable_Header[37] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";
                    if ((current_keyword == "X-ORIG-TO") && (Enable_Header[38] == true))
                        TO_Headers = TO_Headers + no_backslashes(curval) + " ";



                    // Uses the lowercased whole line, so continuation lines of a Content-Type
                    // header can also set the flag.
                    if ((current_keyword == "CONTENT-TYPE") && (workstr.IndexOf("multipart") >= 0))
                    {
                        // check for MIME-Messages w/o boundaries!
                        is_multipart_mime_message = true;
                    }
                    if ((current_keyword == "READ-RECEIPT-TO") || (current_keyword == "DISPOSITION-NOTIFICATION-TO"))
                    {
                        Current_Line_contains_Read_Receipt_Request = true;
                    }
                    if (current_keyword == "SENSITIVITY")
                    {
                        Current_Line_contains_Sensitivity = true;
                    }
                    // The flag is set for each line under REFERENCES that does not contain
                    // "references:", which means its continuation lines. The tag line itself does
                    // not set it.
                    if (current_keyword == "REFERENCES")
                    {
                        //handle bogus messageid in reference:
                        if (workstr.IndexOf("references:") < 0)
                        {
                            Current_Line_contains_too_many_references = true;
                        }

                    }

                
                }


                // Unlike the main header, any line with a colon sets mime_current_keyword here,
                // even an indented line or a tag that fails the checks above. A line without a
                // colon continues the current keyword.
                if (mimeheader == true)
                {
                    string curtag = "";
                    string curval = "";
                    if (workstr1.IndexOf(":") > -1)
                    {
                        curtag = workstr1.Substring(0, workstr1.IndexOf(":"));
                        curtag = curtag.ToUpper();
                        curval = workstr1.Substring(workstr1.IndexOf(":") + 1);
                        mime_current_keyword = curtag;
                    }
                    else
                    {
                        curval = workstr1;
                    }
                    curval = curval.Trim();
                    if (mime_current_keyword == "CONTENT-TYPE")
                    {
                        if (workstr.IndexOf("boundary=") > -1)
                        {
                            // Example: `Content-Type: multipart/mixed; boundary="Abc123"` is
                            // lowercased. The text after "boundary=" is `"abc123"`. The opening
                            // quote is dropped, the text is cut at the next quote, and "abc123" (6
                            // characters) is stored.
                            int suspected_beginning = workstr.IndexOf("boundary=");
                            // The offset 9 skips "boundary=", then an opening quote is dropped.
                            // The value is lower-cased, and only values longer than 3 characters
                            // are kept.
                            string suspected_boundary = workstr.Substring(suspected_beginning + 9);
                            suspected_boundary = suspected_boundary.TrimStart('"');
                            if (suspected_boundary.IndexOf("\"") > -1)
                                suspected_boundary = suspected_boundary.Substring(0, suspected_boundary.IndexOf("\""));
                            if (suspected_boundary.Length > 3)
                            {
                                mime_boundaries.Add(suspected_boundary);
                            }
                        }
                        // "name=" also matches inside "filename=", and only the first occurrence
                        // is used. For `name="Report,2.pdf"`, the result is "report2.pdf":
                        // lowercased, unquoted and with commas removed.
                        if (workstr.IndexOf("name=") > -1)
                        {
                            int suspected_beginning = workstr.IndexOf("name=");
                            string suspected_attachement_name = workstr.Substring(suspected_beginning + 5);
                            suspected_attachement_name = suspected_attachement_name.Trim();
                            suspected_attachement_name = suspected_attachement_name.TrimStart('"');
                            if (suspected_attachement_name.IndexOf("\"") > -1)
                                suspected_attachement_name =
                                    suspected_attachement_name.Substring(0, suspected_attachement_name.IndexOf("\""));

                            suspected_attachement_name = suspected_attachement_name.Replace(",", "");

                            Attachement_Names = Attachement_Names + suspected_attachement_name + " ";
                            Current_Line_contains_filename = true;
                        }
                    }
                    // Content-Disposition is handled the same way, so a part that names its file
                    // in both headers adds the name twice.
                    if (mime_current_keyword == "CONTENT-DISPOSITION")
                    {
                        if (workstr.IndexOf("name=") > -1)
                        {
                            int suspected_beginning = workstr.IndexOf("name=");
                            string suspected_attachement_name = workstr.Substring(suspected_beginning + 5);
                            suspected_attachement_name = suspected_attachement_name.Trim();
                            suspected_attachement_name = suspected_attachement_name.TrimStart('"');
                            if (suspected_attachement_name.IndexOf("\"") > -1)
                                suspected_attachement_name =
                                    suspected_attachement_name.Substring(0, suspected_attachement_name.IndexOf("\""));

                            suspected_attachement_name = suspected_attachement_name.Replace(",", "");

                            Attachement_Names = Attachement_Names + suspected_attachement_name + " ";
                            Current_Line_contains_filename = true;
                        }

                    }

                
                }
                // Outside any part header, a line containing any collected boundary as a substring
                // reopens a part header. mime_current_keyword is cleared so that the following
                // lines need their own tags, and mime_warning is cleared.
                if (mimeheader == false)
                {
                    // look for new mime headers in the middle of the message body:
                    foreach (string mime_suspect in mime_boundaries)
                    {
                        if (workstr.IndexOf(mime_suspect) > -1)
                        {
                            mimeheader = true;
                            mime_current_keyword = "";
                            mime_warning = false;
                        }
                    }

                }

            }
		}
        /// <summary>
        /// Replaces each backslash with '/', so values cannot add extra backslashes to TO_Headers.
        /// </summary>
        private string no_backslashes(string instr)
        {
            return instr.Replace('\\', '/');
        }
        private string parse_received_for(string parsestr)
        {
            string outstr = "";
            string workstr = parsestr;
            bool capture_mode = false;
            while (workstr.Length > 0)
            {
                string current_rec_line_component = "";
                // collect up to the next delimiter: space, tab,
                // parentheses () and [] and colon :
                while (
                    (workstr.Length > 0)
                    && (workstr.Substring(0, 1) != " ")
                    && (workstr.Substring(0, 1) != "\t")
                    && (workstr.Substring(0, 1) != "(")
                    && (workstr.Substring(0, 1) != ")")
                    && (workstr.Substring(0, 1) != "[")
                    && (workstr.Substring(0, 1) != "]")
                    && (workstr.Substring(0, 1) != ":")
                    )
                {
                    // Each pass of the outer loop removes at least one character, either here or
                    // in the delimiter skip, so the loop ends.
                    current_rec_line_component = current_rec_line_component + workstr.Substring(0, 1);
                    workstr = workstr.Substring(1);
                }
                if (current_rec_line_component == "for")
                {
                    // incoming SMTP relay; only the recipient is interesting...
                    capture_mode = true;
                }
                if (current_rec_line_component == "envelope-sender")
                {
                    capture_mode = false; // ignore all further addresses!
                }
                if (current_rec_line_component == "envelope-from")
                {
                    capture_mode = false; // ignore all further addresses!
                }
                if (current_rec_line_component == "sender")
                {
                    capture_mode = false; // ignore all further addresses!
                }
                if (current_rec_line_component == "smtp-auth")
                {
                    capture_mode = false; // ignore all further addresses!
                }
                if (current_rec_line_component == "env-from")
                {
                    capture_mode = false; // ignore all further addresses!
                }


                string adrs_in_component = Seldenix.Email_Utilities.ExtractMultipleAddressesfromEmailString(current_rec_line_component).Trim();

                if ((adrs_in_component != "") && (capture_mode == true))
                {
                    outstr = outstr + adrs_in_component + " ";
                }

                while ((workstr.Length > 0) && ((workstr.Substring(0, 1) == " ")
                || (workstr.Substring(0, 1) == "\t")
                || (workstr.Substring(0, 1) == "(")
                || (workstr.Substring(0, 1) == ")")
                || (workstr.Substring(0, 1) == "[")
                || (workstr.Substring(0, 1) == "]")
                || (workstr.Substring(0, 1) == ":")
                ))
                {
                    // skip delimiters
                    workstr = workstr.Substring(1);
                }

            }
            return outstr;
        }
    }
}
