/*
 * Turns HTML-like text into tags. Parse is called repeatedly at the current position, and when it
 * meets '<' followed by a letter, '!' or '/', ParseTag reads the tag name and attributes into the
 * inherited state (m_tag and the attribute list). GetTag and BuildTag read that state back, so
 * they always describe the most recently parsed tag.
 */
using BaseClasses;
using Attribute = BaseClasses.Attribute;
using SBase;
using System;
using System.Collections.Generic;

namespace BelraBex {
    public class ParseHTML : Parse {
        /// <summary>
        /// Builds a new list holding the tag name and a Clone of each attribute, so the caller does
        /// not hold the parser's own list, which the next ParseTag clears.
        /// </summary>
        public AttributeList GetTag() {
            AttributeList list = new AttributeList();
            list.Name = m_tag;
            foreach (Attribute a in List) {
                list.Add((Attribute)a.Clone());
            }
            return list;
        }

        /// <summary>
        /// Stops when the indexer returns null, so it relies on this[idx] giving null past the last
        /// attribute. A non-zero Delim wraps the value, or the bare name when Value is null; Name
        /// href, Value a.htm and Delim '"' with m_tag A give &lt;A href="a.htm"&gt;.
        /// </summary>
        public string BuildTag() {
            String r;
            int idx;

            r = "<";
            r += m_tag;
            for (idx = 0; this[idx] != null; ++idx) {
                r += " ";
                if (this[idx].Value == null) {
                    if (this[idx].Delim != 0) {
                        r += this[idx].Delim.ToString();
                    }
                    r += this[idx].Name;
                    if (this[idx].Delim != 0) {
                        r += this[idx].Delim.ToString();
                    }
                }
                else {
                    r += this[idx].Name;
                    if (this[idx].Value != null) {
                        r += "=";
                        if (this[idx].Delim != 0) {
                            r += this[idx].Delim.ToString();
                        }
                        r += this[idx].Value;
                        if (this[idx].Delim != 0) {
                            r += this[idx].Delim.ToString();
                        }
                    }
                }
            }
            r += ">";
            return r;
        }

        protected void ParseTag() {
            m_tag = "";
            // Clearing first means attributes of an earlier tag never mix with this one.
            Clear();

            // Comment
            if (GetCurrentChar() == '!' && GetCurrentChar(1) == '-' && GetCurrentChar(2) == '-') {
                while (!Eof()) {
                    if (GetCurrentChar() == '-' && GetCurrentChar(1) == '-' && GetCurrentChar(2) == '>') {
                        break;
                    }
                    if (GetCurrentChar() != '\r') {
                        m_tag += GetCurrentChar().ToString();
                    }
                    Advance();
                }
                m_tag += "--";
                Advance();
                Advance();
                Advance();
                ParseDelim = '\0';
                return;
            }

            // Get up to whitespace
            while (!Eof() && !IsWhiteSpace(GetCurrentChar()) && GetCurrentChar() != '>') {
                m_tag += GetCurrentChar().ToString();
                Advance();
            }

            EatWhiteSpace();

            // Parse the attributes
            while (!Eof() && GetCurrentChar() != '>') {
                // Per-attribute state is reset so a value or delimiter from the previous attribute
                // cannot carry over.
                ParseName = "";
                ParseValue = "";
                ParseDelim = '\0';
                ParseAttributeName();
                // A name directly followed by '>' is a valueless attribute; it is stored and no
                // value is read.
                if (GetCurrentChar() == '>') {
                    AddAttribute();
                    break;
                }
                ParseAttributeValue();
                AddAttribute();
            }
            Advance();
        }

        /// <summary>
        /// Returns '\0' when a tag was parsed, otherwise whatever AdvanceCurrentChar returns.
        /// Upper-casing lets one A–Z test accept lower-case tag names.
        /// </summary>
        public char Parse() {
            if (GetCurrentChar() == '<') {
                Advance();
                char c = char.ToUpper(GetCurrentChar());
                if ((c >= 'A' && c <= 'Z') || (c == '!') || (c == '/')) {
                    ParseTag();
                    return '\0';
                }
                return AdvanceCurrentChar();
            }
            return AdvanceCurrentChar();
        }

    }
}
