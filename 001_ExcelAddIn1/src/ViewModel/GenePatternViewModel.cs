/*
 * Lets the user build a chain of sample conditions and then shows only the rows that match it. The
 * sample list holds every control and experiment name of the report's comparisons, once each. Each
 * condition pairs a sample with an operator from <, > and =. PatternSearch compares each
 * condition's sample with the next one's on the NormalizedRC_Log2 column, joins the comparisons
 * with AND and passes the keys of matching rows to report.FilterWithKey.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace ExcelAddIn1.ViewModel
{
    public class GenePatternViewModel : Syncfusion.Windows.Shared.NotificationObject
    {
        #region View

        /// <summary>
        /// Changes are not announced; the constructor sets it once, and later edits go through the
        /// collection itself.
        /// </summary>
        private ObservableCollection<ConditionModel> _conditions;
        public ObservableCollection<ConditionModel> Conditions
        {
            get => _conditions;
            set => _conditions = value;
        }


        #endregion

        #region ViewModel
        /// <summary>
        /// Samples must be filled before AddCondition, which indexes into it. With fewer than two
        /// samples, one or both of the initial adds show the limit message instead.
        /// </summary>
        public GenePatternViewModel()
        {
            PopulateSamples();
            PopulateOperators();
            Conditions = new ObservableCollection<ConditionModel>();
            
            AddCondition();
            AddCondition();
        }

        public void AddCondition()
        {
            // A new condition starts on the sample at its own position, and the cap keeps that
            // index in range. For example, the third condition starts on the third sample.
            if (Conditions.Count == Samples.Count)
            {
                System.Windows.MessageBox.Show("조건의 개수는 샘플의 개수보다 많을 수 없습니다.");
            }
            else
            {
                Conditions.Add(new ConditionModel() { SampleName = Samples[Conditions.Count], Pattern = "=" });
            }
        }

        public void DelCondition()
        {
            // Removes the last condition only while more than two remain.
            if (Conditions.Count == 2)
            {
                System.Windows.MessageBox.Show("더이상 조건을 삭제 할 수 없습니다.");
            }
            else
            {
                Conditions.RemoveAt(Conditions.Count - 1);
            }
        }

        public void PatternSearch()
        {
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            System.Data.DataTable dt = report.GetDataTable();
            string filterString = "";
            // N conditions give N-1 comparisons, and the last condition's Pattern is not used. For
            // example, conditions A >, B < and C give [hA]>[hB] AND [hB]<[hC], where hX is the
            // NormalizedRC_Log2 header of X.
            int pairCount = Conditions.Count - 1;
            for(int i=0; i<pairCount; i++)
            {
                if (i != (pairCount - 1))
                {
                    filterString = filterString + "[" + report.GetHeaderName(Conditions[i].SampleName, BaseReport.HEADERTYPE.NormalizedRC_Log2).Replace("]", "\\]") + "]" + Conditions[i].Pattern;
                    filterString = filterString + "[" + report.GetHeaderName(Conditions[i + 1].SampleName, BaseReport.HEADERTYPE.NormalizedRC_Log2).Replace("]", "\\]") + "]";
                    filterString = filterString + " AND ";
                }                
                else
                {
                    filterString = filterString + "[" + report.GetHeaderName(Conditions[i].SampleName, BaseReport.HEADERTYPE.NormalizedRC_Log2).Replace("]", "\\]") + "]" + Conditions[i].Pattern;
                    filterString = filterString + "[" + report.GetHeaderName(Conditions[i + 1].SampleName, BaseReport.HEADERTYPE.NormalizedRC_Log2).Replace("]", "\\]") + "]";
                }                    
            }
            // A ']' in a sample name is escaped, so it stays inside its brackets.
            System.Data.DataRow[] dr = dt.Select(filterString);
            // Keys are read as strings from the primary key column. When no row matches, an empty
            // array goes to FilterWithKey.
            List<string> keyList = dr.AsEnumerable().Select(r => r.Field<string>(report.PrimaryKey)).ToList();
            report.FilterWithKey(keyList.ToArray(), true);
        }

        /// <summary>
        /// One row of the condition grid: a sample name and the operator that links it to the next
        /// condition.
        /// </summary>
        public class ConditionModel : Syncfusion.Windows.Shared.NotificationObject
        {
            public string SampleName
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                    this.RaisePropertyChanged("SampleName");
                }
            }

            private string _name;

            public string Pattern
            {
                get
                {
                    return pattern;
                }
                set
                {
                    pattern = value;
                    this.RaisePropertyChanged("Pattern");
                }
            }

            private string pattern;
        }

        //Conditions combobox Collection
        private List<string> Samples;
        /// <summary>
        /// Adds the control name and then the experiment name of each comparison, in report order,
        /// skipping names already added.
        /// </summary>
        private void PopulateSamples()
        {
            Samples = new System.Collections.Generic.List<string>();
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            foreach (string compare in report.Compares)
            {
                string control = report.GetControlName(compare);
                string experiment = report.GetExternalName(compare);
                if (!Samples.Contains(control))
                {
                    Samples.Add(control);
                }

                if (!Samples.Contains(experiment))
                {
                    Samples.Add(experiment);
                }
            }
        }

        public List<string> SampleComboBoxItemsSource
        {
            get
            {
                return Samples;
            }
        }

        //Operator combobox collection
        private List<string> operators;
        /// <summary>
        /// The three operators allowed in the DataTable filter that PatternSearch builds.
        /// </summary>
        private void PopulateOperators()
        {
            operators = new System.Collections.Generic.List<string>();
            operators.Add("<");
            operators.Add(">");
            operators.Add("=");
        }

        public List<string> ComboBoxItemsSource
        {
            get
            {
                return operators;
            }
        }

        #endregion

        
    }
}
