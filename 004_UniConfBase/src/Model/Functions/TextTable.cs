using System;
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Model.Functions
{
    /// <summary>
    /// Represents a function that allows decoding a numeric signal value to based on a text table.
    /// </summary>
    [Serializable]
    public class TextTable
    {
        #region Fields

        private IList<TextTableItem> items;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the contents of the table rows.
        /// </summary>
        public IList<TextTableItem> Items
        {
            get
            {
                // The list is created on first access, so Items never returns null, even when the
                // field was never set.
                if (items == null) items = new List<TextTableItem>();
                return items;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Query the decoded text corresponding to a numeric signal value
        /// </summary>
        /// <param name="val">Signal value</param>
        /// <returns>Decoded text</returns>
        public string QueryText(double val)
        {
            foreach (var item in Items)
            {
                // Both borders count as part of a range. Rows are not checked for overlap, so the
                // first matching row wins: with rows [0,1] and [1,2], a value of 1 gives the first
                // row's text. A row with LwrBnd above UprBnd never matches.
                if (val >= item.LwrBnd && val <= item.UprBnd)
                {
                    return item.Text;
                }
            }

            // A value outside every row gives an empty string rather than null.
            return string.Empty;
        }

        #endregion

        #region Sub-types

        /// <summary>
        /// Class holding one row in the text table.
        /// </summary>
        [Serializable]
        public class TextTableItem
        {
            /// <summary>
            /// Lower bound of value range.
            /// </summary>
            public double LwrBnd { get; set; }

            /// <summary>
            /// Upper bound of value range.
            /// </summary>
            public double UprBnd { get; set; }

            /// <summary>
            /// Text corresponding to value range.
            /// </summary>
            public string Text { get; set; } = string.Empty;
        }

        #endregion
    }
}
