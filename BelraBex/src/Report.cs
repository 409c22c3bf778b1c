/*
 * Describes a report as plain data and provides a builder for its parts. ReportBuilder creates
 * sections, columns, rows and cells with every style value filled in, and a Report collects
 * sections directly and, separately, named pages that each hold their own section list. Column and
 * cell styles carry alignment as the text "left", "center" or "right" rather than the enum, and
 * colours default to empty strings. Rows can nest through SubRows, and rows and cells can point at
 * an entity through a tag and an EntityTypeEnum, with -1 and None meaning no link. Adding a page
 * does not add its sections to Sections.
 */
using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// Report model built from sections, rows and cells; dates are held as preformatted text.
    /// </summary>
    public class Report
    {
        #region Properties
        public string DateGenerated { get; set; }
        public string Header { get; set; }
        public List<string> Description { get; set; }
        public List<Section> Sections { get; set; }
        public string StartDate { get; set; }
        public List<Page> Pages { get; set; }
        public string EndDate { get; set; }
        #endregion Properties

        /// <summary>
        /// Sections starts as an empty list, while Pages stays null until AddPage is first called;
        /// a null description gives an empty list.
        /// </summary>
        public Report(string pHeader, List<string> pDescription, DateTime pStartDate, DateTime pEndDate)
        {
            Header = pHeader;
            // The description items are copied into a new list, so later changes to the caller's
            // list do not affect the report.
            Description = new List<string>();
            if (pDescription != null)
            {
                foreach (string lDesc in pDescription)
                {
                    Description.Add(lDesc);
                }
            }

            // Formatted day-first with a 24-hour clock using the current culture's separators, for
            // example 05/03/2024 14:07:09.
            DateGenerated = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            Sections = new List<Section>();
            // Only the date part is kept, so 5 March 2024 at 14:07 becomes 05/03/2024 and the time
            // is dropped.
            StartDate = pStartDate.ToString("dd/MM/yyyy");
            EndDate = pEndDate.ToString("dd/MM/yyyy");
        }

        public void AddSection(Section pSection)
        {
            // Sections has a public setter, so it may have been set to null after construction; it
            // is recreated here rather than failing.
            if (Sections == null)
            {
                Sections = new List<Section>();
            }
            // Because Section is a struct, a copy is stored, but its Columns and Rows lists are
            // the same objects, so rows added to the caller's section afterwards still appear in
            // the report.
            Sections.Add(pSection);
        }

        /// <summary>
        /// Convenience overload that wraps a single section in a one-item list.
        /// </summary>
        internal void AddPage(string pName, Section pSection)
        {
            AddPage(pName, new List<Section>() { pSection });
        }

        /// <summary>
        /// Pages starts out null and is created on first use, so readers must allow for a report
        /// with no pages.
        /// </summary>
        internal void AddPage(string pName, List<Section> pSections)
        {
            if (Pages == null)
            {
                Pages = new List<Page>();
            }

            // A null or empty name falls back to "Page"; the sections list is stored as given, not
            // copied, and a null list is accepted.
            Page lPage = new Page() 
            { 
                Name = (String.IsNullOrEmpty(pName) ? "Page" : pName), 
                Sections = pSections
            };
            Pages.Add(lPage);
        }
        #region embedded classes

        /// <summary>
        /// These are structs, so editing a copy taken from a list does not change the stored item;
        /// the lists inside them are still shared references.
        /// </summary>
        public struct Page
        {
            public string Name { get; set; }
            public List<Section> Sections { get; set; }
        }

        /// <summary>
        /// ReportBuilder.NewSection gives both lists as new empty lists, whereas a default Section
        /// has both lists null.
        /// </summary>
        public struct Section
        {
            public List<Column> Columns { get; set; }
            public List<Row> Rows { get; set; }
        }

        public struct Cell
        {
            public int Tag;
            public EntityTypeEnum EntityEnum;
            public CellStyle Style;
            public string Text;
        }

        public struct CellStyle
        {
            public bool Bold;
            public string Alignment;
            public int FontSize;
            public bool Underline;
            public string FontColor;
            public string BackColor;
        }

        public struct ColStyle
        {
            public bool Bold;
            public string Alignment;
            public int FontSize;
            public bool Underline;
            public string FontColor;
            public string BackColor;
            public int Width;
            public int Height;
        }

        public struct Column
        {
            public string Text;
            public ColStyle Style;
        }

        /// <summary>
        /// Every extra name here equals None, so all of them compare equal to it; when such a value
        /// is turned into text, which of the same-valued names comes back is not defined, so
        /// compare by value, not by name.
        /// </summary>
        public enum EntityTypeEnum
        {
            /// <summary>
            /// None is -1 to match the -1 used for "no tag" on rows and cells.
            /// </summary>
            None = -1,
            Reservation = 0,
            Account = 1,
            Contact = 2,
            // The other spellings of "no entity" that the reports use.
            none = None, NONE = None, Unknown = None, unknown = None, NotAssigned = None, NotApplicable = None,
            AuditLog = None, Other = None, Text = None, EntityTypeEnum_None = None, Default = None
        }

        public struct Row
        {
            public int Tag;
            public EntityTypeEnum EntityEnum;
            public RowStyle Style;
            public List<Cell> Cells;
            /// <summary>
            /// A struct can hold a list of its own type because the list is a reference; this is
            /// how rows nest.
            /// </summary>
            public List<Row> SubRows;
        }

        public struct RowStyle
        {
            public bool Bold;
            public int FontSize;
            public bool Underline;
            public string FontColor;
            public string BackColor;
            public int Height;
        }


        #endregion embedded classes
    }

    /// <summary>
    /// The builder holds no state, so one instance can build parts for any number of reports.
    /// </summary>
    public class ReportBuilder
    {
        public enum HorizontalAlignment
        {
            left = 0,
            center = 1,
            right = 2,
            // The other spellings that the reports use; a column or cell stores "left", "center" or "right".
            Left = left, LeftAlign = left, taLeft = left, Default = left,
            Center = center, CENTER = center,
            Right = right, RIGHT = right, HorizontalAlignment_Right = right
        }

        private static string alignmentText(HorizontalAlignment pAlignment)
        {
            // The alias names share values with left, center and right, so
            // HorizontalAlignment.CENTER gives "center"; any value outside 0 to 2, such as a cast
            // 7, falls through to "left".
            return pAlignment == HorizontalAlignment.right ? "right" : pAlignment == HorizontalAlignment.center ? "center" : "left";
        }

        public Report.Section NewSection()
        {
            return new Report.Section()
            {
                Columns = new List<Report.Column>(),
                Rows = new List<Report.Row>()
            };
        }

        /// <summary>
        /// Columns default to bold, unlike rows and cells; null colours become empty strings, and
        /// zero sizes are passed through unchanged.
        /// </summary>
        public Report.Column NewColumn(string pText, bool pBold = true, bool pUnderline = false, string pFontColor = "", string pBackColor = "", int pFontSize = 0, int pHeight = 0, int pWidth = 0, HorizontalAlignment pAlignment = HorizontalAlignment.left)
        {
            return new Report.Column() 
            { 
                Text = pText,
                Style = new Report.ColStyle
                {
                    Bold = pBold,
                    Underline = pUnderline,
                    Alignment = alignmentText(pAlignment),
                    FontColor = pFontColor ?? "",
                    BackColor = pBackColor ?? "",
                    FontSize = pFontSize,
                    Height = pHeight,
                    Width = pWidth
                }
            };
        }

        public Report.Column NewColumn(string pText, HorizontalAlignment pAlignment)
        {
            // Keeps the full overload's defaults, so these columns are bold, not underlined, with
            // no colours or sizes.
            return NewColumn(pText, true, false, "", "", 0, 0, 0, pAlignment);
        }

        public Report.Column NewColumn(string pText, bool pBold, bool pUnderline, HorizontalAlignment pAlignment)
        {
            return NewColumn(pText, pBold, pUnderline, "", "", 0, 0, 0, pAlignment);
        }

        /// <summary>
        /// A row without an entity; a subtotal row is bold.
        /// </summary>
        public Report.Row NewRow(bool isSubTotal)
        {
            // isSubTotal becomes the row's bold flag; no tag or entity is set.
            return NewRow(-1, Report.EntityTypeEnum.None, isSubTotal);
        }

        public Report.Row NewRow(int pTag = -1, Report.EntityTypeEnum pEntityEnum = Report.EntityTypeEnum.None, bool pBold = false, bool pUnderline = false, string pFontColor = "", string pBackColor = "", int pFontSize = 0, int pHeight = 0)
        {
            // A link is kept only when both a positive tag and a real entity are given: NewRow(5,
            // Account) keeps tag 5 and Account, while NewRow(0, Account) and NewRow(5, None) both
            // give tag -1 and None, so a tag of 0 counts as no link.
            return new Report.Row 
            { 
                Tag = (pTag > 0 && pEntityEnum != Report.EntityTypeEnum.None) ? pTag : -1,
                EntityEnum = pTag > 0 ? pEntityEnum : Report.EntityTypeEnum.None,
                Style = new Report.RowStyle
                {
                    Bold = pBold,
                    Underline = pUnderline,
                    FontColor = pFontColor ?? "",
                    BackColor = pBackColor ?? "",
                    FontSize = pFontSize,
                    Height = pHeight
                },
                Cells = new List<Report.Cell>(),
                SubRows = new List<Report.Row>()
            };
        }

        public Report.Cell NewCell()
        {
            // Resolves to the full overload, giving an empty left-aligned, non-bold cell with tag
            // -1 and no entity.
            return NewCell("");
        }

        public Report.Cell NewCell(string pText, HorizontalAlignment pAlignment)
        {
            return NewCell(pText, -1, Report.EntityTypeEnum.None, false, false, "", "", 0, pAlignment);
        }

        public Report.Cell NewCell(string pText, int pTag = -1, Report.EntityTypeEnum pEntityEnum = Report.EntityTypeEnum.None, bool pBold = false, bool pUnderline = false, string pFontColor = "", string pBackColor = "", int pFontSize = 0, HorizontalAlignment pAlignment = HorizontalAlignment.left)
        {
            // Unlike NewRow, the tag and entity are stored exactly as passed, so NewCell("x", 0,
            // Account) keeps tag 0 with Account and NewCell("x", 5) keeps tag 5 with None.
            return new Report.Cell 
            { 
                Text = pText,
                Tag = pTag,
                EntityEnum = pEntityEnum,
                Style = new Report.CellStyle
                {
                    Bold = pBold,
                    Underline = pUnderline,
                    Alignment = alignmentText(pAlignment),
                    FontColor = pFontColor ?? "",
                    BackColor = pBackColor ?? "",
                    FontSize = pFontSize
                }
            };
        }
    }

}
