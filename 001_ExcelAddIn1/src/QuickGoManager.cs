using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace ExcelAddIn1
{
    public class QuickGoManager
    {
        /// <summary>
        /// Takes the third tab-separated column as the symbol, skipping comment lines, blanks and
        /// duplicates while keeping first-seen order.
        /// </summary>
        public static List<string> GetSymbolFromQuickGoFile(string fileName)
        {
            List<string> symbolList = new List<string>();
            
            try
            {
                string[] comments = { "//", "'", "#", "!" };
                string[] lines = File.ReadAllLines(fileName)
                  .Where(text => !comments.Any(prefix => text.StartsWith(prefix))).ToArray();
                // Loop over lines in file.

                foreach (var line in lines)
                {
                    // Split each tab line.
                    string[] parts = line.Split('\t');
                    if (parts.Length > 2 && string.IsNullOrEmpty(parts[2]) == false && symbolList.Contains(parts[2]) == false)
                    {
                        symbolList.Add(parts[2]);
                    }
                }

            }
            catch (IOException e)
            {
                // File errors are shown to the user and passed on, so the caller adds no group.
                System.Windows.Forms.MessageBox.Show(e.Message, "GO");
                throw;
            }
            catch (ArgumentException e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "GO");
                throw;
            }

            return symbolList;
        }

        /// <summary>
        /// Input is comma-separated, as the pathway picker leaves a gene list ("A, B"); in each item
        /// the text after the first space is kept when present.
        /// </summary>
        public static List<string> PCR_GetSymbolFromQuickGoFile(string geneList)
        {
            List<string> symbolList = new List<string>();

            string[] items = geneList.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                if( items[i].Split(' ').Length > 1)
                {
                    symbolList.Add(items[i].Split(' ')[1]);
                }
                else
                {
                    symbolList.Add(items[i]);
                }
            }

            return symbolList;
        }
    }
}
