/*
 * Holds one named gene group for selection: its display color, a selected flag and a copied list
 * of gene IDs. GroupValues starts null and the constructor leaves it unset.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace ExcelAddIn1
{
    public class GeneGroupInfo
    {
        public bool IsSelected { get; set; } = false;
        public string GroupName { get; set; } = "New Group";

        public List<string> GroupIDs { get; set; } = null;
        public List<string> GroupValues { get; set; } = null;

        public Color GroupColor { get; set; } = Colors.OrangeRed;

        public GeneGroupInfo(string groupName, List<string> groupIds, Color groupColor)
        {
            GroupName = groupName;
            GroupColor = groupColor;

            if (groupIds != null)
            {
                // Copied, so later edits to the caller's list don't change the group; a null
                // argument leaves GroupIDs null.
                GroupIDs = new List<string>(groupIds);
            }
        }
    }
}
