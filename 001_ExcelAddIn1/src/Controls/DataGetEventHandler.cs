using System.Collections.Generic;

namespace ExcelAddIn1.Controls
{
    /// <param name="item">合致したすべての遺伝子シンボル</param>
    public delegate void DataGetEventHandler(List<string> item);
}
