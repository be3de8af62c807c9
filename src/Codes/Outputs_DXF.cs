namespace dxfQR.Codes
{
    /// <summary>
    /// The DXF output: the symbol's width in drawing units, the cells per module side (units),
    /// how each cell is drawn, and the file it is written to.
    /// </summary>
    public class Outputs_DXF
    {
        public enum CellType
        {
            solid,
            solid_circle,
            circle,
            point,
        }

        public double width;
        public int units;
        public CellType cell_type;
        public string file;
    }
}
