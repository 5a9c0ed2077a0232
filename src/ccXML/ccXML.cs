/*
 * A small XML-like reader and writer for a tree of ccXML_Element nodes, used as a sectioned
 * key-value profile. Values live at profile / section name="S" / entry name="E", where the
 * attribute text is simply part of the element name. Reading skips declaration tags and then lets
 * the root element recursively collect text and child tags until each closing tag. Writing prints
 * the tree with two extra spaces per level and HTML-encodes leaf values. Getters return the
 * caller's default when any path level is missing or parsing fails; setters create missing levels.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace ccXML
{
    public class ccXML_File
    {
        /// <summary>
        /// After a read, Name holds the whole text of the first tag that is not a declaration.
        /// </summary>
        public ccXML_Element RootElement;

        //Inits the RootElement
        public ccXML_File()
        {
            RootElement = new ccXML_Element();
        }

        //Inits the RootElement and tries to read an XML element from specified file
        public ccXML_File(String import_from_filename)
        {
            RootElement = new ccXML_Element();
            Read_from_file(import_from_filename);
        }

        // Reads an XML file from specified filename.

        public Boolean Read_from_file(String filename)
        {
            if (!File.Exists(filename))
                return false;

            using (StreamReader sr = new StreamReader(filename))
            {
                return Read_from_TextReader(sr);
            }
        }

        public Boolean Read_from_string(String instr)
        {
            StringReader sr = new StringReader(instr);
            return Read_from_TextReader(sr);
        }

        /// <summary>
        /// Characters outside tags are ignored while skipping. Each &lt;...&gt; is collected, tags
        /// starting with ?xml are skipped, and the first other tag becomes the root's name.
        /// </summary>
        Boolean Read_from_TextReader(TextReader infile)
        {
            int     hlp;
            String  hlpstr;
            //Skipping the xml declaration
            while (true)
            {
                hlp = infile.Read();
                if (hlp < 0)
                    return (false);

                char actchar = (char)hlp;

                if (actchar == '<')
                {
                    hlpstr = "";
                    do
                    {
                        hlp = infile.Read();
                        if (hlp < 0)
                            return (false);

                        actchar = (char)hlp;

                        if (actchar != '>')
                        {
                            hlpstr = hlpstr + actchar;
                        }
                    } while (actchar != '>');

                    hlpstr = hlpstr.Trim();
                    if (!hlpstr.StartsWith("?xml"))
                        break;
                }
            }

            RootElement.Name = hlpstr;
            return (RootElement.Read_from_file(infile));
        }

        void Write_to_TextWriter(TextWriter outfile)
        {
            // The writer is closed here. For Convert_to_string this closes only the StringWriter;
            // its StringBuilder can still be read afterwards.
            outfile.WriteLine("<?xml version = \"1.0\" encoding = \"UTF-8\" standalone = \"yes\" ?>");
            RootElement.Write_to_file(outfile, 0);
            outfile.Close();
        }

        public void Write_to_file(String filename)
        {
            using (StreamWriter sw = new StreamWriter(filename))
            {
                Write_to_TextWriter(sw);
            }
        }

        public String Convert_to_string()
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            Write_to_TextWriter(sw);
            return sb.ToString();
        }

        /// <summary>
        /// Returns null as soon as any level is missing. Names match case-insensitively but must
        /// otherwise match exactly, including the quotes and the single space in section name="X".
        /// </summary>
        private ccXML_Element ccGetProfileValue(string section, string entry)
        {
            ccXML_Element find_profile;
            // This works both on a freshly built file and on one read from disk. A built root has
            // an empty name and a child named profile. A read root is itself named profile, and
            // find_subelement returns an element whose own name matches.
            find_profile = RootElement.find_subelement("profile");
            if (find_profile == null)
                return (null);

            ccXML_Element find_section;
            find_section = find_profile.find_subelement("section name=\"" + section + "\"");
            if (find_section == null)
                return (null);

            ccXML_Element find_entry;
            find_entry = find_section.find_subelement("entry name=\"" + entry + "\"");

            return (find_entry);
        }

        public String ccGetProfileString(String section, String entry, String defaultvalue)
        {
            ccXML_Element find_entry;
            find_entry = ccGetProfileValue(section, entry);

            if (find_entry == null)
                return (defaultvalue);

            return (find_entry.tostring());
        }

        public int ccGetProfileInt(String section, String entry, int defaultvalue)
        {
            ccXML_Element find_entry;
            find_entry = ccGetProfileValue(section, entry);

            int result;
            // Non-numeric text falls back to the default instead of throwing.
            if (find_entry == null || !int.TryParse(find_entry.tostring(), out result))
                return (defaultvalue);

            return (result);
        }

        public long ccGetProfileLong(String section, String entry, long defaultvalue)
        {
            ccXML_Element find_entry;
            find_entry = ccGetProfileValue(section, entry);

            long result;
            if (find_entry == null || !long.TryParse(find_entry.tostring(), out result))
                return (defaultvalue);

            return (result);
        }

        public bool ccGetProfileBool(String section, String entry, bool defaultvalue)
        {
            ccXML_Element find_entry;
            find_entry = ccGetProfileValue(section, entry);

            if (find_entry == null)
                return (defaultvalue);

            // Any text other than false, in any case, reads as true, so an empty entry that is
            // present yields true.
            return (find_entry.tobool());
        }

        /// <summary>
        /// Creates each missing level and appends it at the end, so repeated sets on the same entry
        /// update one node instead of adding duplicates.
        /// </summary>
        private ccXML_Element ccMakeProfileValue(String section, String entry)
        {
            ccXML_Element find_profile;
            find_profile = RootElement.find_subelement("profile");
            if (find_profile == null)
            {
                find_profile = new ccXML_Element("profile");
                RootElement.Add(find_profile);
            }

            ccXML_Element find_section;
            find_section = find_profile.find_subelement("section name=\"" + section + "\"");
            if (find_section == null)
            {
                find_section = new ccXML_Element("section name=\"" + section + "\"");
                find_profile.Add(find_section);
            }

            ccXML_Element find_entry;
            find_entry = find_section.find_subelement("entry name=\"" + entry + "\"");
            if (find_entry == null)
            {
                find_entry = new ccXML_Element("entry name=\"" + entry + "\"");
                find_section.Add(find_entry);
            }
            return (find_entry);
        }

        public void ccSetProfileValue(String section, String entry, String stringvalue)
        {
            ccXML_Element make_entry;
            make_entry = ccMakeProfileValue(section, entry);
            make_entry.set_value(stringvalue);
        }

        public void ccSetProfileValue(String section, String entry, int intvalue)
        {
            ccXML_Element make_entry;
            make_entry = ccMakeProfileValue(section, entry);
            make_entry.set_value(intvalue);
        }

        public void ccSetProfileValue(String section, String entry, long longvalue)
        {
            ccXML_Element make_entry;
            make_entry = ccMakeProfileValue(section, entry);
            make_entry.set_value(longvalue);
        }

        public void ccSetProfileValue(String section, String entry, bool boolvalue)
        {
            ccXML_Element make_entry;
            make_entry = ccMakeProfileValue(section, entry);
            make_entry.set_value(boolvalue);
        }

        public void SetValue(String section, String entry, String stringvalue)
        {
            ccSetProfileValue(section, entry, stringvalue);
        }

        public void SetValue(String section, String entry, int intvalue)
        {
            ccSetProfileValue(section, entry, intvalue);
        }

        public void SetValue(String section, String entry, Boolean boolvalue)
        {
            ccSetProfileValue(section, entry, boolvalue);
        }

        public String GetValue(String section, String entry, String defaultval)
        {
            return (ccGetProfileString(section, entry, defaultval));
        }

        public int GetValue(String section, String entry, int defaultval)
        {
            return (ccGetProfileInt(section, entry, defaultval));
        }

        public Boolean GetValue(String section, String entry, Boolean defaultval)
        {
            return (ccGetProfileBool(section, entry, defaultval));
        }
    }

    //---------------------------------------------------------------------------------------------
    public class ccXML_Element
    {
        /// <summary>
        /// Holds the full tag text, such as entry name="ID"; closing tags use only the part before
        /// the first space.
        /// </summary>
        public String Name;
        /// <summary>
        /// Holds the decoded text that appeared immediately before this element's closing tag.
        /// </summary>
        private String Value;
        public System.Collections.Generic.List<ccXML_Element> sub_elements;

        //Create empty element
        public ccXML_Element()
        {
            Name = "";
            Value = "";
            sub_elements = new System.Collections.Generic.List<ccXML_Element>();
        }

        //Creates new element with specified name and value
        public ccXML_Element(String newName, String newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new System.Collections.Generic.List<ccXML_Element>();
        }

        //Creates new element with specified name and value
        public ccXML_Element(String newName, int newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new System.Collections.Generic.List<ccXML_Element>();
        }

        //Creates new element with specified name and value
        public ccXML_Element(String newName, long newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new System.Collections.Generic.List<ccXML_Element>();
        }

        //Creates new element with specified name and value
        public ccXML_Element(String newName, Boolean newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new System.Collections.Generic.List<ccXML_Element>();
        }

        //Creates new element with specified name
        public ccXML_Element(String newName)
        {
            Name = newName;
            Value = "";
            sub_elements = new System.Collections.Generic.List<ccXML_Element>();
        }

        /// <summary>
        /// The child list is new, but the children in it are the same objects as in from.
        /// </summary>
        public ccXML_Element(ccXML_Element from)
        {
            this.Name = from.Name;
            this.Value = from.Value;
            this.sub_elements = new System.Collections.Generic.List<ccXML_Element>(from.sub_elements);
        }

        public void CopyFrom(ccXML_Element from)
        {
            this.Name = from.Name;
            this.Value = from.Value;
            this.sub_elements = new System.Collections.Generic.List<ccXML_Element>(from.sub_elements);
        }

        //Gets an XMLElement in this element by name.
        public ccXML_Element this[string index]
        {
            get
            {
                return find_subelement(index);
            }
            set
            {
                find_subelement(index);
            }
        }

        //Finds sub element with specified name recursive
        public ccXML_Element find_subelement(string index)
        {
            string name = index;
            if (index.IndexOf('/') > -1)
            {
                name = index.Substring(0, index.IndexOf("/"));
                index = index.Substring(name.Length + 1);
            }
            else
            {
                index = "";
            }

            if (Name.ToLower() == name.ToLower())
            {
                if (index != "")
                {
                    return find_subelement(index);
                }
                return (this);
            }

            foreach (ccXML_Element x in sub_elements)
            {
                if (x.Name.ToLower() == name.ToLower())
                {
                    if (index != "")
                    {
                        return x.find_subelement(index);
                    }
                    return (x);
                }
            }

            return (null);
        }

        public void Add(ccXML_Element addthis)
        {
            sub_elements.Add(addthis);
        }

        /// <summary>
        /// An element with children writes an open tag, its children and a close tag, and an empty
        /// name writes the children only. A leaf writes one line with its HTML-encoded value.
        /// </summary>
        public void Write_to_file(TextWriter outfile, int indent)
        {
            String indentstr = "";
            int cnt;
            for (cnt = 0; cnt < indent; cnt++)
            {
                indentstr = indentstr + " ";
            }
            String new_entry;
            if (Name.IndexOf(" ") < 0)
            {
                new_entry = Name;
            }
            else
            {
                new_entry = Name.Substring(0, Name.IndexOf(" "));
            }
            if (sub_elements.Count > 0)
            {
                if (Name != "")
                {
                    outfile.WriteLine(indentstr + "<" + Name + ">");
                }

                foreach (ccXML_Element x in sub_elements)
                {
                    x.Write_to_file(outfile, indent + 2);
                }

                if (Name != "")
                {
                    outfile.WriteLine(indentstr + "</" + new_entry + ">");
                }
            }
            else
            {
                outfile.WriteLine(indentstr + "<" + Name + ">" + Globals.HtmlEncode(Value) + "</" + new_entry + ">");
            }
        }

        /// <summary>
        /// Each loop pass reads the text up to '&lt;' as Value, then the tag up to '&gt;'. Any tag
        /// other than this element's closing tag becomes a child, built from the full tag text and
        /// read recursively. Example: &lt;entry name="ID"&gt;abc&lt;/entry&gt; makes a child whose
        /// pass reads abc and then /entry, which ends it.
        /// </summary>
        public Boolean Read_from_file(TextReader infile)
        {
            int hlp;
            String read_new_entry = "";
            String new_entry = "";
            do
            {
                string holdbuffer = "";
                char actchar;
                do
                {
                    hlp = infile.Read();
                    if (hlp < 0)
                    {
                        return false;
                    }

                    actchar = (char)hlp;
                    if (actchar != '<')
                    {
                        holdbuffer = holdbuffer + actchar;
                    }
                }
                while (actchar != '<');

                holdbuffer.Replace("\r", "");
                holdbuffer.Replace("\n", "");
                // Trimming drops the line breaks and indentation between nested tags, so a
                // parent's Value ends as empty text.
                holdbuffer = holdbuffer.Trim();

                string read_this;
                read_this = "";
                do
                {
                    hlp = infile.Read();
                    if (hlp < 0)
                    {
                        return false;
                    }

                    actchar = (char)hlp;
                    if (actchar != '>')
                    {
                        read_this = read_this + actchar;
                    }
                }
                while (actchar != '>');

                read_this = read_this.Trim();

                Value = Globals.HtmlDecode(holdbuffer);

                if (read_this.IndexOf(" ") < 0)
                {
                    read_new_entry = read_this;
                }
                else
                {
                    read_new_entry = read_this.Substring(0, read_this.IndexOf(" "));
                }

                if (Name.IndexOf(" ") < 0)
                {
                    new_entry = Name;
                }
                else
                {
                    new_entry = Name.Substring(0, Name.IndexOf(" "));
                }

                // Only the first word of each name is compared, case-insensitively, so attributes
                // on the opening tag do not affect matching the closing tag.
                if (read_new_entry.ToLower() != "/" + new_entry.ToLower())
                {
                    ccXML_Element new_Element;
                    new_Element = new ccXML_Element(read_this);
                    if (!new_Element.Read_from_file(infile))
                    {
                        return false;
                    }
                    Add(new_Element);
                }
            }
            while (read_new_entry.ToLower() != "/" + new_entry.ToLower());

            return (true);
        }

        /// <summary>
        /// int.Parse throws on empty or non-numeric text, unlike ccGetProfileInt, which falls back
        /// to a default.
        /// </summary>
        public int toint()
        {
            return int.Parse(Value);
        }

        public long tolong()
        {
            return long.Parse(Value);
        }

        public bool tobool()
        {
            return (Value.ToLower() != "false");
        }

        public string tostring()
        {
            return Value;
        }

        public void copy_all_subelements(ref ccXML_Element to)
        {
            foreach (ccXML_Element x in sub_elements)
            {
                ccXML_Element new_elem;
                new_elem = new ccXML_Element(x);
                to.Add(new_elem);
            }
        }

        public void set_value(string newval)
        {
            Value = newval;
        }

        public void set_value(int newval)
        {
            Value = newval.ToString();
        }

        public void set_value(long newval)
        {
            Value = newval.ToString();
        }

        /// <summary>
        /// Writes True or False, which tobool reads back correctly because only the text false (in
        /// any case) is false.
        /// </summary>
        public void set_value(bool newval)
        {
            if (newval) Value = "True"; else Value = "False";
        }
    }

    /// <summary>
    /// Encoding values keeps characters such as &lt; and &amp; from being read as tags by the
    /// character-based parser.
    /// </summary>
    public class Globals
    {
        public static String HtmlEncode(String Value)
        {
            return (System.Net.WebUtility.HtmlEncode(Value));
        }

        public static String HtmlDecode(String elementstr)
        {
            return (System.Net.WebUtility.HtmlDecode(elementstr));
        }
    }
}
