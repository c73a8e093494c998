using System;
using System.Collections;
using System.Net;
using System.Windows.Forms;

namespace Brarivik.ServiceTool
{
    /// <summary>
    /// Compares two list view rows by the text of one column: numbers and IP addresses by value,
    /// everything else as text.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        private readonly CaseInsensitiveComparer _textComparer = new CaseInsensitiveComparer();

        /// <summary>
        /// Index of the column to sort by; a value past the last column sorts nothing.
        /// </summary>
        public int SortColumn { get; set; }

        public SortOrder Order { get; set; } = SortOrder.None;

        public int Compare(object x, object y)
        {
            var itemX = (ListViewItem)x;
            var itemY = (ListViewItem)y;
            if (Order == SortOrder.None || SortColumn >= itemX.SubItems.Count || SortColumn >= itemY.SubItems.Count)
            {
                return 0;
            }

            var textX = itemX.SubItems[SortColumn].Text;
            var textY = itemY.SubItems[SortColumn].Text;
            int result;
            if (long.TryParse(textX, out var numberX) && long.TryParse(textY, out var numberY))
            {
                result = numberX.CompareTo(numberY);
            }
            else if (TryGetIpValue(textX, out var ipX) && TryGetIpValue(textY, out var ipY))
            {
                result = ipX.CompareTo(ipY);
            }
            else
            {
                result = _textComparer.Compare(textX, textY);
            }

            return Order == SortOrder.Ascending ? result : -result;
        }

        private static bool TryGetIpValue(string text, out uint value)
        {
            value = 0;
            if (text.Split('.').Length != 4 || !IPAddress.TryParse(text, out var ipAddress))
            {
                return false;
            }
            foreach (var b in ipAddress.GetAddressBytes())
            {
                value = (value << 8) | b;
            }
            return true;
        }
    }
}
