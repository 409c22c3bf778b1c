namespace BaseClasses
{
    /// <summary>
    /// Character scanner over Source for HTML tags. It keeps the attributes of the tag being read
    /// (the inherited list), the tag name in m_tag, and the name, value and quote of the attribute
    /// being read in ParseName, ParseValue and ParseDelim.
    /// </summary>
    public class Parse : AttributeList
    {
        private string m_source = "";
        private int m_idx;
        private bool m_hasValue;
        protected string m_tag = "";

        public string ParseName { get; set; }
        public string ParseValue { get; set; }
        public char ParseDelim { get; set; }

        /// <summary>
        /// The text to scan. Setting it starts the scan again from its first character.
        /// </summary>
        public string Source
        {
            get { return m_source; }
            set
            {
                m_source = value ?? "";
                m_idx = 0;
            }
        }

        public bool Eof()
        {
            return m_idx >= m_source.Length;
        }

        /// <summary>
        /// The character pPeek places after the current one. Past the end of the source it reads
        /// as '>', so a tag still open at the end closes there.
        /// </summary>
        public char GetCurrentChar(int pPeek = 0)
        {
            return m_idx + pPeek < m_source.Length ? m_source[m_idx + pPeek] : '>';
        }

        public void Advance()
        {
            m_idx++;
        }

        /// <summary>
        /// Returns the current character and moves past it.
        /// </summary>
        public char AdvanceCurrentChar()
        {
            char c = GetCurrentChar();
            Advance();
            return c;
        }

        public static bool IsWhiteSpace(char pChar)
        {
            return pChar == ' ' || pChar == '\t' || pChar == '\r' || pChar == '\n' || pChar == '\f';
        }

        public void EatWhiteSpace()
        {
            while (!Eof() && IsWhiteSpace(GetCurrentChar()))
            {
                Advance();
            }
        }

        /// <summary>
        /// Reads an attribute name into ParseName, up to whitespace, '=' or '>'. A name that is
        /// quoted, as in a DOCTYPE, is read to its closing quote, which goes into ParseDelim.
        /// </summary>
        public void ParseAttributeName()
        {
            m_hasValue = false;
            EatWhiteSpace();
            if (GetCurrentChar() == '"' || GetCurrentChar() == '\'')
            {
                ParseDelim = AdvanceCurrentChar();
                while (!Eof() && GetCurrentChar() != ParseDelim)
                {
                    ParseName += AdvanceCurrentChar();
                }
                Advance();
            }
            else
            {
                while (!Eof() && !IsWhiteSpace(GetCurrentChar()) && GetCurrentChar() != '=' && GetCurrentChar() != '>')
                {
                    ParseName += AdvanceCurrentChar();
                }
            }
            EatWhiteSpace();
        }

        /// <summary>
        /// Reads "= value" into ParseValue, the value quoted with '"' or '\'' (the quote goes into
        /// ParseDelim) or unquoted up to whitespace or '>'. Without an '=' nothing is read and the
        /// attribute has no value.
        /// </summary>
        public void ParseAttributeValue()
        {
            if (GetCurrentChar() != '=')
            {
                return;
            }
            m_hasValue = true;
            Advance();
            EatWhiteSpace();
            if (GetCurrentChar() == '"' || GetCurrentChar() == '\'')
            {
                ParseDelim = AdvanceCurrentChar();
                while (!Eof() && GetCurrentChar() != ParseDelim)
                {
                    ParseValue += AdvanceCurrentChar();
                }
                Advance();
            }
            else
            {
                while (!Eof() && !IsWhiteSpace(GetCurrentChar()) && GetCurrentChar() != '>')
                {
                    ParseValue += AdvanceCurrentChar();
                }
            }
            EatWhiteSpace();
        }

        /// <summary>
        /// Adds the attribute just read. One read without an '=' gets a null Value.
        /// </summary>
        public void AddAttribute()
        {
            Add(new Attribute(ParseName, m_hasValue ? ParseValue : null, ParseDelim));
        }
    }
}
