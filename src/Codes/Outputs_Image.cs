namespace dxfQR.Codes
{
    /// <summary>
    /// The image output: its width in pixels and the file it is written to.
    /// </summary>
    public class Outputs_Image
    {
        public int width;
        public string file;
    }
}
