/*
 * Zoom levels whose numeric value equals the percentage, so casting ZOOM150 to int gives 150.
 */
using System.ComponentModel;

namespace ExcelAddIn1.ViewModel
{
    /// <summary>
    /// Each member's Description attribute carries its display text, such as "150%".
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZoomEntry
    {
        [Description("10%")] ZOOM10 = 10,
        [Description("30%")] ZOOM30 = 30,
        [Description("50%")] ZOOM50 = 50,
        [Description("80%")] ZOOM80 = 80,
        [Description("100%")]ZOOM100 = 100,
        [Description("150%")]ZOOM150 = 150,
        [Description("200%")]ZOOM200 = 200,
    }       
}
