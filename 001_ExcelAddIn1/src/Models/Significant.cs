/*
 * Holds one group's gene counts and gene lists. Callers fill count, significantUpCount,
 * significantDnCount and the three lists, then call Make to derive significantCount. SimpleInfo
 * formats the name and four counts as five newline-separated lines.
 */
using System.Collections.Generic;

namespace ExcelAddIn1.Models
{
    public class Significant
    {
        public string name = "";
        public int count = 0;
        public int significantCount = 0;
        public int significantUpCount = 0;
        public int significantDnCount = 0;
        private List<string> allGene = new List<string>();
        private List<string> upGene = new List<string>();
        private List<string> dnGene = new List<string>();
        public List<string> AllGene
        {
            get { return allGene; }
        }

        public List<string> UpGene
        {
            get { return upGene; }
        }

        public List<string> DnGene
        {
            get { return dnGene; }
        }

        public Significant(string name)
        {
            this.name = name;
        }

        public string SimpleInfo()
        {
            return name + "\n"
                + "Total Count: " + count + "\n"
                + "Significant Count: " + significantCount + "\n"
                + "Significant Up Count: " + significantUpCount + "\n"
                + "Significant Down Count: " + significantDnCount;
        }

        public void Make()
        {
            // significantCount is set only here, so it stays 0 until Make runs. With 3 up and 2
            // down genes it becomes 5.
            significantCount = significantUpCount + significantDnCount;
        }
    }
}
