/*
 * Feeds whole messages and single header lines to Email_Header_Parser and checks the collected
 * recipients, sender, subject, message id, attachment names and MIME flags. The sample message
 * mixes folded header lines, a line that looks like a header but sits in the body, and a multipart
 * boundary. The tests thereby show which text the parser takes and which it leaves out.
 */
using Xunit;

namespace AddressView
{
    public class Email_Header_Parser_Tests
    {
        /// <summary>
        /// The "To:" after the blank line belongs to the body and must not be collected, and the
        /// boundary is given on a folded continuation line.
        /// </summary>
        const string Message =
            "Received: from mx.example.com by mail.example.org\r\n" +
            "\tfor <rcpt@example.org>; Mon, 1 Jan 2024\r\n" +
            "From: Ann <ann@example.com>\r\n" +
            "To: bob@example.org\r\n" +
            "Cc: carl@example.net\r\n" +
            "Subject: Report=5fQ1\r\n" +
            "Message-ID: <1@example.com>\r\n" +
            "Content-Type: multipart/mixed;\r\n" +
            " boundary=\"----=_Part_1\"\r\n" +
            "\r\n" +
            "To: body@example.org\r\n" +
            "------=_Part_1\r\n" +
            "Content-Type: application/pdf; name=\"report.pdf\"\r\n" +
            "\r\n" +
            "JVBERi0=\r\n" +
            "------=_Part_1--\r\n";

        [Fact]
        public void Parse_Multiline_collects_recipients_sender_subject_and_attachments()
        {
            Email_Header_Parser parser = new Email_Header_Parser();
            parser.Parse_Multiline(Message);

            // The expected order is the address from the folded Received line, then To, then Cc.
            // The From address and the body's To line are absent.
            Assert.Equal(new[] { "rcpt@example.org", "bob@example.org", "carl@example.net" },
                Seldenix.Email_Utilities.Parse_Mailaddresses(parser.TO_Headers).ToArray());
            Assert.DoesNotContain("Part_1", parser.TO_Headers);
            Assert.Equal("bob@example.org", parser.TO_Header_only.Trim());
            // FROM_Headers holds the bare address, while FROM_Headers_full keeps the display name.
            Assert.Equal("ann@example.com", parser.FROM_Headers);
            Assert.Equal("Ann <ann@example.com>", parser.FROM_Headers_full.Trim());
            // The quoted-printable =5f escape decodes to an underscore.
            Assert.Equal("Report_Q1", parser.Subject.Trim());
            Assert.Equal("<1@example.com>", parser.Message_ID.Trim());
            Assert.Equal("report.pdf", parser.Attachement_Names.Trim());
            Assert.True(parser.is_multipart_mime_message);
            Assert.False(parser.mime_warning);
        }

        [Fact]
        public void Mime_warning_is_cleared_only_by_a_known_boundary()
        {
            Email_Header_Parser parser = new Email_Header_Parser();
            // A declared boundary that never appears in the body leaves the warning set.
            parser.Parse_Multiline("From: a@example.com\r\nContent-Type: multipart/mixed; boundary=\"xyz123\"\r\n\r\nno parts here\r\n");
            Assert.True(parser.mime_warning);

            parser = new Email_Header_Parser();
            // An unquoted boundary followed by a "--abcd" line clears the warning.
            parser.Parse_Multiline("Content-Type: multipart/mixed; boundary=abcd\r\n\r\n--abcd\r\n");
            Assert.False(parser.mime_warning);

            parser = new Email_Header_Parser();
            parser.Parse_Multiline("Content-Type: multipart/mixed; boundary=\r\n \"xyz123\"\r\n\r\nno parts here\r\n");
            Assert.True(parser.mime_warning);
        }

        [Fact]
        public void Disabled_header_and_sender_fallback()
        {
            Email_Header_Parser parser = new Email_Header_Parser();
            // With this Enable_Header entry switched off and no From header, the sender falls back
            // to Return-Path rather than Reply-To, and only the To address is collected.
            parser.Enable_Header[22] = false;
            parser.Parse_Multiline("Return-Path: <bounce@example.com>\nReply-To: reply@example.com\nTo: bob@example.org\nCc: carl@example.net\n\nbody\n");
            Assert.Equal("bounce@example.com", parser.FROM_Headers);
            Assert.Equal(new[] { "bob@example.org" }, Seldenix.Email_Utilities.Parse_Mailaddresses(parser.TO_Headers).ToArray());
        }

        [Fact]
        public void Parse_Line_sets_the_flags_of_the_current_line()
        {
            Email_Header_Parser parser = new Email_Header_Parser();
            parser.Parse_Line("Disposition-Notification-To: ann@example.com\r\n");
            Assert.True(parser.Current_Line_contains_Read_Receipt_Request);
            parser.Parse_Line("Sensitivity: Private\r\n");
            Assert.True(parser.Current_Line_contains_Sensitivity);
            // Each call resets the flags, so the previous line's flag is false again.
            Assert.False(parser.Current_Line_contains_Read_Receipt_Request);
            // The header and its folded continuation are passed in one call.
            parser.Parse_Line("References: <1@x.com>\r\n <2@x.com>\r\n");
            Assert.True(parser.Current_Line_contains_too_many_references);
            parser.Parse_Line("From: ann@example.com\r\n");
            Assert.True(parser.Current_Line_contains_FROM_Header);
            parser.Parse_Line("Content-Disposition: attachment; filename=\"a.txt\"\r\n");
            Assert.True(parser.Current_Line_contains_filename);
            Assert.Equal("a.txt", parser.Attachement_Names.Trim());
        }
    }
}
