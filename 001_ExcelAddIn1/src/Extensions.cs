using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelAddIn1
{
    /// <summary>
    /// This class holds extra statistical functions.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Gets the median value for a set of double precision numbers
        /// </summary>
        /// <param name="numbers">The set of numbers</param>
        /// <returns>A double precision value</returns>
        public static double Median(this IEnumerable<double> numbers)
        {
            // Empty input throws in ElementAt. The sort is re-run on each Count and ElementAt
            // call.
            var numberList = numbers.OrderBy(n => n);

            // With 4 items, halfIndex is 2.5, so items 1 and 2 (zero-based) are averaged. With 5
            // items, halfIndex is 3, so item 2 is returned.
            decimal halfIndex = (numberList.Count() + 1) / (decimal)2;
            return (numberList.Count() % 2 != 0) ? numberList.ElementAt((int)(halfIndex) - 1) : new List<double>() { numberList.ElementAt((int)(halfIndex) - 1), numberList.ElementAt((int)(halfIndex)) }.Average();
        }


        /// <summary>
        /// Gets the STDEV value for a set of double precision numbers: the sample standard
        /// deviation (n - 1), as Excel's STDEV
        /// </summary>
        /// <param name="doubleList">The set of numbers</param>
        /// <returns>A double precision value</returns>
        public static double STDEV(this IEnumerable<double> doubleList)
        {

            var average = doubleList.Average();
            double sumValue = 0;
            foreach (double d in doubleList)
            {
                sumValue += (d - average) * (d - average);
            }
            // A single value gives 0/0, which is NaN. Empty input throws in Average.
            return Math.Sqrt(sumValue / (doubleList.Count() - 1));
        }

    }
}
