/*
 * Adds each further command-line argument that passes the address check to the stored own-address
 * list, skipping ones already listed, then saves the settings and prints the list. It then parses
 * the header of the message file named by the first argument. It prints the sender, subject,
 * message id, attachment names, MIME warning flag and the recipients with duplicates removed.
 * Settings are saved before the message is read, so added addresses persist even when reading the
 * file throws.
 */
using System;
using System.IO;

namespace AddressView
{
    class Program
    {
        // Example <message file> [own address ...]
        static int Main(String[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example <message file> [own address ...]");
                return 1;
            }

            cAVSettings settings = new cAVSettings();
            settings.LoadSettings(false);
            // Index 0 is the message file, so addresses start at 1.
            for (int i = 1; i < args.Length; i++)
            {
                if (!Seldenix.Email_Utilities.IsValidEmail(args[i]))
                {
                    Console.WriteLine("refused, not an address: " + args[i]);
                }
                else if (!settings.Own_Emailaddresses.Contains(args[i]))
                {
                    settings.Own_Emailaddresses.Add(args[i]);
                }
            }
            settings.SaveSettings();
            Console.WriteLine("Own addresses: " + Seldenix.Email_Utilities.ExtractMultipleAddressesfromList(settings.Own_Emailaddresses));

            Email_Header_Parser parser = new Email_Header_Parser();
            parser.Parse_Multiline(File.ReadAllText(args[0]));
            Console.WriteLine("From: " + parser.FROM_Headers);
            Console.WriteLine("Subject: " + parser.Subject);
            Console.WriteLine("Message-ID: " + parser.Message_ID);
            Console.WriteLine("Attachments: " + parser.Attachement_Names);
            Console.WriteLine("MIME warning: " + parser.mime_warning);
            // TO_Headers can hold addresses from several headers, so the list is parsed first and
            // then deduplicated to give one entry per address.
            System.Collections.ArrayList recipients = Seldenix.Email_Utilities.Make_Emails_Unique_in_a_list(
                Seldenix.Email_Utilities.Parse_Mailaddresses(parser.TO_Headers));
            Console.WriteLine("Recipients: " + Seldenix.Email_Utilities.ExtractMultipleAddressesfromList(recipients));
            return 0;
        }
    }
}
