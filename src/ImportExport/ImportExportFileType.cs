/*
 * Holds a fixed-size array of element strings, filled by index through SetElement and handed back
 * whole through GetElement.
 */
namespace PrireLor.ImportExport
{
    class ImportExportFileType
    {
        private int numelements;
        private string[] elements;
        
        public ImportExportFileType(int num)
        {
            elements = new string[num];
            numelements = num;
        }
        public void SetElement(int i, string help)
        {
            elements[i] = help;
        }
        public string[] GetElement
        {
            get { return this.elements; }
        }
    }
}
