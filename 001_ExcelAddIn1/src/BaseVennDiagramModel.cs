/*
 * Holds a Venn-style breakdown of genes: each named region keeps three gene lists (up, down and
 * contra), and sample names describe the compared sets. Make is the virtual entry point where a
 * subclass fills sampleNames and regionList from a report; the base version does nothing. Every
 * count and list accessor either reads one region by name or, given an empty name, sums or
 * concatenates over all regions. The static GeneGroupList and GeneFilterType are shared by all
 * instances and replaced together through SetGeneGroup. RegionData supplies the set operators used
 * to build regions: * intersects, + unites and - excludes.
 */
using System.Collections.Generic;
using System.Linq;

namespace ExcelAddIn1
{
    public abstract class BaseVennDiagramModel : IVennDiagramModel
    {
        /// <summary>
        /// Static, so a SetGeneGroup call on any model changes the group filter seen by all of
        /// them.
        /// </summary>
        public static List<string> GeneGroupList = new List<string>();
        public static FilterType GeneFilterType = FilterType.OR;

        public List<string> SampleNames 
        { 
            get { return sampleNames; }
        }
        public int SampleCount 
        {
            get { return sampleNames.Count; }
        }

        public int RegionCount
        {
            get { return regionList.Count; }
        }

        /// <summary>
        /// Stays null until a subclass sets it, so SampleCount needs Make (or a subclass
        /// constructor) to run first.
        /// </summary>
        protected List<string> sampleNames = null;
        /// <summary>
        /// Keyed by region name; the per-region accessors index it directly, so an unknown name
        /// throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, RegionData> regionList = new Dictionary<string, RegionData>();

        protected BaseVennDiagramModel()
        {  
        }

        /// <summary>
        /// An empty or null name means all regions: the per-region up counts are summed, so a gene
        /// listed in two regions counts twice.
        /// </summary>
        public int GetUpCount(string regionName="")
        {
            if(string.IsNullOrEmpty(regionName))
            {
                int count = 0;
                foreach (KeyValuePair<string, RegionData> item in regionList)
                {
                    count += item.Value.UpCount;
                }
                return count;
            }
            else
            { 
                return regionList[regionName].UpCount;
            }
        }

        public int GetDnCount(string regionName="")
        {
            if (string.IsNullOrEmpty(regionName))
            {
                int count = 0;
                foreach (KeyValuePair<string, RegionData> item in regionList)
                {
                    count += item.Value.DnCount;
                }
                return count;
            }
            else
            {
                return regionList[regionName].DnCount;
            }
        }

        public int GetContraCount(string regionName = "")
        {
            if (string.IsNullOrEmpty(regionName))
            {
                int count = 0;
                foreach (KeyValuePair<string, RegionData> item in regionList)
                {
                    count += item.Value.ContraCount;
                }
                return count;
            }
            else
            {
                return regionList[regionName].ContraCount;
            }
        }

        /// <summary>
        /// The all-region result is a plain concatenation, so a gene present in several regions
        /// appears once per region; a single region's AllGene is deduplicated instead.
        /// </summary>
        public List<string> GetAllGenes(string regionName="")
        {
            if (string.IsNullOrEmpty(regionName))
            {
                List<string> geneList = new List<string>();
                foreach (KeyValuePair<string, RegionData> item in regionList)
                {
                    geneList.AddRange(item.Value.AllGene);
                }
                return geneList;
            }
            else
            {
                // A new list built on each call, so changing it leaves the region untouched.
                return regionList[regionName].AllGene;
            }
        }

        public List<string> GetUpGenes(string regionName="")
        {
            if (string.IsNullOrEmpty(regionName))
            {
                List<string> geneList = new List<string>();
                foreach (KeyValuePair<string, RegionData> item in regionList)
                {
                    geneList.AddRange(item.Value.UpGene);
                }
                return geneList;
            }
            else
            {
                // Hands back the region's own list, unlike the aggregate branch, so a caller who
                // edits it changes the model's data.
                return regionList[regionName].UpGene;
            }
        }

        public List<string> GetDnGenes(string regionName = "")
        {
            if (string.IsNullOrEmpty(regionName))
            {
                List<string> geneList = new List<string>();
                foreach (KeyValuePair<string, RegionData> item in regionList)
                {
                    geneList.AddRange(item.Value.DnGene);
                }
                return geneList;
            }
            else
            {
                return regionList[regionName].DnGene;
            }
        }

        public List<string> GetContraGenes(string regionName = "")
        {
            if (string.IsNullOrEmpty(regionName))
            {
                List<string> geneList = new List<string>();
                foreach (KeyValuePair<string, RegionData> item in regionList)
                {
                    geneList.AddRange(item.Value.ContraGene);
                }
                return geneList;
            }
            else
            {
                return regionList[regionName].ContraGene;
            }
        }

        /// <summary>
        /// Extension point for subclasses: they fill sampleNames and regionList using the
        /// fold-change thresholds, normalized read count and optional p-value; NaN marks the
        /// p-value as not given.
        /// </summary>
        public virtual void Make(object report, string[] samples, float upfv_log2, float dnfv_log2, float normalizedRC, float pValue=float.NaN)
        {
        }

        /// <summary>
        /// The names are copied into a new list, so later changes to the caller's array don't reach
        /// the shared filter.
        /// </summary>
        public void SetGeneGroup(string[] groupNames, FilterType filterType = FilterType.OR)
        {
            GeneGroupList = new List<string>(groupNames);
            GeneFilterType = filterType;
        }

        /// <summary>
        /// One region's genes split into up, down and contra lists; the operators build new
        /// instances and leave both inputs unchanged.
        /// </summary>
        public class RegionData
        {
            private string name = "";

            List<string> allGene = new List<string>();
            public List<string> AllGene
            {
                get
                { 
                    // Each read builds a deduplicated union of the three lists, so a gene held in
                    // two lists appears once.
                    return upGene.Union(dnGene).Union(contraGene).ToList();
                }
            }
            List<string> upGene = new List<string>();
            public List<string> UpGene
            {
                get { return upGene; }
            }
            List<string> contraGene = new List<string>();
            public List<string> ContraGene
            {
                get { return contraGene; }
            }
            List<string> dnGene = new List<string>();
            public List<string> DnGene
            {
                get { return dnGene; }
            }
            public int UpCount
            {
                get { return UpGene.Count; }
            }
            public int DnCount
            {
                get { return DnGene.Count; }
            }
            public int ContraCount
            {
                get { return ContraGene.Count; }
            }

            public RegionData(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Intersection: a gene stays up or down only when both sides agree, and becomes contra
            /// when it is up in one side and down in the other, with contra on either side counting
            /// for both directions. Example: c1 up {A,B}, dn {C}; c2 up {A}, dn {B,C} gives up {A},
            /// dn {C}, contra {B}.
            /// </summary>
            public static RegionData operator *(RegionData c1, RegionData c2)
            {
                RegionData r = new RegionData(c1.name + " U " + c2.name);
                r.upGene = c1.upGene.Intersect(c2.upGene).ToList();
                r.dnGene = c1.dnGene.Intersect(c2.dnGene).ToList();
                // The set of genes up (or contra) in c1 that are down (or contra) in c2.
                List<string> up = c1.ContraGene.Union(c1.upGene).Intersect(c2.contraGene.Union(c2.dnGene)).ToList();
                List<string> dn = c1.contraGene.Union(c1.dnGene).Intersect(c2.contraGene.Union(c2.upGene)).ToList();
                r.contraGene = up.Union(dn).ToList();

                return r;
            }

            /// <summary>
            /// Union taken list by list, so a gene up in c1 and down in c2 sits in both the up and
            /// down lists of the result.
            /// </summary>
            public static RegionData operator +(RegionData c1, RegionData c2)
            {
                RegionData r = new RegionData(c1.name + " U " + c2.name);
                r.upGene = c1.upGene.Union(c2.upGene).ToList();
                r.dnGene = c1.dnGene.Union(c2.dnGene).ToList();
                r.contraGene = c1.contraGene.Union(c2.contraGene).ToList();

                return r;
            }

            /// <summary>
            /// Drops from each of c1's lists every gene found in any list of c2. Example: c1 up
            /// {A,B}, c2 dn {B} gives up {A}.
            /// </summary>
            public static RegionData operator -(RegionData c1, RegionData c2)
            {
                RegionData r = new RegionData(c1.name + " U " + c2.name);
                List<string> all = c2.upGene.Union(c2.dnGene).Union(c2.contraGene).ToList();
                r.upGene = c1.upGene.Except(all).ToList();
                r.dnGene = c1.dnGene.Except(all).ToList();
                r.contraGene = c1.contraGene.Except(all).ToList();

                return r;
            }
        }
    }
}
