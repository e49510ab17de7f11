/*
 * Interface for a Venn graph controller: SetModel supplies the diagram model and
 * FilterAllRegionGenes acts on every region.
 */
namespace ExcelAddIn1.Controls
{
    interface IVennGraphController
    {
        void SetModel(IVennDiagramModel model);
        void FilterAllRegionGenes();
    }
}
