/*
 * Builds one Significant per entry of the controller's QuickGos list by running three
 * DataTable.Select queries. The first takes every row of that group, the second the rows the
 * controller's up expression selects for the chosen sample and thresholds, and the third the rows
 * its down expression selects. The primary-key strings of the matching rows fill the AllGene,
 * UpGene and DnGene collections along with their counts. Significant.Make is then called, and the
 * result is stored under its id for the interface to expose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ExcelAddIn1.Models;
using ExcelAddIn1;
using ExcelAddIn1.Models.Version1;

namespace ExcelAddIn1.Models.Version1
{
    public class GOGraphModel : IGroupGraphModel
    {
        /// <summary>
        /// Keyed by group id. Add throws on a repeated id, so QuickGos must not repeat an id and
        /// Make must run only once per instance.
        /// </summary>
        Dictionary<string, Significant> significantList = new System.Collections.Generic.Dictionary<string, Significant>();
        public GOGraphModel()
        {
        }

        public void Make(IReportGOGraph controller, string sample, float p1 = System.Single.MinValue, float p2 = System.Single.MinValue, float p3 = System.Single.NaN)
        {
            System.Data.DataTable dataTable = controller.GetDataTable();
            string key = System.String.Empty;
            DataRow[] rows;
            Significant significant = null;
            foreach (var id in controller.QuickGos)
            {
                significant = new Significant(id);
                rows = dataTable.Select(controller.GetTotalExpression(id));
                significant.count = rows.Length;
                for (int i = 0; i < rows.Length; i++)
                {
                    // A key value that is not a string becomes null through "as".
                    key = rows[i][controller.PrimaryKey] as string;
                    significant.AllGene.Add(key);
                }

                rows = dataTable.Select(controller.GetUpExpression(sample, p1, p2, p3, id));
                significant.significantUpCount = rows.Length;
                for (int i = 0; i < rows.Length; i++)
                {
                    key = rows[i][controller.PrimaryKey] as System.String;
                    significant.UpGene.Add(key);
                }

                rows = dataTable.Select(controller.GetDnExpression(sample, p1, p2, p3, id));
                significant.significantDnCount = rows.Length;
                for (int i = 0; i < rows.Length; i++)
                {
                    key = rows[i][controller.PrimaryKey] as System.String;
                    significant.DnGene.Add(key);
                }
                significant.Make();
                this.significantList.Add(id, significant);
            }
        }
        void IGroupGraphModel.Make(IReportGOGraph reportGOGraph, string sampleName)
        {
            // The interface call passes the same three values as the optional defaults.
            this.Make(reportGOGraph, sampleName, System.Single.MinValue, System.Single.MinValue, System.Single.NaN);
        }

        System.Collections.Generic.IEnumerable<Significant> IGroupGraphModel.Significants
        {
            get
            {
                return significantList.Values;
            }
        }
    }
}
