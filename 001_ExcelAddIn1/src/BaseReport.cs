using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1
{
    /// <summary>
    /// Base of every report version: the report sheet and its data table, the selected comparisons
    /// and gene groups, the user's thresholds, and the sheet filter that shows the chosen genes.
    /// </summary>
    public abstract class BaseReport
    {
        /// <summary>
        /// The kinds of result column a sample or comparison has; GetHeaderName maps them to names.
        /// </summary>
        public enum HEADERTYPE
        {
            Foldchange,
            Foldchange_Log2,
            NormalizedRC,
            NormalizedRC_Log2,
            pValue,
        }

        /// <summary>
        /// Reads the report sheet with the same range code the report updaters use.
        /// </summary>
        private class SheetReader : ReportUpdater
        {
            public SheetReader(BaseReport report)
            {
                this.report = report;
                this.oReportSheet = report.Sheet;
            }
        }

        protected ReportInfo ri;
        protected DataTable table;
        protected List<string> compareList = new List<string>();
        protected List<string> goList = new List<string>();
        protected List<string> geneGroupList = new List<string>();
        protected List<string> selectSampleList = new List<string>();
        protected List<string> selectGeneGroupList = new List<string>();
        protected List<string> _SelectedSample;
        protected bool isOpenSuccessed = false;
        private SheetReader reader;

        public Dictionary<string, GeneGroupInfo> geneGroupDict = new Dictionary<string, GeneGroupInfo>();

        /// <summary>
        /// The thresholds start at the report's own defaults (IReportInfo); a value that is no
        /// number ("-") means no cut-off.
        /// </summary>
        public BaseReport(ReportInfo ri)
        {
            this.ri = ri;
            UserInfo = new UserInfo();

            IReportInfo defaults = this as IReportInfo;
            if (defaults != null)
            {
                UserInfo.FoldValue = ParseThreshold(defaults.FC_Values[defaults.Default_FC_Index], UserInfo.FoldValue);
                UserInfo.ReadValue = ParseThreshold(defaults.NRC_Values[defaults.Default_NRC_Index], UserInfo.ReadValue);
                UserInfo.PValue = ParseThreshold(defaults.PV_Values[defaults.Default_PV_Index], 1.0f);
            }
        }

        private static float ParseThreshold(string value, float noValue)
        {
            float result;
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : noValue;
        }

        private SheetReader Reader
        {
            get { return reader ?? (reader = new SheetReader(this)); }
        }

        #region Report
        public ReportInfo Info { get { return ri; } }

        public Excel.Worksheet Sheet { get { return ri.Worksheet; } }

        public UserInfo UserInfo { get; private set; }

        public string PrimaryKey { get; protected set; }

        public List<string> Compares { get { return compareList; } }

        public virtual List<string> QuickGos { get { return goList; } }

        public DataTable GetDataTable()
        {
            return table;
        }

        public abstract DataTable GenerateReportData();

        public abstract void ApplyChangedReportData();

        /// <summary>
        /// Stores one table the way GenerateReportData reads it back: the property tableType lists
        /// the headers, and each column is kept as a JSON property under its header.
        /// </summary>
        protected void DictionaryToSheet(Dictionary<string, List<object>> dict, string tableType)
        {
            ri.SetProperties(tableType, JsonConvert.SerializeObject(dict.Keys));
            foreach (var column in dict)
            {
                ri.SetProperties(column.Key, JsonConvert.SerializeObject(column.Value));
            }
        }
        #endregion

        #region Thresholds
        /// <summary>
        /// The fold-change cut-off is the one the filter panel sets (UserInfo.FoldValue).
        /// </summary>
        public virtual float Foldchange
        {
            get { return UserInfo.FoldValue; }
            set { UserInfo.FoldValue = value; }
        }

        public virtual float UPFoldchange { get { return Foldchange; } }

        /// <summary>
        /// Fold changes are ratios, so the down cut-off is the reciprocal: 2 gives 0.5.
        /// </summary>
        public virtual float DNFoldchange { get { return 1.0f / Foldchange; } }

        public float NormalizedRC
        {
            get { return UserInfo.ReadValue; }
            set { UserInfo.ReadValue = value; }
        }

        public float pValue
        {
            get { return UserInfo.PValue; }
            set { UserInfo.PValue = value; }
        }
        #endregion

        #region Names
        /// <summary>
        /// Comparisons are named "external/control".
        /// </summary>
        public string GetControlName(string sampleName)
        {
            return Reader.GetControlName(sampleName);
        }

        public string GetExternalName(string sampleName)
        {
            return Reader.GetExternalName(sampleName);
        }

        /// <summary>
        /// RNA column names; a repeat analysis keeps averaged expression ("_Avg_NRC_Log2").
        /// </summary>
        public virtual string GetHeaderName(string name, HEADERTYPE type)
        {
            string avg = (ri.AnalysisType == AnalysisType.Repeat) ? "_Avg" : "";
            switch (type)
            {
                case HEADERTYPE.Foldchange:
                    return name + "_FC";
                case HEADERTYPE.Foldchange_Log2:
                    return name + "_FC_Log2";
                case HEADERTYPE.NormalizedRC:
                    return name + avg + "_NRC";
                case HEADERTYPE.NormalizedRC_Log2:
                    return name + avg + "_NRC_Log2";
                case HEADERTYPE.pValue:
                    return name + "_PV";
            }
            return "";
        }

        public string GetGeneSymbol()
        {
            return "Gene Symbol";
        }
        #endregion

        #region Sample selection (IReportController)
        public int SelectedSampleCount { get { return selectSampleList.Count; } }

        public void SelectSample(string name)
        {
            selectSampleList.Clear();
            selectSampleList.Add(name);
        }

        public void AddSelectSample(string name)
        {
            if (!selectSampleList.Contains(name))
            {
                selectSampleList.Add(name);
            }
        }

        public void DelSelectSample(string name)
        {
            selectSampleList.Remove(name);
        }

        public void RemoveSelectAllSample()
        {
            selectSampleList.Clear();
        }

        public string GetNormalizedRCWithGene(string geneSymbol)
        {
            return (this as IReportGeneGraph)?.GetExpressionValue(geneSymbol);
        }

        public string GetFoldchangeWithGene(string geneSymbol)
        {
            return (this as IReportGeneGraph)?.GetFoldchange(geneSymbol);
        }

        public abstract void Update(FoldType foldType = FoldType.Both);
        #endregion

        #region Gene groups
        public FilterType GeneGroupFilterType { get; set; } = FilterType.AND;

        public int SelectedGeneGroupCount { get { return selectGeneGroupList.Count; } }

        public void AddSelectGeneGroup(string name)
        {
            if (!selectGeneGroupList.Contains(name))
            {
                selectGeneGroupList.Add(name);
            }
        }

        public void DelSelectGeneGroup(string name)
        {
            selectGeneGroupList.Remove(name);
        }

        public void RemoveAllSelectGeneGroup()
        {
            selectGeneGroupList.Clear();
        }

        public virtual bool AddGeneGroupWithQuickGo(string name, string file)
        {
            return false;
        }

        public virtual void DelGeneGroupWithQuickGo(string name)
        {
        }

        public virtual bool AddGeneGroup(string groupName, GeneGroupInfo data)
        {
            return false;
        }

        /// <summary>
        /// IDs of one gene group; an unknown group has none.
        /// </summary>
        public virtual List<string> GetGeneListWithGeneGroup(string name)
        {
            GeneGroupInfo group;
            if (name != null && geneGroupDict.TryGetValue(name, out group) && group.GroupIDs != null)
            {
                return group.GroupIDs;
            }
            return new List<string>();
        }

        /// <summary>
        /// IDs of the selected gene groups, joined by AND (in every group) or OR (in any group).
        /// </summary>
        protected List<string> GetGeneListWithSelectGeneGroup(FilterType type)
        {
            return GetGeneListWithSelectGeneGroup(selectGeneGroupList, type);
        }

        protected List<string> GetGeneListWithSelectGeneGroup(List<string> groupNames, FilterType type)
        {
            List<string> result = null;
            foreach (string name in groupNames)
            {
                List<string> genes = GetGeneListWithGeneGroup(name);
                if (result == null)
                {
                    result = genes.Distinct().ToList();
                }
                else
                {
                    result = (type == FilterType.AND ? result.Intersect(genes) : result.Union(genes)).ToList();
                }
            }
            return result ?? new List<string>();
        }

        public abstract string GetGOFilterExpression(List<string> goList, FilterType type);
        #endregion

        #region Expressions
        public abstract string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both);

        public virtual List<string> GetTotalWithGeneSymbol(string go = "")
        {
            throw new NotSupportedException();
        }

        public virtual List<string> GetUpWithGeneSymbol(string sample, string go = "", Hashtable options = null)
        {
            throw new NotSupportedException();
        }

        public virtual List<string> GetDnWithGeneSymbol(string sample, string go = "", Hashtable options = null)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Sheet filter
        /// <summary>
        /// Shows the rows the expression selects, within the selected GO groups (the GO columns of
        /// version 1 and 2 reports), and keeps their keys in UserInfo.FindIDS.
        /// </summary>
        public virtual void Filter(string expression)
        {
            if (SelectedGeneGroupCount > 0)
            {
                string go = GetGOFilterExpression(selectGeneGroupList, GeneGroupFilterType);
                expression = string.IsNullOrEmpty(expression) ? go : go + " AND (" + expression + ")";
            }

            List<string> ids = new List<string>();
            foreach (DataRow row in table.Select(expression))
            {
                ids.Add(row[PrimaryKey] as string);
            }

            UserInfo.FindIDS = ids;
            if (ids.Count > 0)
            {
                FilterWithKey(ids.ToArray(), true);
            }
            else
            {
                FilterNoData(true);
            }
        }

        /// <summary>
        /// Filters the report sheet on its key column so that only the given keys stay visible.
        /// The filter starts at A1, so the key header, on a row below, is kept among the values.
        /// KeepOpened keeps the filter's drop-down buttons shown.
        /// </summary>
        public void FilterWithKey(string[] keys, bool KeepOpened = false)
        {
            Excel.Range keyHeader = Reader.FindPos(PrimaryKey);
            string[] shown = keys.Concat(new[] { PrimaryKey }).ToArray();
            new DataSheet(Sheet).DataSheetFilter(keyHeader.Column, shown, Excel.XlAutoFilterOperator.xlFilterValues, Type.Missing, KeepOpened);
        }

        public void FilterNoData(bool KeepOpened = false)
        {
            FilterWithKey(new string[0], KeepOpened);
        }

        /// <summary>
        /// Removes the filter, so every row shows again.
        /// </summary>
        public void FilterAllData(bool KeepOpened = false)
        {
            new DataSheet(Sheet).ShowAllData();
        }
        #endregion

        #region Sheet data
        public List<string> GetKeyData(bool filter = true)
        {
            return Reader.GetKeyData(PrimaryKey, filter);
        }

        public List<string> GetKeyData(string key, bool filter = true)
        {
            return Reader.GetKeyData(key, filter);
        }

        public List<T> GetKeyData<T>(string key, string sample)
        {
            return Reader.GetKeyData<T>(key, sample);
        }
        #endregion
    }
}
