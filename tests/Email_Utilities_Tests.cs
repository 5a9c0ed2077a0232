/*
 * Checks the address helpers. They find all addresses in free text and extract the first address,
 * display name or domain. They also deduplicate lists, validate addresses, domains and single
 * characters, and take the server reply out of session logs.
 */
using System.Collections;
using Seldenix;
using Xunit;

namespace AddressView
{
    public class Email_Utilities_Tests
    {
        [Fact]
        public void Finds_checks_and_splits_addresses()
        {
            // Mixes a quoted display name, angle brackets, comma, semicolon and space separators,
            // and a malformed "a@@b.com" that must be skipped.
            string text = "\"Ann Example\" <Ann@Example.com>, bob@example.org; <a@@b.com> x@mail.example.com";
            // Results come lower-cased and in text order.
            Assert.Equal(new[] { "ann@example.com", "bob@example.org", "x@mail.example.com" }, Email_Utilities.Parse_Mailaddresses(text).ToArray());
            Assert.Equal("ann@example.com", Email_Utilities.ExtractAddressfromEmailString(text));
            // Each address is followed by a space, the last one too.
            Assert.Equal("ann@example.com bob@example.org x@mail.example.com ", Email_Utilities.ExtractMultipleAddressesfromEmailString(text));
            Assert.Equal("Ann Example", Email_Utilities.ExtractDisplaynamefromEmailString(text));
            Assert.Equal("", Email_Utilities.ExtractAddressfromEmailString("no address"));

            // Duplicates are matched ignoring case, and the first one is kept, lower-cased.
            Assert.Equal(new[] { "ann@example.com", "bob@example.org" },
                Email_Utilities.Make_Emails_Unique_in_a_list(new ArrayList { "Ann@example.com", "bob@example.org", "ann@EXAMPLE.com" }).ToArray());
            Assert.Equal("a b ", Email_Utilities.ExtractMultipleAddressesfromList(new ArrayList { "a", "b" }));

            string full, local, domain;
            Assert.True(Email_Utilities.Parse_Mailaddress("<X@Mail.Example.com>", out full, out local, out domain));
            Assert.Equal(new[] { "x@mail.example.com", "x", "mail.example.com" }, new[] { full, local, domain });
            Assert.Equal("b.com", Email_Utilities.ExtractDomain("a@b.com"));
            Assert.True(Email_Utilities.IsValidEmail("ann.lee@example.com"));
            Assert.True(Email_Utilities.is_a_domain("example.com"));
            // '+' passes by default but is refused when the second argument is true.
            Assert.True(Email_Utilities.char_ok_in_mailaddress('+'));
        }

        [Fact]
        public void Refuses_malformed_addresses_and_domains()
        {
            string full, local, domain;
            Assert.Empty(Email_Utilities.Parse_Mailaddresses("a@@b.com"));
            Assert.False(Email_Utilities.Parse_Mailaddress("a@@b.com", out full, out local, out domain));
            // On failure the domain output is set to the empty string.
            Assert.Equal("", domain);
            Assert.Equal("", Email_Utilities.ExtractDomain("a@@b.com"));
            // Refused in turn are a local part ending in a dot, one starting with a hyphen, an
            // underscore in the domain, a domain without a dot and one starting with a hyphen.
            Assert.Empty(Email_Utilities.Parse_Mailaddresses("a.@b.com -a@b.com a@_b.com a@b a@-b.com"));
            Assert.False(Email_Utilities.IsValidEmail("ann@"));
            Assert.False(Email_Utilities.IsValidEmail(null));
            Assert.False(Email_Utilities.is_a_domain("a@b.com"));
            Assert.False(Email_Utilities.is_a_domain("-b.com"));
            Assert.False(Email_Utilities.char_ok_in_mailaddress('+', true));
            Assert.False(Email_Utilities.char_ok_in_mailaddress('<'));
        }

        [Fact]
        public void Extracts_the_last_server_response_of_a_session_log()
        {
            // The last non-blank line is returned, and a log of only whitespace yields the given
            // default.
            Assert.Equal("250 OK", Email_Utilities.Chilkat_extract_Serverresponse_from_SMTP_Sessionlog("220 mx ready\r\nMAIL FROM:<a@b.com>\r\n250 OK\r\n", "none"));
            Assert.Equal("none", Email_Utilities.Chilkat_extract_Serverresponse_from_SMTP_Sessionlog(" \r\n", "none"));
            // The leading '<' of the last line is dropped.
            Assert.Equal("+OK 2 messages", Email_Utilities.Chilkat_extract_Serverresponse_from_POP3_Sessionlog("+OK ready\r\nSTAT\r\n<+OK 2 messages\r\n"));
        }
    }
}
